/// <summary>
/// The game's enums. Members are those the scripts use; the order puts each field's default
/// (the value a fresh object or a missing data entry holds) first.
/// </summary>
public enum GameState
{
    MENU,
    READY_FOR_SHOOT,
    INNER_CIRCLE_FANNING,
    INGAME
}

public enum GameMode
{
    NORMAL_MODE,
    SPECIAL_MODE
}

/// <summary>
/// A level's shooting type: paint, or classic (the parts shatter). Missions set it.
/// </summary>
public enum ShootingType
{
    PAINT,
    CLASSIC
}

/// <summary>
/// The first six are the speed profiles of Blocks.StartRotation; the rest are the patterns of
/// Blocks.StartRotationForCiftEngel, in the order of LevelManager.GetMovementType's ids.
/// </summary>
public enum MovementType
{
    ROTATE_90_PLUS_180,
    ROTATE_270_MINUS_90,
    SLOW_DOWN_RETURN_BACK_AT_180,
    SLOW_DOWN_RETURN_BACK_AT_360,
    SLOW_DOWN_CONTINUE_ROTATE_AT_180,
    SLOW_DOWN_CONTINUE_ROTATE_AT_360,
    FullRotation,
    FullRotationWithYoyo,
    Rotation720WithYoyo,
    Rotation270WithIncremental,
    Rotation90WithIncremental,
    Rotation180WithIncremental,
    FullRotationWithIncremental,
    Rotation720WithIncremental,
    Rotation180_Rotation90,
    Rotation90_Rotation180,
    Rotation360_Rotation180,
    Rotation360_Rotation180_V2,
    Rotation180_Rotation90_V2,
    Rotation360_Rotation360,
    Rotation90_Rotation450
}

public enum GroupName
{
}

public enum StageHardness
{
    A,
    B,
    C,
    AB,
    AC,
    BC,
    ABC
}

public enum AdaptiveStatus
{
    None,
    Equal,
    Increase,
    Decrease
}

public enum LockState
{
    locked,
    unLocked,
    trying,
    active
}

public enum UnlockType
{
    withCoin,
    withMission
}

public enum MarketItemType
{
    character,
    road
}

/// <summary>
/// A character's bullet; its value is the index of the ball prefab the pools use.
/// </summary>
public enum CharFireTypeEnum
{
}

public enum CharacterAnimState
{
    idle,
    fire,
    fly
}

public enum PerfectType
{
}
