/*
 * Serializable classes describe levels as lists of stages. Each stage sets indexes, speeds,
 * durations and movement types for an inner circle and two outer circles. LevelManager, reached
 * through a static instance set in Awake, picks the current level from customWholeLevelList by the
 * selected system index and the game's level number, wrapping once the number passes the list's
 * end. CreateNewLevels builds 200 levels by drawing stage templates from four difficulty pattern
 * sets, deep-copying them and replacing both outer-circle movement types with random ids from
 * per-difficulty arrays. Every Get*Stage call depends on those arrays and lists having been filled
 * first. SetupNewLevel and the GetStage helpers map hardness codes and their mixes onto the same
 * draws.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelSystem
{
    public List<LevelInfo> levelList;
}

[System.Serializable]
public class LevelInfo
{
    public List<StageInfo> stages;
    public ShootingType shootingType;
}

[System.Serializable]
public class StageInfo
{
    public List<int> innerCircle_blockToBeClosedIndexes;
    public List<int> outerCircle_blockToBeOpenedIndexes;
    public List<int> outerCircle2_blockToBeOpenedIndexes;
    public float innerCircleSpeed, outerCircleSpeed, outerCircle2Speed, outerCircleDuration, outerCircle2Duration;
    public MovementType innerCircleMovementType, outerCircleMovementType, outerCircle2MovementType;
    public int stageBallCount;

    /// <summary>
    /// Filled by the Get*Stage methods with the pool's difficulty and the template index, for
    /// example "medium: 4". A stage taken from an easier pool carries that pool's label.
    /// </summary>
    public string debugText;
}



[System.Serializable]
public class NewLevelSystem
{
    public List<NewLevelInfo> levelList;

    /// <summary>
    /// The constructors create empty lists, so objects made with new never hold a null list.
    /// </summary>
    public NewLevelSystem()
    {
        levelList = new List<NewLevelInfo>();
    }
}

[System.Serializable]
public class NewLevelInfo
{
    public List<int> stages;

    public NewLevelInfo()
    {
        stages = new List<int>();
    }
}

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by SELECTED_LEVEL_SYSTEM_INDEX + 1, so entry 0 is the default level system.
    /// </summary>
    public List<CustomLevelSystem> customWholeLevelList;
    public CustomStages easyStages, mediumStages, hardStages, oldStages;

    /// <summary>
    /// Set in Awake; if several LevelManager components exist, the last one to wake replaces the
    /// others.
    /// </summary>
    public static LevelManager instance;

    List<StageInfo> easyStageList, mediumStageList, hardStageList;

    /// <summary>
    /// Cleared and refilled with 200 generated levels by CreateNewLevels.
    /// </summary>
    public CustomLevelSystem newLevelsForCiftEngel;

    public CustomLevelSystem easyPatterns, mediumPatterns, hardPatterns, expertPatterns;

    /// <summary>
    /// Each list holds the first stage of every level in the matching pattern set and serves as the
    /// template pool for the Get*Stage methods.
    /// </summary>
    List<StageInfo> _easyStages, _mediumStages, _hardStages, _expertStages;

    [HideInInspector] public int SELECTED_LEVEL_SYSTEM_INDEX = -1;

    /// <summary>
    /// Movement-type ids that GetMovementType turns into values. Easy omits id 4, medium adds 7,
    /// hard uses 0 to 11, and expert uses 1 to 14, leaving out 0.
    /// </summary>
    int[] EasyArray, MediumArray, HardArray, ExpertArray;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {

    }

    /// <summary>
    /// An index that is negative or whose next entry lies past the list falls back to -1. For
    /// example, with 3 systems, an index of 2 would need entry 3, so entry 0 is used instead. The
    /// list must hold at least one system.
    /// </summary>
    public LevelInfo getLevelInfo()
    {
        if (SELECTED_LEVEL_SYSTEM_INDEX <= -1 || SELECTED_LEVEL_SYSTEM_INDEX + 1 >= customWholeLevelList.Count)
            SELECTED_LEVEL_SYSTEM_INDEX = -1;

        CustomLevelSystem levelList = customWholeLevelList[SELECTED_LEVEL_SYSTEM_INDEX + 1];

        Debug.Log("get level info: " + (SELECTED_LEVEL_SYSTEM_INDEX + 1));
        Debug.Log(levelList.levelList.Count);

        if (SELECTED_LEVEL_SYSTEM_INDEX == -1)
        {
            // LEVEL is treated as 1-based. Because C# % keeps the sign, a LEVEL of 0 or less would
            // give a negative index.
            if (GameManager.instance.LEVEL > levelList.levelList.Count)
            {
                if (levelList.levelList.Count >= 25)
                {
                    // With at least 25 levels, numbers past the end loop over indexes 10 to 24.
                    // For example, LEVEL 26 gives 15 % 15 + 10 = 10, LEVEL 40 gives 29 % 15 + 10 =
                    // 24, and LEVEL 41 gives 10 again.
                    return levelList.levelList[(GameManager.instance.LEVEL - 11) % 15 + 10];
                }
                else
                {
                    // Shorter lists wrap over the whole list. For example, with 20 levels, LEVEL
                    // 23 gives index 22 % 20 = 2.
                    return levelList.levelList[(GameManager.instance.LEVEL - 1) % levelList.levelList.Count];
                }

            }
            else
            {
                return levelList.levelList[(GameManager.instance.LEVEL - 1) % levelList.levelList.Count];
            }
        }
        else
        {
            // Non-default systems ignore LEVEL and use the game's own exact obstacle-level index.
            int levelIndex = GameManager.instance.getObstacleNormalLevelExactIndex();

            // Indexes past the end restart from the middle of the list and loop over its second
            // half. For example, with 20 levels an index of 20 gives 10 + (20 - 20) % 10 = 10, and
            // 29 gives 10 + (29 - 20) % 10 = 19.
            if (levelIndex >= levelList.levelList.Count)
                levelIndex = levelList.levelList.Count / 2 + (levelIndex - levelList.levelList.Count) % (levelList.levelList.Count - levelList.levelList.Count / 2);


            return levelList.levelList[levelIndex];
        }
    }

    private void CreateNewLevels()
    {
        // Each pattern level below contributes only stages[0], so every pattern level needs at
        // least one stage.
        EasyArray = new int[]
        {
            0, 1, 2, 3, 5, 6
        };

        MediumArray = new int[]
        {
            0, 1, 2, 3, 5, 6, 7
        };

        HardArray = new int[]
        {
            0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11
        };

        ExpertArray = new int[]
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14
        };

        //get lists

        _easyStages = new List<StageInfo>();
        _mediumStages = new List<StageInfo>();
        _hardStages = new List<StageInfo>();
        _expertStages = new List<StageInfo>();


        for (int i = 0; i < easyPatterns.levelList.Count; i++)
        {
            _easyStages.Add(easyPatterns.levelList[i].stages[0]);
        }

        for (int i = 0; i < mediumPatterns.levelList.Count; i++)
        {
            _mediumStages.Add(mediumPatterns.levelList[i].stages[0]);
        }

        for (int i = 0; i < hardPatterns.levelList.Count; i++)
        {
            _hardStages.Add(hardPatterns.levelList[i].stages[0]);
        }

        for (int i = 0; i < expertPatterns.levelList.Count; i++)
        {
            _expertStages.Add(expertPatterns.levelList[i].stages[0]);
        }

        Debug.Log("easy: " + _easyStages.Count);
        Debug.Log("medium: " + _mediumStages.Count);
        Debug.Log("hard: " + _hardStages.Count);
        Debug.Log("expert: " + _expertStages.Count);

        // Clearing first means a repeated call replaces the generated levels instead of appending
        // another 200.
        newLevelsForCiftEngel.levelList.Clear();

        for (int i = 0; i < 200; i++)
        {
            // Levels 0 to 9 always get 2 stages. All later levels get Random.Range(2, 4), which is
            // 2 or 3 because the integer upper bound is excluded.
            int stageCount = 2;

            if (i < 10)
            {
                stageCount = 2;
            }
            else if (i < 30 && i >= 10)
            {
                stageCount = Random.Range(2, 4);
            }
            else
            {
                stageCount = Random.Range(2, 4);
            }


            LevelInfo levelInfo = new LevelInfo();
            levelInfo.stages = new List<StageInfo>();

            //get stages

            if (i < 10)
            {
                // Levels 0 to 9 consist of two easy stages.
                for (int j = 0; j < stageCount; j++)
                {
                    levelInfo.stages.Add(GetEasyStage());
                }
            }
            else if (i < 20)
            {
                // Levels 10 to 19 have two easy stages plus a medium stage when three are drawn.
                levelInfo.stages.Add(GetEasyStage());
                levelInfo.stages.Add(GetEasyStage());
                if (stageCount > 2)
                {
                    levelInfo.stages.Add(GetMediumStage());
                }
            }
            else if (i < 30)
            {
                // Levels 20 to 29 start easy, and each further stage is easy or medium with equal
                // odds.
                levelInfo.stages.Add(GetEasyStage());
                for (int j = 1; j < stageCount; j++)
                {
                    if (Random.Range(0, 2) == 0)
                    {
                        levelInfo.stages.Add(GetEasyStage());
                    }
                    else
                    {
                        levelInfo.stages.Add(GetMediumStage());
                    }
                }
            }
            else if (i < 40)
            {
                // Levels 30 to 39 have easy, then medium, then hard when a third stage is drawn.
                levelInfo.stages.Add(GetEasyStage());
                levelInfo.stages.Add(GetMediumStage());
                if (stageCount > 2)
                {
                    levelInfo.stages.Add(GetHardStage());
                }
            }
            else if (i < 50)
            {
                levelInfo.stages.Add(GetEasyStage());
                levelInfo.stages.Add(GetMediumStage());
                if (stageCount > 2)
                {
                    // rnd runs from 0 to 9, so the third stage is medium for 0 to 4 (50%), hard
                    // for 5 to 7 (30%) and expert for 8 or 9 (20%).
                    int rnd = Random.Range(0, 10);

                    if (rnd < 5)
                    {
                        levelInfo.stages.Add(GetMediumStage());
                    }else if (rnd < 8)
                    {
                        levelInfo.stages.Add(GetHardStage());
                    }
                    else
                    {
                        levelInfo.stages.Add(GetExpertStage());
                    }
                }
            }
            else if (i < 60)
            {
                levelInfo.stages.Add(GetEasyStage());
                levelInfo.stages.Add(GetMediumStage());
                if (stageCount > 2)
                {
                    // Levels 50 to 59 shift the odds for the third stage to 40% medium, 40% hard
                    // and 20% expert.
                    int rnd = Random.Range(0, 10);

                    if (rnd < 4)
                    {
                        levelInfo.stages.Add(GetMediumStage());
                    }
                    else if (rnd < 8)
                    {
                        levelInfo.stages.Add(GetHardStage());
                    }
                    else
                    {
                        levelInfo.stages.Add(GetExpertStage());
                    }
                }
            }
            else
            {
                levelInfo.stages.Add(GetEasyStage());
                levelInfo.stages.Add(GetMediumStage());
                if (stageCount > 2)
                {
                    // From level 60 on, the third stage is 40% medium (0 to 3), 30% hard (4 to 6)
                    // and 30% expert (7 to 9).
                    int rnd = Random.Range(0, 10);

                    if (rnd < 4)
                    {
                        levelInfo.stages.Add(GetMediumStage());
                    }
                    else if (rnd < 7)
                    {
                        levelInfo.stages.Add(GetHardStage());
                    }
                    else
                    {
                        levelInfo.stages.Add(GetExpertStage());
                    }
                }
            }


            newLevelsForCiftEngel.levelList.Add(levelInfo);
        }
    }

    /// <summary>
    /// Ids 0 to 14 each select one movement type. Any other id falls back to FullRotation.
    /// </summary>
    MovementType GetMovementType(int id)
    {
        switch (id)
        {
            case 0:
                return MovementType.FullRotation;
            case 1:
                return MovementType.FullRotationWithYoyo;
            case 2:
                return MovementType.Rotation720WithYoyo;
            case 3:
                return MovementType.Rotation270WithIncremental;
            case 4:
                return MovementType.Rotation90WithIncremental;
            case 5:
                return MovementType.Rotation180WithIncremental;
            case 6:
                return MovementType.FullRotationWithIncremental;
            case 7:
                return MovementType.Rotation720WithIncremental;
            case 8:
                return MovementType.Rotation180_Rotation90;
            case 9:
                return MovementType.Rotation90_Rotation180;
            case 10:
                return MovementType.Rotation360_Rotation180;
            case 11:
                return MovementType.Rotation360_Rotation180_V2;
            case 12:
                return MovementType.Rotation180_Rotation90_V2;
            case 13:
                return MovementType.Rotation360_Rotation360;
            case 14:
                return MovementType.Rotation90_Rotation450;
        }

        return MovementType.FullRotation;
    }

    /// <summary>
    /// Each list is rebuilt element by element, so editing the returned stage never changes the
    /// pattern asset's template lists.
    /// </summary>
    StageInfo CopyFromList(StageInfo _si)
    {
        StageInfo si = new StageInfo();
        si.innerCircleSpeed = _si.innerCircleSpeed;
        si.outerCircleSpeed = _si.outerCircleSpeed;
        si.outerCircle2Speed = _si.outerCircle2Speed;
        si.outerCircleDuration = _si.outerCircleDuration;
        si.outerCircle2Duration = _si.outerCircle2Duration;
        si.innerCircleMovementType = _si.innerCircleMovementType;
        si.outerCircleMovementType = _si.outerCircleMovementType;
        si.outerCircle2MovementType = _si.outerCircle2MovementType;

        si.innerCircle_blockToBeClosedIndexes = new List<int>();
        foreach(int v in _si.innerCircle_blockToBeClosedIndexes)
        {
            si.innerCircle_blockToBeClosedIndexes.Add(v);
        }

        si.outerCircle_blockToBeOpenedIndexes = new List<int>();
        foreach (int v in _si.outerCircle_blockToBeOpenedIndexes)
        {
            si.outerCircle_blockToBeOpenedIndexes.Add(v);
        }

        si.outerCircle2_blockToBeOpenedIndexes = new List<int>();
        foreach (int v in _si.outerCircle2_blockToBeOpenedIndexes)
        {
            si.outerCircle2_blockToBeOpenedIndexes.Add(v);
        }

        return si;
    }

    /// <summary>
    /// The chosen template keeps its inner-circle movement type. Each outer movement type is drawn
    /// separately from EasyArray, so the two can differ. An empty pool makes the index lookup
    /// throw.
    /// </summary>
    StageInfo GetEasyStage()
    {
        int randomStage_ID = Random.Range(0, _easyStages.Count);
        int idgen = Random.Range(0, EasyArray.Length);

        StageInfo stageInfo = CopyFromList(_easyStages[randomStage_ID]);
        stageInfo.outerCircleMovementType = GetMovementType(EasyArray[idgen]);
        idgen = Random.Range(0, EasyArray.Length);
        stageInfo.outerCircle2MovementType = GetMovementType(EasyArray[idgen]);


        stageInfo.debugText = "easy: " + randomStage_ID;

        return stageInfo;
    }


    StageInfo GetMediumStage()
    {
        StageInfo stageInfo = null;

        // One call in three draws from the next easier pool, with medium falling back to easy
        // templates. Movement types still come from this difficulty's array.
        if (Random.Range(0, 3) == 0)
        {
            int randomStage_ID = Random.Range(0, _easyStages.Count);
            stageInfo = CopyFromList(_easyStages[randomStage_ID]);
            stageInfo.debugText = "easy: " + randomStage_ID;
        }
        else
        {
            int randomStage_ID = Random.Range(0, _mediumStages.Count);
            stageInfo = CopyFromList(_mediumStages[randomStage_ID]);
            stageInfo.debugText = "medium: " + randomStage_ID;
        }

        int idgen = Random.Range(0, MediumArray.Length);
        stageInfo.outerCircleMovementType = GetMovementType(MediumArray[idgen]);
        idgen = Random.Range(0, MediumArray.Length);
        stageInfo.outerCircle2MovementType = GetMovementType(MediumArray[idgen]);

        return stageInfo;
    }

    /// <summary>
    /// Uses medium templates one time in three, otherwise hard templates, and draws movement types
    /// from HardArray.
    /// </summary>
    StageInfo GetHardStage()
    {
        StageInfo stageInfo;

        if (Random.Range(0, 3) == 0)
        {
            int randomStage_ID = Random.Range(0, _mediumStages.Count);
            stageInfo = CopyFromList(_mediumStages[randomStage_ID]);
            stageInfo.debugText = "medium: " + randomStage_ID;
        }
        else
        {
            int randomStage_ID = Random.Range(0, _hardStages.Count);
            stageInfo = CopyFromList(_hardStages[randomStage_ID]);
            stageInfo.debugText = "hard: " + randomStage_ID;
        }

        int idgen = Random.Range(0, HardArray.Length);
        stageInfo.outerCircleMovementType = GetMovementType(HardArray[idgen]);
        idgen = Random.Range(0, HardArray.Length);
        stageInfo.outerCircle2MovementType = GetMovementType(HardArray[idgen]);

        return stageInfo;
    }

    /// <summary>
    /// Uses hard templates one time in three, otherwise expert templates, and draws movement types
    /// from ExpertArray.
    /// </summary>
    StageInfo GetExpertStage()
    {
        StageInfo stageInfo;

        if (Random.Range(0, 3) == 0)
        {
            int randomStage_ID = Random.Range(0, _hardStages.Count);
            stageInfo = CopyFromList(_hardStages[randomStage_ID]);
            stageInfo.debugText = "hard: " + randomStage_ID;
        }
        else
        {
            int randomStage_ID = Random.Range(0, _expertStages.Count);
            stageInfo = CopyFromList(_expertStages[randomStage_ID]);
            stageInfo.debugText = "expert: " + randomStage_ID;
        }

        int idgen = Random.Range(0, ExpertArray.Length);
        stageInfo.outerCircleMovementType = GetMovementType(ExpertArray[idgen]);
        idgen = Random.Range(0, ExpertArray.Length);
        stageInfo.outerCircle2MovementType = GetMovementType(ExpertArray[idgen]);

        return stageInfo;
    }

    /// <summary>
    /// The first 8 levels always get two easy stages, whatever the arguments are. Levels 8 to 99
    /// use stage1Hardness and stage2Hardness, plus stage3Hardness when Random.Range(2, 4) gives 3.
    /// </summary>
    void SetupNewLevel(StageHardness stage1Hardness, StageHardness stage2Hardness, StageHardness stage3Hardness)
    {
        LevelSystem levelSystem = new LevelSystem();
        levelSystem.levelList = new List<LevelInfo>();

        for (int i = 0; i < 8; i++)
        {
            LevelInfo levelInfo = new LevelInfo();
            levelInfo.stages = new List<StageInfo>();

            levelInfo.stages.Add(GetLevelFromOneType(StageHardness.A));
            levelInfo.stages.Add(GetLevelFromOneType(StageHardness.A));

            levelSystem.levelList.Add(levelInfo);
        }


        for (int i = 8; i < 100; i++)
        {
            int stageSize = Random.Range(2, 4);
            LevelInfo levelInfo = new LevelInfo();
            levelInfo.stages = new List<StageInfo>();

            levelInfo.stages.Add(GetStage(stage1Hardness));
            levelInfo.stages.Add(GetStage(stage2Hardness));

            if (stageSize == 3)
            {
                levelInfo.stages.Add(GetStage(stage3Hardness));
            }

            levelSystem.levelList.Add(levelInfo);
        }
    }

    /// <summary>
    /// Single letters go to GetLevelFromOneType, pairs to GetLevelFromTwoTypes, and ABC to
    /// GetLevelFromThreeTypes. Any other value logs an error and returns null.
    /// </summary>
    StageInfo GetStage(StageHardness stageHardness)
    {
        switch (stageHardness)
        {
            case StageHardness.A:
            case StageHardness.B:
            case StageHardness.C:
                return GetLevelFromOneType(stageHardness);
            case StageHardness.AB:
            case StageHardness.AC:
            case StageHardness.BC:
                return GetLevelFromTwoTypes(stageHardness);
            case StageHardness.ABC:
                return GetLevelFromThreeTypes(stageHardness);
            default:
                Debug.LogError("yanlis bilgi");
                break;
        }

        return null;
    }

    /// <summary>
    /// Maps A, B and C to easy, medium and hard draws. Any other value logs an error and returns
    /// null.
    /// </summary>
    StageInfo GetLevelFromOneType(StageHardness stageHardness)
    {
        switch (stageHardness)
        {
            case StageHardness.A:
                return GetEasyStage();
            case StageHardness.B:
                return GetMediumStage();
            case StageHardness.C:
                return GetHardStage();
            default:
                Debug.LogError("yanlis bilgi");
                break;
        }

        return null;
    }

    /// <summary>
    /// Each pair picks either of its two difficulties with equal odds.
    /// </summary>
    StageInfo GetLevelFromTwoTypes(StageHardness stageHardness)
    {
        if (stageHardness == StageHardness.AB)
        {
            int rnd = Random.Range(0, 2);

            if (rnd == 0)
            {
                return GetEasyStage();
            }
            else
            {
                return GetMediumStage();
            }
        }
        else if (stageHardness == StageHardness.AC)
        {
            int rnd = Random.Range(0, 2);

            if (rnd == 0)
            {
                return GetEasyStage();
            }
            else
            {
                return GetHardStage();
            }
        }
        else if (stageHardness == StageHardness.BC)
        {
            int rnd = Random.Range(0, 2);

            if (rnd == 0)
            {
                return GetMediumStage();
            }
            else
            {
                return GetHardStage();
            }
        }
        else
        {
            Debug.LogError("yanlis bilgi");
        }

        return null;
    }

    /// <summary>
    /// Easy, medium and hard each have a one in three chance.
    /// </summary>
    StageInfo GetLevelFromThreeTypes(StageHardness stageHardness)
    {
        if (stageHardness == StageHardness.ABC)
        {
            int rnd = Random.Range(0, 3);

            if (rnd == 0)
            {
                return GetEasyStage();
            }
            else if (rnd == 1)
            {
                return GetMediumStage();
            }
            else
            {
                return GetHardStage();
            }
        }
        else
        {
            Debug.LogError("yanlis bilgi");
        }

        return null;
    }
}
