/*
 * Runs the special mission mode. It picks the current mission from specialModeLevelSystem using a
 * 1-based mission number stored in PlayerPrefs, switches the start, header, failure, completion
 * and reward panels, and hands play to GameManager by setting SPECIAL_MODE and calling loadLevel.
 * Every entry, retry, skip and next-mission path goes through startSpecialModeClicked.
 * specialModeFailed and specialModeCompleted report the outcome, which leads to a second-chance
 * countdown, a delayed restart, a character reward or a delayed next mission. The mission number,
 * a fixed list of reward missions and the progress bar are shared by these methods, so the number
 * must be updated before the next start call reads it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpecialModeManager : MonoBehaviour
{
    public Text thresholdLevelText;
    public GameObject goldContainer;

    public GameObject exitButtonGo;

    public GameObject startPanelSpecialModeActiveButton;
    public GameObject startPanelSpecialModePassiveButton;

    public GameObject specialWillBeUnlockedAt30Panel;
    public GameObject specialHasBeenUnlockedPanel;

    
    public GameObject specialModeContainerPanel;

    
    public GameObject specialModeUpperPanel;
    public Text specialModeInfoText;


    public GameObject shootCounterHeaderPanel;
    public Text shootCountText;

    public GameObject specialModeFailedPanel;
    public GameObject specialModeWithSecondChancePanel;
    public GameObject specialModeWithoutSecondChancePanel;
    public Text specialModeWithSecondChancePanelLevelText;
    public Text specialModeWithoutSecondChancePanelLevelText;
    
    public GameObject specialModeCompletedPanel;
    public Text specialModeCompletedLevelText;
    public Image specialModeProgressBarFg;
    public Text specialModeCurrentCharIdLevel;
    public Text specialModeTargetCharIdLevel;
    public Image specialCharImage;
    public List<Sprite> specialImageSpriteList;

    public GameObject characterUnlockedPanel;
    public Image specialCharImageForUnlockedPanel;
    
    public GameObject limitedBallWarningPanel;
    public GameObject limitedBallWarningImageWithButton;
    public Text limitedBallWarningImageWithButton_ballCountText;
    public GameObject limitedBallWarningImageWithoutButton;
    public Text limitedBallWarningImageWithoutButton_ballCountText;

    public GameObject specialModeFinishedPanel;

    /// <summary>
    /// Mission numbers that award a character, in ascending order. getNextMissionLevelIdToReach and
    /// getPreviousMissionLevelIdToReach depend on that order, and each position also indexes
    /// specialImageSpriteList.
    /// </summary>
    private List<int> toGiveCharLevelList = new List<int> {3, 8, 15, 25, 35};
    
    /// <summary>
    /// Only specialModeLevelSystem supplies playable missions; the paint and limited systems are
    /// searched only by the two stage lookup helpers near the end.
    /// </summary>
    public SpecialModeLevelSystem specialModeLevelSystem;
    public SpecialModeLevelSystem specialModeLevelSystemPaint;
    public SpecialModeLevelSystem specialModeLevelSystemLimited;
    
    /// <summary>
    /// Level for the current mission, or null once the mission number runs past the list;
    /// getSpecialModeLevelInfo resets to mission 1 in that case.
    /// </summary>
    private LevelInfo currentSpecialModeLevelInfo;


    public static SpecialModeManager instance;


    /// <summary>
    /// 1-based number of the mission to play, saved in PlayerPrefs with a default of 1. List
    /// lookups subtract 1, and specialModeCompleted increments it, so after a win it already points
    /// at the next mission.
    /// </summary>
    public int LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX {
        get { return PlayerPrefs.GetInt("LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX", 1); }
        set { PlayerPrefs.SetInt("LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX", value); }
    }

    void Awake()
    {
       // Assigned in Awake, which Unity runs before any Start, so Start code in other scripts can
       // use it.
       instance = this;
    }
    
    
    public void Start()
    {
        // Both start-panel buttons stay hidden until firstTimeCameraHasReturned picks one.
        startPanelSpecialModeActiveButton.SetActive(false);
        startPanelSpecialModePassiveButton.SetActive(false);
        
        // The bar starts empty each session, and only specialModeCompleted fills it.
        specialModeProgressBarFg.fillAmount = 0;
        updateProgressBarLevelTexts();
    }

    public void updateThresholdText()
    {
        thresholdLevelText.text = "reach level " + FirebaseController.SpecialModeStartLevelValue + " to unlock!";
    }

    public void firstTimeCameraHasReturned()
    {
        // Same range test as startSpecialModeClicked: the mission number minus 1 must be a valid
        // list index. With 40 missions, numbers 1 to 40 pass and 41 takes the else branch.
        if (specialModeLevelSystem != null && LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1 < specialModeLevelSystem.levelList.Count)
        {
            currentSpecialModeLevelInfo = specialModeLevelSystem.levelList[LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1];

            startPanelSpecialModeActiveButton.SetActive(false);
            startPanelSpecialModePassiveButton.SetActive(false);


            // Players below the unlock level get the passive button, all others the active one.
            if (GameManager.instance.LEVEL < FirebaseController.SpecialModeStartLevelValue)
            {
                startPanelSpecialModePassiveButton.SetActive(true);
            }
            else
            {
                startPanelSpecialModeActiveButton.SetActive(true);
            }
        }
        else
        {
            // If every mission is finished or no level system is assigned, the active button shows
            // whatever the player's level, and starting leads to the finished panel.
            currentSpecialModeLevelInfo = null;
            startPanelSpecialModeActiveButton.SetActive(true);
            startPanelSpecialModePassiveButton.SetActive(false);
        }
    }


    public bool isAnyUIOpen()
    {
        // Only these four panels count; the failure, completion and character panels are not
        // checked.
        return specialWillBeUnlockedAt30Panel.activeInHierarchy || specialHasBeenUnlockedPanel.activeInHierarchy ||
               limitedBallWarningPanel.activeInHierarchy || specialModeFinishedPanel.activeInHierarchy;
    }
    
    public void showSpecialWillBeUnlockedAt30()
    {
        specialWillBeUnlockedAt30Panel.SetActive(true);
    }

    public void showSpecialHasBeenUnlockedPanel()
    {
        specialHasBeenUnlockedPanel.SetActive(true);
    }


    private void updateProgressBarLevelTexts()
    {
        if (specialModeCurrentCharIdLevel != null)
        {
            // Labels show the reward missions on either side of the current one. At mission 5 they
            // read 3 and 8; at mission 2 they read 0 and 3.
            specialModeCurrentCharIdLevel.text = "" + getPreviousMissionLevelIdToReach();
        }
        if (specialModeTargetCharIdLevel != null)
        {
            specialModeTargetCharIdLevel.text = "" + getNextMissionLevelIdToReach();
        }
    }

    public void startSpecialModeAsFirstTime()
    {
        // Only this entry point sends the analytics event, and it passes isFirstTime so loadLevel
        // receives true.
        AnalyticsManager.instance.sendPlayerEnterSpecialMode();
        startSpecialModeClicked(true,true);
    }
    
    
    public void startSpecialModeAsSecondtime()
    {
        startSpecialModeClicked(true);
    }
    
    /// <summary>
    /// shouldShowLimitedBallWarning is false for automatic restarts after a failure, a skip or a
    /// failed ad, so the stage-0 ball warning appears only when the player starts a mission on
    /// purpose.
    /// </summary>
    public void startSpecialModeClicked(bool shouldShowLimitedBallWarning, bool isFirstTime = false)
    {
        GameManager.instance.IS_SPECIAL_MODE_UNLOCKED_PANEL_SHOWNED = true;
        
        if (goldContainer != null)
        {
            goldContainer.SetActive(false);
        }
        
        Debug.Log("LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX : " + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX);
        // Out of range (all missions done): only the finished panel is shown inside the container,
        // and the method returns before the game mode changes or a level loads.
        if (specialModeLevelSystem != null && LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX <= specialModeLevelSystem.levelList.Count)
        {
            currentSpecialModeLevelInfo = specialModeLevelSystem.levelList[LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1];
        }
        else
        {
            currentSpecialModeLevelInfo = null;
            GameManager.instance.hideAllCircles();

            exitButtonGo.SetActive(false);
            specialModeFinishedPanel.SetActive(false);
            specialWillBeUnlockedAt30Panel.SetActive(false);
            specialHasBeenUnlockedPanel.SetActive(false);
            characterUnlockedPanel.SetActive(false);
            specialModeFailedPanel.SetActive(false);
            specialModeCompletedPanel.SetActive(false);


            specialModeUpperPanel.SetActive(false);
            
            specialModeContainerPanel.SetActive(true);
            specialModeFinishedPanel.SetActive(true);
            return;
        }
        
        UiManager.instance.specialModeEnterButtonClicked();

        updateProgressBarLevelTexts();
        exitButtonGo.SetActive(true);
        specialModeContainerPanel.SetActive(true);
        
        specialModeUpperPanel.SetActive(true);
        // The same mission number goes to the header, the input field and all three result panels,
        // so they are ready before a result arrives.
        specialModeInfoText.text = "mission " + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;
        specialModeLevelInputField.text = "" + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;
        
        specialModeWithSecondChancePanelLevelText.text = "mission " + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;
        specialModeWithoutSecondChancePanelLevelText.text = "mission " + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;
        specialModeCompletedLevelText.text = "" + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;
        
        // Character image for the next reward mission. At mission 5 the target is 8, at index 1,
        // so the second sprite is used. An index of -1 falls back to the last sprite.
        int spriteIndex = toGiveCharLevelList.IndexOf(getNextMissionLevelIdToReach());
        specialCharImage.sprite = specialImageSpriteList[spriteIndex < 0 ? specialImageSpriteList.Count - 1 : spriteIndex];
        
        
        // The header is shown only when GameManager's current stage has a positive stageBallCount,
        // checked against the level info as it stands before loadLevel runs. The warning test
        // below reads this visibility.
        shootCounterHeaderPanel.SetActive(false);
        
        if (GameManager.instance.getCurrentLevelInfo() != null)
        {
            if (GameManager.instance.currentStage < GameManager.instance.getCurrentLevelInfo().stages.Count)
            {
                if (GameManager.instance.getCurrentLevelInfo().stages[GameManager.instance.currentStage].stageBallCount > 0)
                {
                    shootCountText.text = "x " + getCurrentStageStartBallCount();
                    shootCounterHeaderPanel.SetActive(true);
                }
            }
        }

        
        
        // Hides every result panel so none stays visible over the new run.
        specialModeFinishedPanel.SetActive(false);
        specialWillBeUnlockedAt30Panel.SetActive(false);
        specialHasBeenUnlockedPanel.SetActive(false);
        characterUnlockedPanel.SetActive(false);
        specialModeFailedPanel.SetActive(false);
        specialModeCompletedPanel.SetActive(false);

        // The mode must be set before loadLevel, which receives isFirstTime.
        GameManager.instance.gameMode = GameMode.SPECIAL_MODE;
        GameManager.instance.loadLevel(isFirstTime);

        // The warning appears only on the first stage of a ball-limited mission, and only for
        // deliberate starts.
        if (GameManager.instance.currentStage == 0 && shootCounterHeaderPanel.activeInHierarchy &&
            shouldShowLimitedBallWarning)
        {
            if (currentSpecialModeLevelInfo.stages.Count > 0)
            {
                // Until the player has pressed OK once (limitedBallWarningOkClicked saves that),
                // the warning waits for the button. After that, the version without a button
                // closes itself after 1.5 s.
                if (!IS_SPECIAL_MODE_LIMITED_LEVEL_PLAYED_FIRST_TIME)
                {
                    limitedBallWarningImageWithoutButton.SetActive(false);
                    limitedBallWarningImageWithButton.SetActive(true);
                    limitedBallWarningImageWithButton_ballCountText.text = "" + getCurrentStageStartBallCount();
                    limitedBallWarningPanel.SetActive(true);
                }
                else
                {
                    limitedBallWarningImageWithoutButton.SetActive(true);
                    limitedBallWarningImageWithButton.SetActive(false);
                    limitedBallWarningImageWithoutButton_ballCountText.text = "" + getCurrentStageStartBallCount();
                    limitedBallWarningPanel.SetActive(true);
                    Invoke("hideWarningPanel", 1.5f);
                }
                
            }
        }

        // Final sync of the header with the ball limit; it is hidden when the stage's start count
        // is 0.
        updateRemainingBallCount(getCurrentStageStartBallCount());
    }

    private void hideWarningPanel()
    {
        limitedBallWarningPanel.SetActive(false);
    }

    public void updateRemainingBallCount(int value)
    {
        shootCounterHeaderPanel.SetActive(isThereABallLimit());
        shootCountText.text = "x " + value;
    }

    
    public int getCurrentStageStartBallCount()
    {
        // Players get 15% more balls than the stage defines, with the fraction dropped: a
        // stageBallCount of 10 gives 11 (11.5 cut down). A missing level, a stage index past the
        // list, or a count of 0 all give 0, which means no limit.
        float extraBallRate = 1.15f;

        LevelInfo levelInfo = GameManager.instance.getCurrentLevelInfo();

        if (levelInfo != null)
        {
            if (GameManager.instance.currentStage < levelInfo.stages.Count)
            {
                StageInfo stageInfo = levelInfo.stages[GameManager.instance.currentStage];

                return (int) (stageInfo.stageBallCount * extraBallRate);
            }
        }


        return 0;
    }

    public bool isThereABallLimit()
    {
        return getCurrentStageStartBallCount() > 0;
    }


    public LevelInfo getSpecialModeLevelInfo()
    {
        // When the mission number has run past the list, play restarts from mission 1 and the
        // stored number is reset. This needs specialModeLevelSystem to hold at least one level.
        if (currentSpecialModeLevelInfo == null)
        {
            LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX = 1;
            currentSpecialModeLevelInfo = specialModeLevelSystem.levelList[LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1];
        }


        return currentSpecialModeLevelInfo;
    }

    private void showspecialModeFailedGUI()
    {
        // A second chance is offered once per mission. It needs a ready rewarded ad and this flag;
        // the ad callback clears the flag, and a completion or a failure without a second chance
        // sets it again.
        if (AdManager.instance.isRewardedReady() && isSecondChanceAvailableForSpecialMode)
        {
            // Started by name so that stopTimer can stop it with the string form of StopCoroutine.
            StartCoroutine("secondChanceTimer");
            specialModeWithSecondChancePanel.SetActive(true);
            specialModeWithoutSecondChancePanel.SetActive(false);
        }
        else
        {
            stopTimer();
           
            
            specialModeWithSecondChancePanel.SetActive(false);
            specialModeWithoutSecondChancePanel.SetActive(true);
            
            // The flag is reset here so the retried mission can offer a second chance again.
            isSecondChanceAvailableForSpecialMode = true;

            // Restarts the same mission after 1.5 s without the ball warning.
            Invoke("delaylyGoLevelAgain", 1.5f);
        }

        specialModeFailedPanel.SetActive(true);
    }

    void delaylyGoLevelAgain()
    {
        startSpecialModeClicked(false);
    }

    public void specialModeExitButtonClicked()
    {
        // Stops any running second-chance countdown, which would otherwise call skipClicked and
        // restart the mission after exit.
        stopTimer();
        // A failed or completed mission may still have its restart or next mission pending.
        CancelInvoke("delaylyGoLevelAgain");
        CancelInvoke("playNextLevelButtonClicked");
        
        if (goldContainer != null)
        {
            goldContainer.SetActive(true);
        }
        
        specialModeCompletedPanel.SetActive(false);
        specialModeFailedPanel.SetActive(false);

        specialModeContainerPanel.SetActive(false);
        
        startPanelSpecialModeActiveButton.SetActive(false);
        startPanelSpecialModePassiveButton.SetActive(false);


        // Unlike firstTimeCameraHasReturned, this choice depends only on the player's level, not
        // on whether all missions are finished.
        if (GameManager.instance.LEVEL < FirebaseController.SpecialModeStartLevelValue)
        {
            startPanelSpecialModePassiveButton.SetActive(true);
        }
        else
        {
            startPanelSpecialModeActiveButton.SetActive(true);
        }
        
        // UiManager and GameManager are told last, after this class has set its own panels.
        UiManager.instance.specialModeExitButtonClicked();
        
        GameManager.instance.specialModeExitButtonClicked();
    }

    public void specialModeFailed()
    {
        // The game state switches to MENU before the failure panel appears.
        GameManager.instance.gameState = GameState.MENU;
        showspecialModeFailedGUI();
    }

    public void specialModeCompleted()
    {
        isSecondChanceAvailableForSpecialMode = true;

        // Sets the bar to the progress before this win. Finishing mission 5 (previous reward 3,
        // next 8) gives (5-1-3)/5 = 0.2, and the tween below then animates to (6-1-3)/5 = 0.4.
        specialModeProgressBarFg.fillAmount =
            1f * (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1 - getPreviousMissionLevelIdToReach()) /
            (getNextMissionLevelIdToReach() - getPreviousMissionLevelIdToReach());

        // From here on the number points at the next mission, so the mission just finished is the
        // number minus 1.
        LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX++;

        GameManager.instance.gameState = GameState.MENU;

        // After a reward mission such as 8, the bar fills to 1. Then the completed panel gives way
        // to the character panel with sprite index 1, and no next mission is scheduled; the player
        // continues through useButtonClickedOnCharWinPanel.
        if (toGiveCharLevelList.Contains(LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1))
        {
             MarketManager.instance.MissionPassed(LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1);
            
             specialModeProgressBarFg.DOFillAmount(1, 1).Play().OnComplete(() =>
             {
                 int spriteIndex = toGiveCharLevelList.IndexOf(LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1);
                 specialCharImageForUnlockedPanel.sprite = specialImageSpriteList[spriteIndex<0 ? specialImageSpriteList.Count -1 :spriteIndex];
                 specialModeCompletedPanel.SetActive(false);
                 characterUnlockedPanel.SetActive(true);
             });
        }
        else
        {
            specialModeProgressBarFg.DOFillAmount(getCompletePercentageBetweenTwoCharId(), 1).Play();

            // After the last mission the number wraps to 1 and nothing is scheduled. Otherwise the
            // next mission starts after 1.75 s unless exit cancels it.
            if (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX > specialModeLevelSystem.levelList.Count)
            {
                LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX = 1;
            }
            else
            {
                Invoke("playNextLevelButtonClicked", 1.75f);
            }
        }

        // Shown in both branches; the reward branch hides it again when its tween ends.
        specialModeCompletedPanel.SetActive(true);
    }
    
    /// <summary>
    /// Handles the mission input field. Text that fails to parse leaves 0, so "", "abc" and "0" all
    /// become 1, and numbers past the list also wrap to 1. The corrected number is written back,
    /// and the mission starts with the ball warning allowed.
    /// </summary>
    public void onvalueChanged()
    {
        int missionNumber;

        int.TryParse(specialModeLevelInputField.text, out missionNumber);

        if (missionNumber < 1)
        {
            missionNumber = 1;
        }

        LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX = missionNumber;

        if (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX > specialModeLevelSystem.levelList.Count)
        {
            LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX = 1;
        }
        
        specialModeLevelInputField.text = "" + LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;

        startSpecialModeClicked(true);
    }


    /// <summary>
    /// First reward mission at or after the current number: mission 8 gives 8 and mission 9 gives
    /// 15. Past 35 it keeps returning 35.
    /// </summary>
    private int getNextMissionLevelIdToReach()
    {
        foreach (int levelId in toGiveCharLevelList)
        {
            if (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX <= levelId)
            {
                return levelId;
            }
        }
        
        return toGiveCharLevelList[toGiveCharLevelList.Count-1];
    }    
    
    /// <summary>
    /// Last reward mission strictly before the current number, or 0 if there is none: mission 8
    /// gives 3 and mission 9 gives 8.
    /// </summary>
    private int getPreviousMissionLevelIdToReach()
    {
        for (int i = toGiveCharLevelList.Count-1; i >= 0 ; i--)
        {
            int levelId = toGiveCharLevelList[i];
            if (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX > levelId)
            {
                return levelId;
            }
        }
        
        return 0;
    }    
    
    
    /// <summary>
    /// Fraction of the way from the previous reward mission to the next, counting only finished
    /// missions (number minus 1); the first segment is measured from 0. At number 10: next is 15,
    /// previous is 8, so (10-1-8)/7 ≈ 0.14. At number 2: (2-1)/3 ≈ 0.33.
    /// </summary>
    private float getCompletePercentageBetweenTwoCharId()
    {
        int nextLevelId = getNextMissionLevelIdToReach();

        if (toGiveCharLevelList.IndexOf(nextLevelId) == 0)
        {
            return (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1) / (nextLevelId*1f);
        }

        int nextLevelIndex = toGiveCharLevelList.IndexOf(nextLevelId);
        int prevLevelIndex = nextLevelIndex - 1;

        int lastMissionId = toGiveCharLevelList[prevLevelIndex];
        
        return 1f * (LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1 - lastMissionId) /
            (toGiveCharLevelList[nextLevelIndex] - toGiveCharLevelList[prevLevelIndex]);
    }

    public void limitedBallWarningOkClicked()
    {
        // Saving this flag switches later warnings to the version that hides itself.
        IS_SPECIAL_MODE_LIMITED_LEVEL_PLAYED_FIRST_TIME = true;
        hideWarningPanel();
    }
    
    /// <summary>
    /// Stored as 0 or 1 in PlayerPrefs; false until the player has pressed OK on the warning.
    /// </summary>
    bool IS_SPECIAL_MODE_LIMITED_LEVEL_PLAYED_FIRST_TIME {
        get { return PlayerPrefs.GetInt("IS_SPECIAL_MODE_LIMITED_LEVEL_PLAYED_FIRST_TIME", 0) == 1; }
        set { PlayerPrefs.SetInt("IS_SPECIAL_MODE_LIMITED_LEVEL_PLAYED_FIRST_TIME", (value) ? 1 : 0); }
    }

    public void watchAndContinueButtonClicked()
    {
        // When no rewarded ad is ready, the tap does nothing and the countdown keeps running.
        if (AdManager.instance.isRewardedReady())
        {
            stopTimer();
            AdManager.instance.showRewarded(() =>
            {
                // Callback given to AdManager: it marks the second chance as used for this mission
                // and hides the result panels before GameManager resumes play.
                isSecondChanceAvailableForSpecialMode = false;
                specialModeFailedPanel.SetActive(false);
                specialModeCompletedPanel.SetActive(false);
                GameManager.instance.secondChanceUsed();
            }, true);
        }
    }
    
    public void watchAdFailed()
    {
        // Restarts the mission without the ball warning.
        startSpecialModeClicked(false);
    }

    IEnumerator secondChanceTimer()
    {
        // Five-second countdown updated once per frame. After 1.2 s the ring is at 0.76 and the
        // text shows 4. Reaching 0 calls skipClicked, which restarts the mission.
        float remainingTime = 5f;

        while (true)
        {
            remainingTime -= Time.deltaTime;

            secondChanceTimerImage.fillAmount = remainingTime / 5f;

            secondChanceTimerText.text = "" + Mathf.CeilToInt(remainingTime);

            if (remainingTime <= 0f)
            {
                skipClicked();
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void stopTimer()
    {
        // This works only because the coroutine was started by name.
        StopCoroutine("secondChanceTimer");
    }

    /// <summary>
    /// True until a rewarded second chance is used in the current mission.
    /// </summary>
    private bool isSecondChanceAvailableForSpecialMode = true;

    public Image secondChanceTimerImage;
    public Text secondChanceTimerText;

    public InputField specialModeLevelInputField;

    public void skipClicked()
    {
        // Also the timeout path of the countdown, so the countdown is stopped before the restart.
        stopTimer();
        startSpecialModeClicked(false);
    }

    
    /// <summary>
    /// Finds which level of the paint system (forPaint) or the limited system contains stageInfo
    /// and returns that level's list index. It returns 0 both when the stage is in the first level
    /// and when it is not found.
    /// </summary>
    int stageForPaintOrLimitedOriginalLevelIndex(bool forPaint, StageInfo stageInfo)
    {
        SpecialModeLevelSystem modeLevelSystem = specialModeLevelSystemPaint;  
        
        if (!forPaint)
        {
             modeLevelSystem = specialModeLevelSystemLimited;  
        }
        
        foreach (LevelInfo levelInfo in modeLevelSystem.levelList)
        {
            if (levelInfo.stages.Contains(stageInfo))
            {
                return (modeLevelSystem.levelList.IndexOf(levelInfo));
            }
        }

        return 0;
    }

    
    /// <summary>
    /// Same search, but returns the stage's index inside the level that holds it, with the same 0
    /// fallback.
    /// </summary>
    int stageForPaintOrLimitedOriginalStageIndex(bool forPaint, StageInfo stageInfo)
    {
         SpecialModeLevelSystem modeLevelSystem = specialModeLevelSystemPaint;  
        
        if (!forPaint)
        {
             modeLevelSystem = specialModeLevelSystemLimited;  
        }

        foreach (LevelInfo levelInfo in modeLevelSystem.levelList)
        {
            if (levelInfo.stages.Contains(stageInfo))
            {
                return (levelInfo.stages.IndexOf(stageInfo));
            }
        }

        return 0;
    }

    public void useButtonClickedOnCharWinPanel()
    {
        Debug.Log(" For ID : "+LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX);
        // The mission number was already advanced on completion, so number minus 1 is the reward
        // mission just won. Its character is selected before the next mission starts.
        MarketManager.instance.selectedCharacterForThisMission(LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX-1);
        startSpecialModeClicked(true);
    }

    public void playNextLevelButtonClicked()
    {
        updateProgressBarLevelTexts();
        // Scheduled 1.75 s after a win with no reward; since the number was already advanced, this
        // loads the next mission.
        currentSpecialModeLevelInfo = specialModeLevelSystem.levelList[LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX - 1];
        startSpecialModeClicked(true);
    }


    public void replayMissionClicked()
    {
        // Starts over from mission 1 and passes isFirstTime as true to loadLevel.
        LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX = 1;
        startSpecialModeClicked(true,true);
    }
}
