/*
 * Runs the level loop of a ring-shooting game: it keeps the level, score and best score in
 * PlayerPrefs, pools block controllers along the z axis (one per stage), and each frame ticks the
 * balls, the player, the DOTween tweens and the rings of the current stage. Startup goes Start,
 * then loadingFinnished into initGame, which copies remote flags from FirebaseController, plays a
 * camera rotation, and only then calls loadLevel(true). During play, CheckForCollision projects
 * each ring child's angle forward by one frame and tests it against a window around zero degrees;
 * the result is either a part hit via aPartIsDestroyed or gameOver. stageCompleted advances
 * currentStage, which indexes both the stage list and the controller pool. gameState gates ball
 * updates, scoring, stage completion and game over, so most transitions only run while it is
 * INGAME.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Exploder;
using Exploder.Utils;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; when more than one instance exists, the last one awakened is the one other
    /// scripts reach.
    /// </summary>
    public static GameManager instance;

    public GameObject blockControllPrefab_WithObstacles;
    public Text levelText;
    public Text scoreText;
    public Text bestScoreText;
    public Text gameOverBestScoreText;
    public Text gameOverScoreText;
    private bool isInnerCircleFanning;
    /// <summary>
    /// Filled with five controllers in Start. loadLevel indexes it by stage number, so it must hold
    /// at least as many entries as the level has stages; doGenerationForEndlessSystem grows it for
    /// the endless stage list.
    /// </summary>
    private List<BlockController> blockControllerList;
    public GameObject goldPrefab;
    public LevelBonusMode levelBonusMode;
    private LevelInfo currentLevelInfo;
    /// <summary>
    /// Zero-based index into both currentLevelInfo.stages and blockControllerList. loadLevel resets
    /// it to 0, and stageCompleted increments it.
    /// </summary>
    public int currentStage;
    [HideInInspector]
    public ExploderObject exploder;
    public ParticleSystem wrongShootParticleSystem;
    public GlassBreaker gb;
    public Player player;
    /// <summary>
    /// Gap between consecutive stage controllers on z. The first stage always sits 4.2 units ahead
    /// of the player.
    /// </summary>
    public float spaceBetweenStages = 15f;
    /// <summary>
    /// Grows by LEVEL per scored hit. Only Start and restartLevelClicked reset it, so it carries
    /// over from one level to the next.
    /// </summary>
    public int score { get; private set;}
    private bool shouldFanFirstInnerCircle = true;
    private int currentLevelTryCount = 1;
    [HideInInspector]
    public bool isSecondChanceAvailable = true;
    [HideInInspector]
    public bool isCameraRotating = true;
    /// <summary>
    /// Bonus levels are the multiples of this value. initGame sets it to 4 or 5.
    /// </summary>
    private int bonusLevelInterval = 5;
    /// <summary>
    /// Always one less than bonusLevelInterval, so the mapli levels fall just before each bonus
    /// level. With 5 they are levels 4, 9 and 14; with 4 they are levels 3, 7 and 11.
    /// </summary>
    private int mapliLevelInterval = 4;
    /// <summary>
    /// Update copies the active balls here and walks the copy. Changes a ball's MyUpdate makes to
    /// the pool's active list therefore do not disturb the foreach.
    /// </summary>
    private List<Ball> tempBallList;


    /// <summary>
    /// Each read goes to PlayerPrefs and defaults to 1, so the level survives restarts. All the
    /// bonus, mapli and index helpers derive from it.
    /// </summary>
    public int LEVEL
    {
        get
        {
            return PlayerPrefs.GetInt("LEVEL", 1);
        }
        set
        {
            Debug.Log("level set: " + value);
            PlayerPrefs.SetInt("LEVEL", value);
        }
    }
    public int BEST_SCORE
    {
        get
        {
            return PlayerPrefs.GetInt("BEST_SCORE", 0);
        }
        set
        {
            PlayerPrefs.SetInt("BEST_SCORE", value);
        }
    }

    /// <summary>
    /// Stored as an int, 1 for true and 0 for false. It is set once loadLevel has shown the unlock
    /// panel.
    /// </summary>
    public bool IS_SPECIAL_MODE_UNLOCKED_PANEL_SHOWNED
    {
        get
        {
            return PlayerPrefs.GetInt("IS_SPECIAL_MODE_UNLOCKED_PANEL_SHOWNED", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("IS_SPECIAL_MODE_UNLOCKED_PANEL_SHOWNED", value ? 1 : 0);
        }
    }


    /// <summary>
    /// Unity runs Awake before any Start, so instance and the initial MENU state exist before other
    /// scripts' Start methods look them up.
    /// </summary>
    private void Awake()
    {
        instance = this;
        gameState = GameState.MENU;
        gameMode = GameMode.NORMAL_MODE;
    }

    /// <summary>
    /// Maps AdaptiveLevels.Instance.CurrentAdaptiveIndex to a level system index. The adaptive
    /// index must stay within 0 to 6, or the lookup throws.
    /// </summary>
    private List<int> adaptiveList = new List<int>() {11, 14, 15, 16, 17, 18,19};

    /// <summary>
    /// Percentage from Values divided by 100, so 80 becomes 0.8. It is 1 when remote obstacle
    /// duration changes are off.
    /// </summary>
    public static float DoubleObstacleDurationMultiplier;

    // Start is called before the first frame update
    void Start()
    {
        // Under manual update, tweens advance only through DOTween.ManualUpdate in Update. Any
        // tween, including the camera rotation and shake, freezes while this component is not
        // updating.
        DOTween.defaultUpdateType = UpdateType.Manual;

        // Started by name so that initGame can stop it with the same string; Unity only stops
        // string-started coroutines by name.
        StartCoroutine("fireBaseCheck");

        exploder = ExploderSingleton.ExploderInstance;
        tempBallList = new List<Ball>();

        possibleHitList = new List<GameObject>();
        gameState = GameState.MENU;
        score = 0;
        isSecondChanceAvailable = true;
        levelText.text = "LEVEL " + LEVEL;
        scoreText.text = string.Empty;

        bestScoreText.text = string.Empty + BEST_SCORE;

        Application.targetFrameRate = 60;


        // Five pooled stage controllers are built up front, each with golds inserted and starting
        // inactive. loadLevel activates and positions them per stage.
        blockControllerList = new List<BlockController>();
        for (int i = 0; i < 5; i++)
        {
            BlockController bc = Instantiate(blockControllPrefab_WithObstacles).GetComponent<BlockController>();
            bc.gameObject.SetActive(false);
            bc.insertGolds(goldPrefab);
            blockControllerList.Add(bc);
        }
        ColorManager.instance.arrangeBackgroundForLevel(true);
        ColorManager.instance.changeRoadForLevel();
    }

    /// <summary>
    /// Runs once loading finishes. It copies remote settings into statics and then plays the camera
    /// intro that ends in the first loadLevel. Later steps deliberately override earlier ones:
    /// environment mode forces PaintMode on, and the CiftEngel flag replaces the adaptive level
    /// system selection.
    /// </summary>
    private void initGame()
    {
        StopCoroutine("fireBaseCheck");
        Values.AdaptiveActiveStatus = FirebaseController.AdaptiveActive;
        Values.Bonus3ActiveStatus = FirebaseController.Bonus3ModeActive;
        PaintMode = FirebaseController.PaintModeActive;
        AdManager.interstitialCooldown = FirebaseController.InterstitialCooldown;
        Values.CiftEngelActiveStatus = FirebaseController.DoubleObstacleActive;
        changeMeshTypes = FirebaseController.ChangeMeshTypes;

        EnvironmentModeActive = FirebaseController.EnvironmentModeActive;

        changeObstacleDuration = FirebaseController.ChangeObstacleDuration;
        if(changeObstacleDuration)
        {
            // For example, a stored value of 120 gives 1.2.
            DoubleObstacleDurationMultiplier = Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER / 100f;
        }
        else{
            DoubleObstacleDurationMultiplier = 1f;
        }
        Debug.Log("DOUBLE_OBSTACLE_DURATION_MULTIPLIER: " + DoubleObstacleDurationMultiplier);
        

        // Applied after PaintMode has been copied from the remote flag, so environment mode wins
        // over it.
        if(EnvironmentModeActive)
        {
            PaintMode = true;
        }

        // Without adaptive mode the fixed remote group ID is used. Otherwise adaptiveList
        // translates the saved adaptive index.
        if (!Values.AdaptiveActiveStatus)
            LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX = Values.LevelGroupID;
        else
            LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX = adaptiveList[AdaptiveLevels.Instance.CurrentAdaptiveIndex];
        
        Debug.Log(" $$$ System has been started with Level System : "+ LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX + " --- " + Values.AdaptiveActiveStatus + " --- " + AdaptiveLevels.Instance.CurrentAdaptiveIndex);


        // Fever mode id 2 is downgraded to 1 whenever paint mode is off.
        if (!PaintMode && FirebaseController.FeverModeId == 2)
        {
            FirebaseController.FeverModeId = 1;
        }

        // Overrides the selection just made with fixed level system 20 and clears the adaptive
        // flag.
        if(Values.CiftEngelActiveStatus)
        {
            Values.AdaptiveActiveStatus = false;
            LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX = 20;
        }

        // With Bonus3 active, bonus levels are 4, 8, 12 and mapli levels 3, 7, 11. Otherwise bonus
        // levels are 5, 10, 15 and mapli levels 4, 9, 14.
        if (Values.Bonus3ActiveStatus)
        {
            bonusLevelInterval = 4;
            mapliLevelInterval = bonusLevelInterval - 1;
        }
        else
        {
            bonusLevelInterval = 5;
            mapliLevelInterval = bonusLevelInterval - 1;
        }


        if (PaintMode)
        {
            PaintBallPool.instance.ChangeSelectedSkin(0);

        }

        ColorManager.instance.arrangeCyclinderBaseColor();
        ColorManager.instance.arrangeEnvironmentForLevel(true);
        ColorManager.instance.arrangeBackgroundForLevel(true);
        ColorManager.instance.changeRoadForLevel();
        PerfectManager.instance.updatePlayerChoiceForPerfectMode();
        SpecialModeManager.instance.updateThresholdText();
        // The camera flips after 0.75 seconds and turns back over one second; its completion
        // callback performs the first loadLevel(true).
        doCameraRotationAnimation(0.75f);
    }

    public void loadingFinnished()
    {
        initGame();
    }

    /// <summary>
    /// Polls once per second, at most five times, for isValueRetrieved to be set elsewhere. The
    /// first time it is seen as true, the level system index is taken from Values.LevelGroupID and
    /// the loop ends. initGame may stop it earlier.
    /// </summary>
    IEnumerator fireBaseCheck()
    {
        int maxTryCount = 5;
        int tryCount = 0;
        isValueRetrieved = false;

        while (!isValueRetrieved && tryCount < maxTryCount)
        {
            tryCount++;
            yield return new WaitForSeconds(1f);
            Debug.Log("firebase check: " + Values.LevelGroupID);
            if (isValueRetrieved)
            {
                LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX = Values.LevelGroupID;
            }
        }
    }

    /// <summary>
    /// Returns to normal mode and restores PaintMode from the remote flag, because a special level
    /// may have switched it. Either the paint skins or the last selected character are reapplied
    /// before the level is rebuilt. isFirstTime is true here, so no ad or rate prompt is shown.
    /// </summary>
    public void specialModeExitButtonClicked()
    {
        gameMode = GameMode.NORMAL_MODE;
        PaintMode = FirebaseController.PaintModeActive;
        if (PaintMode)
        {
            PaintBallPool.instance.ChangeSelectedSkin(0);
            PBallPool.instance.ChangeSelectedSkin(0);
        }
        else
        {
            MarketManager.instance.reLoadLastSelectedChar();
        }
        loadLevel(true);
    }

    /// <summary>
    /// Does nothing on level 1. Otherwise it lowers the stored level and goes through the restart
    /// path, which zeroes the score and counts a new try.
    /// </summary>
    public void playPreviousLevelButtonClicked()
    {
        if (LEVEL > 1)
        {
            LEVEL--;
            restartLevelClicked();
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Balls only move while INGAME. The player, the tweens and the current rings are updated
        // every frame regardless of state.
        if (gameState == GameState.INGAME)
        {
            tempBallList.Clear();
            if (PaintMode)
                tempBallList.AddRange(PaintBallPool.instance.activeBallList);
            else
                tempBallList.AddRange(BallPool.instance.activeBallList);
            foreach (Ball b in tempBallList)
            {
                // Checked again for each ball because an earlier ball's update can end the game
                // and set MENU; once that happens, the remaining balls are skipped this frame.
                if (gameState == GameState.INGAME)
                {
                    b.MyUpdate();
                }
            }
        }
        player.MyUpdate();
        DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
        // Only the current stage's rings are ticked: the bonus ring on bonus levels, otherwise the
        // outer ring plus the inner ring in special mode and the second outer ring when it is
        // active.
        if (getCurrentBlockController() != null && getCurrentBlockController().gameObject.activeInHierarchy)
        {
            if (isInBonusMode())
            {
                Blocks bonusCircle = getCurrentBlockController().bonusCircle;
                bonusCircle.MyUpdate();
            }
            else
            {
                if (gameMode == GameMode.SPECIAL_MODE)
                {
                    getCurrentBlockController().innerCircle.MyUpdate();
                }
                getCurrentBlockController().outerCircle.MyUpdate();
                if (getCurrentBlockController().isSecondCircleActive)
                {
                    getCurrentBlockController().outerCircleType1.MyUpdate();
                }
            }
        }
    }

    /// <summary>
    /// Shared scratch list for CheckForCollision. Each ring check clears it first, then records
    /// candidates, and the closest one is found by its index in this list.
    /// </summary>
    List<GameObject> possibleHitList;


    /// <summary>
    /// Decides what a ball reaching the rings hits. Each active child's z angle is advanced by the
    /// ring's movement for dt and tested against a window around 0 degrees, which is treated as the
    /// firing line. Outer rings are checked first and end the game on a hit; otherwise the inner
    /// ring takes the hit. A fake ball may be spawned to carry a passing shot forward.
    /// </summary>
    public void CheckForCollision(float dt, Ball ball, Vector3 pos)
    {
        possibleHitList.Clear();
        
        if (getCurrentBlockController() != null)
        {
            if (isInBonusMode())
            {
                Blocks bonusCircle = getCurrentBlockController().bonusCircle;
                // Rotation the bonus ring will add this frame, so the test uses where each child
                // will be rather than where it is.
                float AddedValue = bonusCircle.speed * dt;
                float minAngle = 999;
                int minAngleIndex = 0;
                float minAngleDif = 0;
                for (int i = bonusCircle.transform.childCount - 1; i >= 0; i--)
                {
                    Transform parentChild = bonusCircle.transform.GetChild(i);
                    if (parentChild.gameObject.activeInHierarchy)
                    {
                        float localAngle = parentChild.transform.eulerAngles.z + AddedValue;
                        // Adding 360 before the modulo keeps results non-negative for angles down
                        // to -360. For example, 3 plus a step of -5 gives -2, which becomes 358;
                        // 355 plus 10 gives 365, which becomes 5.
                        localAngle = (localAngle + 360f) % 360f;
                        if (localAngle <= 10f || localAngle >= 350f)
                        {
                            possibleHitList.Add(parentChild.gameObject);
                            // Distance to the firing line in either direction: an angle of 355
                            // gives min(355, 5) = 5, and an angle of 4 gives 4.
                            float x = Mathf.Abs(localAngle);
                            float y = Mathf.Abs(360f - localAngle);
                            minAngleDif = Mathf.Min(y, x);

                            if (minAngleDif < minAngle)
                            {
                                minAngle = minAngleDif;
                                minAngleIndex = possibleHitList.Count - 1;
                            }
                        }
                    }
                }

                if (possibleHitList.Count > 0)
                {
                    // Only the closest child within ±10 degrees is destroyed, even when several
                    // fall in the window.
                    bonusCircle.aPartIsDestroyed(ball.ballColor, ball.transform.position.y, possibleHitList[minAngleIndex]);
                }

                // On bonus levels a fake forward ball is spawned whether or not a part was hit.
                CreateFakeBallForGoForward(ball, ball.transform.position);

            }
            else
            {
                // When the player cannot be killed, obstacles are ignored entirely and every shot
                // counts as an inner ring hit.
                if(!PerfectManager.instance.canPlayerBeKilled())
                {
                    Blocks innerCircle_1 = getCurrentBlockController().innerCircle;
                    innerCircle_1.aPartIsDestroyed(ball.ballColor, ball.transform.position.y, null);
                    CreateFakeBallForGoForward(ball, ball.transform.position);
                    return;
                }

                Blocks innerCircle = getCurrentBlockController().innerCircle;
                Blocks outerCircle = getCurrentBlockController().outerCircle;

                float AddedValue_O = outerCircle.AddedValue(dt);
                float minAngle_O = 999;
                int minAngleIndex_O = 0;
                float minAngleDif_O = 0;
                int rotatingBlockCount = 0;
                bool shouldSetNearMiss = false;
                // The loop stops at the first child inside ±8 degrees, so at most one candidate is
                // recorded. Only children visited before that one can flag a near miss.
                for (int i = outerCircle.transform.childCount - 1; i >= 0; i--)
                {
                    Transform parentChild = outerCircle.transform.GetChild(i);
                    if (parentChild.gameObject.activeInHierarchy)
                    {
                        rotatingBlockCount++;
                        float localAngle = parentChild.transform.eulerAngles.z + AddedValue_O;
                        localAngle = (localAngle + 360f) % 360f;
                        if (localAngle <= 8f || localAngle >= 352f)
                        {
                            possibleHitList.Add(parentChild.gameObject);
                            float x = Mathf.Abs(localAngle);
                            float y = Mathf.Abs(360f - localAngle);
                            minAngleDif_O = Mathf.Min(y, x);

                            if (minAngleDif_O < minAngle_O)
                            {
                                minAngle_O = minAngleDif_O;
                                minAngleIndex_O = possibleHitList.Count - 1;
                            }
                            break;
                        }
                        else if (localAngle <= 10 + FirebaseController.FeverModeNearMissMaxAngleValue || localAngle >= 350f - FirebaseController.FeverModeNearMissMaxAngleValue)
                        {
                            shouldSetNearMiss = true;
                        }
                    }
                }
                // A blocked shot on the first outer ring ends the game with that ring as the place
                // of impact.
                if (possibleHitList.Count > 0 && PerfectManager.instance.canPlayerBeKilled())
                {
                    gameOver(outerCircle, ball);
                    return;
                }

                // With no second ring, and unless special mode has a rotating inner ring, the shot
                // goes straight to the inner ring. A near miss is reported first.
                if (!getCurrentBlockController().isSecondCircleActive)
                {
                    if (gameMode != GameMode.SPECIAL_MODE || innerCircle.canRotate == false)
                    {
                        if (shouldSetNearMiss)
                        {
                            SetNearMiss();
                        }
                        innerCircle.aPartIsDestroyed(ball.ballColor, ball.transform.position.y, null);
                        CreateFakeBallForGoForward(ball, ball.transform.position);
                        return;
                    }
                }
                // Same test for the second outer ring. Near misses found on either ring are only
                // reported if this ring does not block the shot.
                Blocks outerCircle_Type1 = getCurrentBlockController().outerCircleType1;

                AddedValue_O = outerCircle_Type1.AddedValue(dt);


                possibleHitList.Clear();
                for (int i = outerCircle_Type1.transform.childCount - 1; i >= 0; i--)
                {
                    Transform parentChild = outerCircle_Type1.transform.GetChild(i);
                    if (parentChild.gameObject.activeInHierarchy)
                    {
                        rotatingBlockCount++;
                        float localAngle = parentChild.transform.eulerAngles.z + AddedValue_O;
                        localAngle = (localAngle + 360f) % 360f;
                        if (localAngle <= 8f || localAngle >= 352f)
                        {
                            possibleHitList.Add(parentChild.gameObject);
                            float x = Mathf.Abs(localAngle);
                            float y = Mathf.Abs(360f - localAngle);
                            minAngleDif_O = Mathf.Min(y, x);

                            if (minAngleDif_O < minAngle_O)
                            {
                                minAngle_O = minAngleDif_O;
                                minAngleIndex_O = possibleHitList.Count - 1;
                            }
                            break;
                        }
                        else if (localAngle <= 10 + FirebaseController.FeverModeNearMissMaxAngleValue || localAngle >= 350f - FirebaseController.FeverModeNearMissMaxAngleValue)
                        {
                            shouldSetNearMiss = true;
                        }
                    }
                }
                if (possibleHitList.Count > 0 && PerfectManager.instance.canPlayerBeKilled())
                {
                    gameOver(outerCircle_Type1, ball);
                    return;
                }
                if (shouldSetNearMiss)
                {
                    SetNearMiss();
                }

                // In special mode with a rotating inner ring, the inner ring's children are
                // themselves targets in a ±10 degree window. index_1 passes the child index of the
                // closest one along with the object.
                if (gameMode == GameMode.SPECIAL_MODE && innerCircle.canRotate == true)
                {
                    possibleHitList.Clear();
                    Blocks innerCircle_1 = getCurrentBlockController().innerCircle;
                    AddedValue_O = innerCircle_1.speed * dt;
                    minAngle_O = 999;
                    minAngleIndex_O = 0;
                    minAngleDif_O = 0;
                    int index_1 = -1;
                    for (int i = innerCircle_1.transform.childCount - 1; i >= 0; i--)
                    {
                        Transform parentChild = innerCircle_1.transform.GetChild(i);
                        if (parentChild.gameObject.activeInHierarchy)
                        {
                            float localAngle = parentChild.transform.eulerAngles.z + AddedValue_O;
                            localAngle = (localAngle + 360f) % 360f;
                            if (localAngle <= 10f || localAngle >= 350f)
                            {
                                possibleHitList.Add(parentChild.gameObject);
                                float x = Mathf.Abs(localAngle);
                                float y = Mathf.Abs(360f - localAngle);
                                minAngleDif_O = Mathf.Min(y, x);

                                if (minAngleDif_O < minAngle_O)
                                {
                                    minAngle_O = minAngleDif_O;
                                    minAngleIndex_O = possibleHitList.Count - 1;
                                    index_1 = i;
                                }
                            }
                        }
                    }

                    if (possibleHitList.Count > 0)
                    {
                        innerCircle_1.aPartIsDestroyed(ball.ballColor, ball.transform.position.y, possibleHitList[minAngleIndex_O], index_1);
                    }

                    // Skips the follow-up when the hit call has already moved gameState out of
                    // INGAME.
                    if (gameState == GameState.INGAME)
                    {
                        // A shot that hits no inner child continues forward as a fake ball.
                        if (possibleHitList.Count == 0)
                        {
                            CreateFakeBallForGoForward(ball, ball.transform.position);
                        }

                        // With a ball limit, running out of balls ends the game without showing an
                        // impact effect.
                        if (SpecialModeManager.instance.isThereABallLimit())
                        {
                            if (Player.instance.remainingBallCount <= 0)
                            {
                                gameOver(null, ball, false);
                            }
                        }
                    }
                }
                else
                {
                    innerCircle.aPartIsDestroyed(ball.ballColor, ball.transform.position.y, null);
                    CreateFakeBallForGoForward(ball, ball.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Spawns a pooled PBall 0.25 units ahead of the hit point and pushes it forward to visualise a
    /// shot going on. Nothing is spawned while the player moves over the cylinder. In paint mode it
    /// is only spawned in special mode with a rotating inner ring, and it takes the shot ball's
    /// colour.
    /// </summary>
    private void CreateFakeBallForGoForward(Ball originalBall, Vector3 position)
    {
        if (player.isMovingOverCyclinder)
        {
            return;
        }
        if (PaintMode)
        {
            if (gameMode != GameMode.SPECIAL_MODE || getCurrentBlockController() == null || getCurrentBlockController().innerCircle.canRotate == false)
            {
                return;
            }
        }
        PBall ball = PBallPool.instance.getABall();

        if (originalBall != null && PaintMode)
        {
            ball.GetComponent<MeshRenderer>().material.color = originalBall.ballColor;
        }

        ball.GiveForce(position + new Vector3(0, 0, 0.25f), new Vector3(0, 20, 400),3.5f);
    }

    /// <summary>
    /// Near misses only reach PerfectManager in normal mode, so special mode never feeds the
    /// perfect streak this way.
    /// </summary>
    private void SetNearMiss()
    {
        if (gameMode == GameMode.NORMAL_MODE)
        {
            PerfectManager.instance.aNearMissDone();
        }
    }

    /// <summary>
    /// Snaps the camera container to (270, 0, 180) right away, then after waitTime tweens it back
    /// to (270, 0, 0). Invoke is used by method name, so renaming the thread method breaks it
    /// silently.
    /// </summary>
    private void doCameraRotationAnimation(float waitTime)
    {
        Player.instance.resetData();
        Player.instance.cameraContainer.localEulerAngles = new Vector3(270, 0, 180);
        Invoke("doCameraRotationAnimationThread", waitTime);
    }

    private void doCameraRotationAnimationThread()
    {
        // The tween runs through DOTween's manual update in Update. The level is only loaded once
        // the rotation completes.
        Player.instance.cameraContainer.DORotate(new Vector3(270, 0, 0), 1.0f, RotateMode.Fast).OnComplete(() =>
        {
            SpecialModeManager.instance.firstTimeCameraHasReturned();
            loadLevel(true);
        });
    }

    /// <summary>
    /// Switches to INGAME; from here on balls are updated and collisions, scoring and stage
    /// completion take effect.
    /// </summary>
    public void startGame()
    {
        SettingsPanel.instance.hideSettingsPanel();
        UiManager.instance.showGamePanel();
        gameState = GameState.INGAME;
        isSecondChanceAvailable = true;
    }

    /// <summary>
    /// The adaptive check runs before LEVEL is incremented, so it rates the level just finished.
    /// Passing false reloads the current level without adaptive changes.
    /// </summary>
    public void playNextLevelClicked(bool shouldIncrementLevel = true)
    {
        isSecondChanceAvailable = true;
        shouldFanFirstInnerCircle = true;
        UiManager.instance.ShowLevelCompletedPanel(false);
        if (shouldIncrementLevel)
        {
            CheckForAdaptive();
            LEVEL++;
        }

        currentLevelTryCount = 1;

        Player.instance.setPositionToBase();
        Player.instance.resetData();
        loadLevel();

    }

    public void restartLevelClicked()
    {
        isSecondChanceAvailable = true;
        shouldFanFirstInnerCircle = false;
        score = 0;
        currentLevelTryCount++;
        Player.instance.setPositionToBase();
        UiManager.instance.ShowOrHideGameOverPanelWithSecondChance(false);
        loadLevel();
    }
    private IEnumerator manualReset()
    {
        yield return new WaitForEndOfFrame();
        gb.reset();
    }
    /// <summary>
    /// Does nothing outside INGAME. In non-paint mode with a block it breaks glass and triggers an
    /// explosion 1 to 1.25 units high (plus an offset) just in front of the stage. Each call adds
    /// LEVEL points, so at level 7 every hit is worth 7, and a new best is saved immediately.
    /// </summary>
    public void incrementScore(Blocks blocks, float yPos)
    {
        if (gameState == GameState.INGAME)
        {
            if (!PaintMode && blocks != null)
            {
                gb.gameObject.SetActive(true);
                gb.startBreaking(blocks);
  
                exploder.transform.position = new Vector3(0, UnityEngine.Random.Range(1.0f, 1.25f) + extraYposForExploderObje, blocks.blockController.explosionPosition.position.z + 0.1f);
                exploder.ExplodeRadius();
                gb.reset();
            }
            score += LEVEL;
            scoreText.text = string.Empty + score;
            if (score > BEST_SCORE)
            {
                BEST_SCORE = score;
                bestScoreText.text = string.Empty + BEST_SCORE;
            }
        }
    }


    private bool changeObstacleDuration;
    public bool changeMeshTypes;
    public GameState gameState;
    public float extraYposForExploderObje;
    [HideInInspector]
    public GameMode gameMode;

    /// <summary>
    /// Zero-based bonus level number: with an interval of 5, level 5 gives 0 and level 10 gives 1.
    /// Levels below the first bonus give -1.
    /// </summary>
    public int getBonusExactIndex()
    {
        return (LEVEL / bonusLevelInterval) - 1;
    }

    /// <summary>
    /// Zero-based mapli level number: with an interval of 4, levels 4, 9 and 14 give 0, 1 and 2.
    /// </summary>
    public int getInMapModeExactIndex()
    {
        return (LEVEL - mapliLevelInterval) / (mapliLevelInterval + 1);
    }

    /// <summary>
    /// Counts levels after removing two per block of bonusLevelInterval. With 5, levels 1, 2 and 3
    /// give 0, 1 and 2, while levels 6 and 7 give 3 and 4.
    /// </summary>
    public int getNormalLevelExactIndex()
    {
        return (bonusLevelInterval - 2) * (LEVEL / bonusLevelInterval) + ((LEVEL - 1) % bonusLevelInterval);
    }

    /// <summary>
    /// Counts every non-bonus level from zero. With 5, levels 1 to 4 give 0 to 3, levels 6 to 9
    /// give 4 to 7, and level 11 gives 8.
    /// </summary>
    public int getObstacleNormalLevelExactIndex()
    {
        Debug.Log("getObstacleNormalLevelExactIndex: " + ((bonusLevelInterval - 1) * (LEVEL / bonusLevelInterval) + ((LEVEL - 1) % bonusLevelInterval)));
        return (bonusLevelInterval - 1) * (LEVEL / bonusLevelInterval) + ((LEVEL - 1) % bonusLevelInterval);
    }

    /// <summary>
    /// Never true in special mode. The modulo picks one level per block of mapliLevelInterval + 1
    /// levels, so with 4 the matches are 4, 9 and 14.
    /// </summary>
    public bool isInMapMode()
    {
        if (gameMode == GameMode.SPECIAL_MODE)
        {
            return false;
        }
        if (LEVEL >= mapliLevelInterval)
        {
            if ((LEVEL - mapliLevelInterval) % (mapliLevelInterval + 1) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the scene for the current LEVEL. It puts state back to MENU, clears the balls,
    /// refreshes the texts, resets currentStage, then lays out the controllers: one for a bonus
    /// level, otherwise one per stage. The first stage starts fanning. Later loads may show an
    /// interstitial, or from level 8 a rate prompt when no ad is available; the first load shows
    /// neither.
    /// </summary>
    public void loadLevel(bool isFirstTime = false)
    {
        if (!isFirstTime)
        {
            Debug.Log("can show ad");
            if (AdManager.instance.canShowInterstitialAd())
            {
                AdManager.instance.showInterstitial();
            }
            else if (LEVEL >= 8)
            {
                RateUsManager.instance.showRateUs();
            }
        }

        // Resetting here means the flawless check in stageCompleted covers everything since this
        // load, including play after a second chance.
        gameOverCount = 0;
        ballColorSwitchValue = true;

        gameState = GameState.MENU;
        BallPool.instance.deActiveAllBalls();
        if (PaintBallPool.instance != null)
        {
            PaintBallPool.instance.deActiveAllBalls();
        }

        SettingsPanel.instance.hideSettingsPanel();
        UiManager.instance.showOrHideLevelBars(true);
        UiManager.instance.hideBonusTextAnimation();
        UiManager.instance.updateLevelText();
        levelText.text = "LEVEL " + LEVEL;
        scoreText.text = string.Empty + score;
        bestScoreText.text = string.Empty + BEST_SCORE;
        currentStage = 0;


        lastDestroyedDiamondCount = 0;
        Player.instance.setPositionToBase();

        foreach (BlockController bc in blockControllerList)
        {
            bc.gameObject.SetActive(false);
        }

        // Bonus levels use only the first pooled controller, placed 4.2 units ahead of the player,
        // and hide the level bars.
        if (isInBonusMode())
        {
            GameObject cont = blockControllerList[0].gameObject;
            cont.transform.position = new Vector3(0, 0, Player.instance.transform.position.z + 4.2f);
            BlockController newBlockController = cont.GetComponent<BlockController>();
            cont.SetActive(true);
            newBlockController.setInfo(1);
            gameState = GameState.INNER_CIRCLE_FANNING;
            newBlockController.startFanningInnerCircle();
            UiManager.instance.showOrHideLevelBars(false);
            // Reset so that bonusLevelCompleted accepts one completion for this level.
            lastCompletedBonusLevel = 0;
        }
        else
        {
            currentLevelInfo = LevelManager.instance.getLevelInfo();
            if (gameMode == GameMode.SPECIAL_MODE)
            {
                // Special mode replaces the normal level info, and the level's shooting type
                // decides PaintMode.
                currentLevelInfo = SpecialModeManager.instance.getSpecialModeLevelInfo();
                PaintMode = currentLevelInfo.shootingType == ShootingType.PAINT;
                if (PaintMode)
                {
                    PaintBallPool.instance.ChangeSelectedSkin(0);
                    PBallPool.instance.ChangeSelectedSkin(0);
                }
            }



            if (SettingsManager.instance != null && SettingsManager.instance.endlessLevelToggle.isOn == true)
            {
                currentLevelInfo = new LevelInfo();
                currentLevelInfo.stages = new List<StageInfo>();
                // Concatenates the stages of the first custom level list's levels. The 95 cap is
                // checked before each level is added, so the total can go past 95 by up to one
                // level's stage count.
                for (int i = 0; i < LevelManager.instance.customWholeLevelList[0].levelList.Count; i++)
                {
                    if (currentLevelInfo.stages.Count >= 95)
                    {
                        break;
                    }
                    currentLevelInfo.stages.AddRange(LevelManager.instance.customWholeLevelList[0].levelList[i].stages);
                }
            }

            for (int i = 0; i < currentLevelInfo.stages.Count; i++)
            {
                GameObject cont = blockControllerList[i].gameObject;
                float distBetweenBlocks = 3;
                if (i > 0)
                {
                    distBetweenBlocks = spaceBetweenStages;
                }
                // Stage 0 sits at player z + 4.2, and each later stage adds spaceBetweenStages.
                // With 15, stage 1 is at +19.2 and stage 2 at +34.2.
                cont.transform.position = new Vector3(0, 0, Player.instance.transform.position.z + 4.2f + distBetweenBlocks * i);
                BlockController newBlockController = cont.GetComponent<BlockController>();
                cont.SetActive(true);
                newBlockController.setInfo(i + 1);
                if (Values.CiftEngelActiveStatus)
                {
                    // The second ring is enabled only when the stage has a positive second-ring
                    // duration and at least one opened index.
                    newBlockController.SetSecondHalka(currentLevelInfo.stages[i].outerCircle2Duration > 0.0f && currentLevelInfo.stages[i].outerCircle2_blockToBeOpenedIndexes.Count > 0);
                }
                // Only the first stage starts fanning. Later stages fan through doFanning once the
                // player reaches them.
                if (i == 0)
                {
                    gameState = GameState.INNER_CIRCLE_FANNING;
                    newBlockController.startFanningInnerCircle();
                }
                if(SettingsManager.instance != null && !Values.CiftEngelActiveStatus)
                    newBlockController.halka.SetActive(SettingsManager.instance.toggleForDisplayHalka.isOn);
            }
            UiManager.instance.setCurrentStage(currentStage, currentLevelInfo.stages.Count);
        }
        ColorManager.instance.arrangeBackgroundForLevel(true);
        ColorManager.instance.changeRoadForLevel();
        ColorManager.instance.arrangeEnvironmentForLevel(true);
        Player.instance.resetData();
        PerfectManager.instance.loadLevel();
        UiManager.instance.updateGameOverLevelText();
        // With a remote start value of 10, this applies from level 11. The unlock panel shows
        // once, never on the first load, and the special mode start button is switched to its
        // active form.
        if (LEVEL >= FirebaseController.SpecialModeStartLevelValue + 1)
        {
            if (!IS_SPECIAL_MODE_UNLOCKED_PANEL_SHOWNED && !isFirstTime)
            {
                SpecialModeManager.instance.showSpecialHasBeenUnlockedPanel();
                IS_SPECIAL_MODE_UNLOCKED_PANEL_SHOWNED = true;
            }
            SpecialModeManager.instance.startPanelSpecialModePassiveButton.SetActive(false);
            SpecialModeManager.instance.startPanelSpecialModeActiveButton.SetActive(true);
        }
        AnalyticsManager.instance.checkForLevelCompleteSendEvent();
    }

    public BonusStageInfo getBonusStageInfo()
    {
        return levelBonusMode.levels[0];
    }

    int lastCompletedBonusLevel;

    public LevelInfo getCurrentLevelInfo()
    {
        return currentLevelInfo;
    }

    /// <summary>
    /// On bonus levels the count comes from the bonus stage info. Otherwise it is 0 when no level
    /// is loaded or all stages are done.
    /// </summary>
    public int getCurrentStageBallCount()
    {
        if (isInBonusMode())
        {
            return getBonusStageInfo().ballCount;
        }
        if (currentLevelInfo == null || currentStage >= currentLevelInfo.stages.Count)
        {
            return 0;
        }
        return currentLevelInfo.stages[currentStage].stageBallCount;
    }

    public void refreshAllMaterials()
    {
        foreach (BlockController bc in blockControllerList)
        {
            bc.refreshMaterials();
        }
    }

    public void showLevelCompleted()
    {
        hideAllCircles();
        UiManager.instance.ShowLevelCompletedPanel(true);
    }

    public void hideAllCircles()
    {
        foreach (BlockController bc in blockControllerList)
        {
            bc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored outside INGAME, which also prevents double completion since it sets MENU. It clears
    /// the balls and advances currentStage. The last stage, or a bonus level, stops the rings and
    /// sends the player far forward. An earlier stage stops the just-cleared stage's rings at
    /// currentStage - 1 and moves the player to the next one.
    /// </summary>
    public void stageCompleted(bool isStageCompletedInPerfectMode = false)
    {
        if (gameState == GameState.INGAME)
        {
            ballColorSwitchValue = true;
            BallPool.instance.deActiveAllBalls();
            if (PaintBallPool.instance != null)
            {
                PaintBallPool.instance.deActiveAllBalls();
            }
            PerfectManager.instance.ShootFinished();

            currentStage++;
            gameState = GameState.MENU;
            if (isInBonusMode())
            {
                foreach (BlockController bc in blockControllerList)
                {
                    bc.outerCircle.StopRotation();
                    if (isInBonusMode())
                    {
                        bc.bonusCircle.StopRotation();
                    }
                }
                Player.instance.moveVeryForward();
            }
            else
            {
                PerfectManager.instance.stageCompleted();

                // currentStage has already been incremented, so equality means the stage just
                // cleared was the last one.
                if (currentStage == currentLevelInfo.stages.Count)
                {
                    foreach (BlockController bc in blockControllerList)
                    {
                        bc.outerCircle.StopRotation();
                        if (isInBonusMode())
                        {
                            bc.bonusCircle.StopRotation();
                        }
                        if (Values.CiftEngelActiveStatus)
                        {
                            bc.outerCircleType1.StopRotation();
                        }
                    }
                    Player.instance.moveVeryForward();
                    // A level cleared without any game over since loadLevel makes double obstacles
                    // harder.
                    if (gameOverCount <= 0) 
                    {
                        Debug.Log("*********** yanmadan geçti ***************");
                        ChangeDoubleObstacleDuration(true);
                    }
                }
                else
                {
                    if (currentLevelInfo != null)
                    {
                        UiManager.instance.setCurrentStage(currentStage, currentLevelInfo.stages.Count);
                    }
                    blockControllerList[currentStage - 1].outerCircle.StopRotation();
                    if (Values.CiftEngelActiveStatus)
                    {
                        blockControllerList[currentStage - 1].outerCircleType1.StopRotation();
                    }
                    Player.instance.moveForward(isStageCompletedInPerfectMode);
                }
            }
            PBallPool.instance.deActiveAllBalls();
        }
    }
    [HideInInspector]
    public int lastDestroyedDiamondCount = 0;
    public int bonusMultiplier = 0;
    /// <summary>
    /// Ignores a second call for the same LEVEL; lastCompletedBonusLevel is reset to 0 when a bonus
    /// level loads. The diamond count is kept for later reads.
    /// </summary>
    public void bonusLevelCompleted(int destroyedDiamondCount)
    {
        if (LEVEL == lastCompletedBonusLevel)
        {
            Debug.Log("return due to second call");
            return;
        }
        lastDestroyedDiamondCount = destroyedDiamondCount;
        PerfectManager.instance.ShootFinished();
        gameState = GameState.MENU;
        foreach (BlockController bc in blockControllerList)
        {
            bc.bonusCircle.StopRotation();
        }
        Player.instance.moveVeryForward();
        lastCompletedBonusLevel = LEVEL;


    }

    /// <summary>
    /// Reports the just-finished level's 1-based obstacle index to AdaptiveLevels and shifts the
    /// adaptive index by one on Increase or Decrease. The new index must stay inside adaptiveList's
    /// seven entries.
    /// </summary>
    void CheckForAdaptive()
    {
        AdaptiveStatus adaptiveStatus = AdaptiveLevels.Instance.LevelSuccess(getObstacleNormalLevelExactIndex() + 1);
        if (adaptiveStatus == AdaptiveStatus.Equal)
        {
            Debug.Log("aynı seviyede oynamaya devam etsin");
            return;
        }
        else if (adaptiveStatus == AdaptiveStatus.Increase)
        {
            Debug.Log("seviyeyi arttır çok kolay olmuş bu seviye");
            AdaptiveLevels.Instance.CurrentAdaptiveIndex++;
            LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX = adaptiveList[AdaptiveLevels.Instance.CurrentAdaptiveIndex];
        }
        else if (adaptiveStatus == AdaptiveStatus.Decrease)
        {
            Debug.Log("seviyeyi düsür yau bu ne çok zor");
            AdaptiveLevels.Instance.CurrentAdaptiveIndex--;
            LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX = adaptiveList[AdaptiveLevels.Instance.CurrentAdaptiveIndex];
        }
    }

    /// <summary>
    /// Only acts when the remote flag is on, from level 10, outside special mode. Harder subtracts
    /// the remote step from the stored percentage and easier adds one; for example, 100 with a step
    /// of 5 gives 95, so the multiplier becomes 0.95.
    /// </summary>
    void ChangeDoubleObstacleDuration(bool goHard)
    {
        if(!changeObstacleDuration || LEVEL < 10 || gameMode == GameMode.SPECIAL_MODE)
        {
            return;
        }
        if (goHard)
        {
            Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER -= FirebaseController.DoubleObstacleAdaptiveHardenIncrementValue;
            DoubleObstacleDurationMultiplier = Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER / 100f;
        }
        else
        {
            Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER += FirebaseController.DoubleObstacleAdaptiveEaseIncrementValue;

            DoubleObstacleDurationMultiplier = Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER / 100f;
        }

        Debug.Log("DoubleObstacleDurationMultiplier: " + DoubleObstacleDurationMultiplier);
    }
    /// <summary>
    /// Restarts fanning on the current stage's controller. currentStage must be below the pool
    /// size.
    /// </summary>
    public void doFanning()
    {
        gameState = GameState.INNER_CIRCLE_FANNING;
        BallPool.instance.deActiveAllBalls();
        if (PaintBallPool.instance != null)
        {
            PaintBallPool.instance.deActiveAllBalls();
        }
        blockControllerList[currentStage].gameObject.SetActive(true);
        blockControllerList[currentStage].startFanningInnerCircle();
    }

    /// <summary>
    /// Past the end of the pool, the last controller is returned, so calls made after the final
    /// stage still get a controller. With five controllers and currentStage 5, index 4 is used.
    /// </summary>
    public BlockController getCurrentBlockController()
    {
        if (blockControllerList == null)
        {
            return null;
        }
        if (currentStage >= blockControllerList.Count)
        {
            if(blockControllerList != null && blockControllerList.Count > 0)
            {
                return blockControllerList[blockControllerList.Count - 1];
            }
            return null;
        }
        return blockControllerList[currentStage];
    }

    public bool isCurrentBlockEvenOrNot()
    {
        if (blockControllerList != null)
        {
            if (currentStage >= blockControllerList.Count)
            {
                // After the last pooled stage, parity comes from the stage number: currentStage 5
                // gives 4 % 2 == 0, which is true.
                return (currentStage - 1) % 2 == 0;
            }
            return (blockControllerList[currentStage].currentStation - 1) % 2 == 0;
        }

        return currentStage % 2 == 0;
    }

    /// <summary>
    /// Remaining inner ring life capped at five: 3 gives 3, and 8 gives 5.
    /// </summary>
    public int getNumberOfPerfectBall()
    {
        int remainingCount = getCurrentBlockController().innerCircle.remainingLife;
        return remainingCount >= 5 ? 5 : remainingCount;
    }

    private int gameOverCount = 0;
    /// <summary>
    /// Only acts while INGAME, because it sets MENU immediately and later calls are ignored. It
    /// counts the failure, eases double obstacles, stops every ring, plays the impact particles and
    /// camera shake, optionally bounces a ball back, and shows the panels one second later.
    /// </summary>
    public void gameOver(Blocks b, Ball ball, bool returnBallBack = true)
    {
        if (gameState == GameState.INGAME)
        {
            gameOverCount++;
            ChangeDoubleObstacleDuration(false);
            AdaptiveLevels.Instance.GameOver(LEVEL);
            gameState = GameState.MENU;
            PerfectManager.instance.gameOver();
            BallPool.instance.deActiveAllBalls();
            if (PaintBallPool.instance != null)
            {
                PaintBallPool.instance.deActiveAllBalls();
            }
            Player.instance.playIdleAnim();
            foreach (BlockController bc in blockControllerList)
            {
                if (bc.innerCircle != null)
                {
                    bc.innerCircle.StopRotation();
                }
                if (bc.outerCircle != null)
                {
                    bc.outerCircle.StopRotation();
                }
                if (bc.outerCircleType1 != null)
                {
                    bc.outerCircleType1.StopRotation();
                }
            }
            if (b != null)
            {
                // The impact effect is placed at the ball's height, 0.65 units in front of the
                // blocking ring.
                wrongShootParticleSystem.transform.position = new Vector3(0, ball.transform.position.y, b.transform.position.z - 0.65f);
                if (ColorManager.instance.getDisMaterial() != null)
                {
                    wrongShootParticleSystem.startColor = ColorManager.instance.getDisMaterial().color;
                }
                wrongShootParticleSystem.gameObject.SetActive(true);
                wrongShootParticleSystem.Play();
            }
            Player.instance.cameraContainer.DOShakeRotation(.6f, new Vector3(1, 1, 0), 15, 35, true);

            if (!PaintMode && returnBallBack)
            {
                var ball2 = PBallPool.instance.getABall();
                // The bounce-back ball gets a random sideways push between -100 and 100 and flies
                // backwards.
                ball2.GiveForce(ball.transform.position, new Vector3(UnityEngine.Random.Range(-100, 100), 20, -200),3);
            }
            Invoke("delayedGameOver", 1);
        }
    }

    /// <summary>
    /// Resumes play after a rewarded second chance. The colour alternation is re-synced to the
    /// remaining inner ring life (even life sets true), and the outer rings, plus a rotating inner
    /// ring in special mode, are resumed.
    /// </summary>
    public void secondChanceUsed()
    {
        var currBlock = getCurrentBlockController();
        if (currBlock != null)
        {
            ballColorSwitchValue = currBlock.innerCircle.remainingLife % 2 == 0;
        }
        isSecondChanceAvailable = false;
        gameState = GameState.INGAME;
        Player.instance.secondChanceUsed();
        PerfectManager.instance.secondChanceUsed();

        getCurrentBlockController().outerCircle.continueRotation();
        if (Values.CiftEngelActiveStatus)
        {
            getCurrentBlockController().outerCircleType1.continueRotation();
        }
        if (gameMode == GameMode.SPECIAL_MODE)
        {
            if (getCurrentBlockController().innerCircle.canRotate == true)
            {
                getCurrentBlockController().innerCircle.continueRotation();
            }
        }
    }

    /// <summary>
    /// Never true in special mode. With an interval of 5, levels 5, 10 and 15 are bonus levels.
    /// </summary>
    public bool isInBonusMode()
    {
        if (gameMode == GameMode.SPECIAL_MODE)
        {
            return false;
        }
        if (LEVEL >= bonusLevelInterval)
        {
            if (LEVEL % bonusLevelInterval == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With an interval of 5, true for levels 1, 6 and 11.
    /// </summary>
    public bool isFirstLevelAfterBonus()
    {
        int lev = LEVEL;
        if (lev - 1 >= bonusLevelInterval)
        {
            if ((lev - 1) % bonusLevelInterval == 0)
            {
                return true;
            }
        }
        if (lev == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Flipped on every getBallColor call and set back to true on load and stage completion. The
    /// first ball after a reset therefore gets the Ic material colour, the next the Ic2 colour, and
    /// so on.
    /// </summary>
    private bool ballColorSwitchValue = true;
    public Color getBallColor()
    {
        if (isInBonusMode())
        {
            return ColorManager.instance.getBallColorForBonusLevel();
        }
        if (isInMapMode())
        {
            return ColorManager.instance.getBallColorForMapLevel();
        }
        // In the first level after a bonus, with the remote flag in normal paint mode, every ball
        // takes one colour chosen by the current block's parity.
        if (gameMode == GameMode.NORMAL_MODE && PaintMode && FirebaseController.UseSingleColorAfterBonusLevel)
        {
            if (isFirstLevelAfterBonus())
            {
                if (isCurrentBlockEvenOrNot())
                {
                    return ColorManager.instance.getIc2Material().GetColor("_FillColor");
                }
                else
                {
                    return ColorManager.instance.getIcMaterial().GetColor("_FillColor");
                }
            }
        }
        BlockController blc = getCurrentBlockController();
        ballColorSwitchValue = !ballColorSwitchValue;
        if (blc.innerCircle.isCw)
        {
            if (ballColorSwitchValue)
            {
                return ColorManager.instance.getIc2Material().GetColor("_FillColor");
            }
            else
            {
                return ColorManager.instance.getIcMaterial().GetColor("_FillColor");
            }
        }
        else
        {
            if (ballColorSwitchValue)
            {
                return ColorManager.instance.getIc2Material().GetColor("_FillColor");
            }
            else
            {
                return ColorManager.instance.getIcMaterial().GetColor("_FillColor");
            }
        }
    }
    /// <summary>
    /// Called by name one second after gameOver. Special mode reports a failure to its manager.
    /// Normal mode offers the second-chance panel only when one is still available and a rewarded
    /// ad is ready.
    /// </summary>
    private void delayedGameOver()
    {
        BallPool.instance.deActiveAllBalls();
        if (PaintBallPool.instance != null)
        {
            PaintBallPool.instance.deActiveAllBalls();
        }
        gameOverBestScoreText.text = BEST_SCORE.ToString();
        gameOverScoreText.text = string.Empty + score;
        if (gameMode == GameMode.SPECIAL_MODE)
        {
            SpecialModeManager.instance.specialModeFailed();
        }
        else
        {
            if (isSecondChanceAvailable && AdManager.instance.isRewardedReady())
            {
                UiManager.instance.ShowOrHideGameOverPanelWithSecondChance(true);
            }
            else
            {
                UiManager.instance.showGameOverWithoutSecondChancePanel();
            }
        }
    }

    /// <summary>
    /// Applies the same z scale to every pooled controller, active or not.
    /// </summary>
    public void arrangeZScaleOfCyclinders(float zScale)
    {
        foreach (BlockController bc in blockControllerList)
        {
            bc.transform.localScale = new Vector3(1, 1, zScale);
        }
    }
    /// <summary>
    /// Default values only; initGame replaces PaintMode and EnvironmentModeActive from the remote
    /// flags, and special mode can change PaintMode per level.
    /// </summary>
    public static bool PaintMode = true;
    public static bool EnvironmentModeActive = true;
    public static bool isValueRetrieved = false;

    /// <summary>
    /// Adds 97 controllers when the pool has fewer than 100. Starting from five this gives 102, so
    /// later calls do nothing. The new controllers get no golds.
    /// </summary>
    public void doGenerationForEndlessSystem()
    {
        if(blockControllerList.Count < 100)
        {
            for (int i = 0; i < 97; i++)
            {
                BlockController bc = Instantiate(blockControllPrefab_WithObstacles).GetComponent<BlockController>();
                bc.gameObject.SetActive(false);
                blockControllerList.Add(bc);
            }
        }
    }
}
