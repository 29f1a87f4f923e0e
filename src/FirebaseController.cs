/// <summary>
/// The remote settings the game reads. Each holds the default the game plays with until the
/// remote answer replaces it; GameManager.initGame copies them into the game when loading ends.
/// </summary>
public static class FirebaseController
{
    public static bool AdaptiveActive = false;
    public static bool Bonus3ModeActive = false;
    public static bool PaintModeActive = true;
    public static bool EnvironmentModeActive = true;
    public static float InterstitialCooldown = 30f;
    public static bool DoubleObstacleActive = false;
    public static bool ChangeMeshTypes = false;
    public static bool ChangeObstacleDuration = true;
    public static int DoubleObstacleAdaptiveHardenIncrementValue = 5;
    public static int DoubleObstacleAdaptiveEaseIncrementValue = 5;
    public static bool UseSingleColorAfterBonusLevel = false;
    public static bool AnimatePainting = false;
    public static int GrayScaleColorId = 0;

    /// <summary>
    /// The remote level group. Its answer is stored in Values.LevelGroupID, where the game reads
    /// it, and tells GameManager's polling that the value has arrived.
    /// </summary>
    public static int LevelGroupID
    {
        get { return Values.LevelGroupID; }
        set
        {
            Values.LevelGroupID = value;
            GameManager.isValueRetrieved = true;
        }
    }

    /// <summary>
    /// Missions unlock at this level.
    /// </summary>
    public static int SpecialModeStartLevelValue = 30;

    /// <summary>
    /// 0 is off, 1 the obstacle-destroying mode, 2 the near-miss mode.
    /// </summary>
    public static int FeverModeId = 2;
    public static int FeverModeNearMissRequiredValue = 5;
    public static int FeverModeNearMissMaxAngleValue = 5;
    public static int FeverModeNearMissTextAnimationTypeValue = 0;
    public static int FeverModeObstacleDestructionTypeValue = 0;

    public static bool isFeverModeEnabledFromRemote()
    {
        return FeverModeId != 0;
    }
}
