/*
 * Switches the game's top-level UI between the start, game, level-completed, game-over, bonus and
 * market panels by toggling their GameObjects. It reads LEVEL, scores and flags from GameManager
 * and Values, then calls back into GameManager to advance, restart or resume a level. Timed steps
 * run through StartCoroutine, StopCoroutine and Invoke by string name, so renaming those methods
 * breaks the flow silently. The second-chance flow starts a 5-second countdown that skips to a
 * restart on expiry; a rewarded ad cancels it and resumes play. The market panel slides between a
 * position captured in Start and local Y 0.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    [SerializeField] private GameObject startPanel;
    [SerializeField] private GameObject gamePanel;
    [SerializeField] private GameObject levelCompletedPanel;
    [SerializeField] private GameObject gameOverPanel;

    public Text levelTxtOnStartPanel;
    public Text bestScoreTxtOnCompetedPanel;
    public Text levelTxtOnCompetedPanel;
    public Text secondModeBallCountText;
    [Space][Header("Market")]
    public Transform marketPanelBg;
    public Transform marketPanelInner;
    public GameObject marketBtnGO;
    public Button charButton;
    public Button roadsButton;
    public Sprite buttonActiveSprite;
    public Sprite buttonInactiveSprite;
    public GameObject charGridPanel;
    public GameObject roadGridPanel;

    public GameObject noAdsButton;
    public Animation bonusTextAnimation;

    public static UiManager instance;
    public GameObject levelBarStartPanel, levelBarGamePanel;
    public Transform rotatingShine;
    public Image bonusLevelBG;
    public Image bonusLevelFillFg;

    public Sprite bonus5BG, bonus5Fill, bonus3BG, bonus3Fill;

    /// <summary>
    /// Controls whether the bonus replay button can appear. continueAfterBonusLevelClicked sets it
    /// to true, and a bonus replay sets it to false only when NoAds is set.
    /// </summary>
    private bool isSecondChanceAvailableForBonus;

    private float marketPanelInnerLocalPosY;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (Values.NoAds)
        {
            noAdsButton.SetActive(false);
        }
        
        startPanel.SetActive(true);
        gamePanel.SetActive(false);
        isSecondChanceAvailableForBonus = true;

        marketPanelBg.gameObject.SetActive(false);
        marketPanelInner.gameObject.SetActive(false);

        updateLevelText();

        // This is read in Start, before any slide, so it holds the off-screen Y that
        // hideMarketPanel tweens back to.
        marketPanelInnerLocalPosY = marketPanelInner.transform.localPosition.y;
    }

    public bool isAnyPanelActive()
    {
        // Any one of these overlays, including the market or the rate-us popup, makes this return
        // true.
        return levelCompletedPanel.activeInHierarchy || gameOverPanel.activeInHierarchy || gameOverWithoutSecondChancePanel.activeInHierarchy || marketPanelBg.gameObject.activeInHierarchy || RateUsManager.instance.isInShow;
    }

    void Update()
    {
        if (bonusLevelPanel.activeInHierarchy)
        {
            // 360/18 gives 20 degrees per second, which is one full turn every 18 seconds while
            // the bonus panel is shown.
            rotatingShine.Rotate(Vector3.back, (360/18f) * Time.deltaTime);
        }
    }

    public void updateLevelText()
    {
        levelTxtOnStartPanel.text = "LEVEL " + GameManager.instance.LEVEL.ToString();
    }

    public void updateRemainingBallCount(int value)
    {
        secondModeBallCountText.text = "x " + value;
    }

    public void showGamePanel()
    {
        startPanel.SetActive(false);
        gamePanel.SetActive(true);

        // The panel is activated first and then hidden again when the settings display-UI toggle
        // is off, so the start panel stays hidden either way.
        if (SettingsManager.instance != null && !SettingsManager.instance.toggleForDisplayUI.isOn)
        {
            gamePanel.SetActive(false);
        }
    }

    public void ShowLevelCompletedPanel(bool open)
    {
        if (open)
        {
            levelCompletedPanel.SetActive(true);
            gamePanel.SetActive(false);
            bestScoreTxtOnCompetedPanel.text = GameManager.instance.BEST_SCORE.ToString();
            levelTxtOnCompetedPanel.text = GameManager.instance.LEVEL.ToString();

            int level = GameManager.instance.LEVEL;
            
            // The bar shows the starting progress toward the next bonus level. With the three-step
            // bar, level 6 gives 6 % 4 = 2, so the fill starts at 1/3. When level % 4 is 0 no
            // branch matches, and fillAmount keeps whatever it held before.
            if (Values.Bonus3ActiveStatus)
            {
                bonusLevelBG.sprite = bonus3BG;
                bonusLevelFillFg.sprite = bonus3Fill;
                if (level % 4 == 1)
                {
                    bonusLevelFillFg.fillAmount = 0;
                }
                else if (level % 4 == 2)
                {
                    bonusLevelFillFg.fillAmount = 1f/3f;
                }
                else if (level % 4 == 3)
                {
                    bonusLevelFillFg.fillAmount = 2f/3f;
                }
            }
            else
            {
                bonusLevelBG.sprite = bonus5BG;
                bonusLevelFillFg.sprite = bonus5Fill;
                // This is the four-step bar. For example, level 7 gives 7 % 5 = 2, so the fill
                // starts at 0.25; a level divisible by 5 leaves the previous fill in place.
                if (level % 5 == 1)
                {
                    bonusLevelFillFg.fillAmount = 0;
                }
                else if (level % 5 == 2)
                {
                    bonusLevelFillFg.fillAmount = 1f/4f;
                }
                else if (level % 5 == 3)
                {
                    bonusLevelFillFg.fillAmount = 2f/4f;
                }
                else if (level % 5 == 4)
                {
                    bonusLevelFillFg.fillAmount = 3f/4f;
                }

                // The particle animation runs only in this five-step branch, not with the
                // three-step bar.
                BonusParticleAnimator.instance.animate();
            }


            StartCoroutine("startFillingBonusLevelImage");
            
            // After 1.35 seconds, well after the roughly 0.6-second fill, the panel closes and
            // GameManager moves to the next level.
            Invoke("delaylyCloseSuccesfullPanel", 1.35f);
        }
        else
        {
            levelCompletedPanel.SetActive(false);
            gamePanel.SetActive(false);
            startPanel.SetActive(true);
        }
    }

    IEnumerator startFillingBonusLevelImage()
    {
        // The rate is 0.416 per second for about 0.6 seconds, which adds roughly 0.25, one step of
        // the four-step bar. With the three-step bar, 0.416 × 4/3 ≈ 0.555 per second adds roughly
        // 0.333, one third.
        float timer = 0.6f;
        float fillValue = 0.416f;
        if (Values.Bonus3ActiveStatus)
        {
            fillValue *= (4f/3f);
        }
        
        // The timer is reduced after each yield, so the loop runs one frame past 0.6 seconds and
        // can overshoot the target slightly. Image.fillAmount clamps the result at 1.
        while (timer >= 0)
        {
            bonusLevelFillFg.fillAmount += fillValue * Time.deltaTime;
            yield return new WaitForEndOfFrame();
            timer -= Time.deltaTime;
        }
        
    }

    public void delaylyCloseSuccesfullPanel()
    {
        gamePanel.SetActive(false);
        startPanel.SetActive(true);
        gameOverPanel.SetActive(false);
        GameManager.instance.playNextLevelClicked(true);
    }

    public void ShowOrHideGameOverPanelWithSecondChance(bool open)
    {
        if (open)
        {

            // Any running countdown is stopped first so that two countdowns never call
            // skipClicked.
            stopTimer();
            StartCoroutine("secondChanceTimer");

            gameOverPanel.SetActive(true);
            gamePanel.SetActive(false);
            secondChanceContainer.gameObject.SetActive(true);
            
        }
        else
        {
            gameOverPanel.SetActive(false);
            gamePanel.SetActive(false);
            startPanel.SetActive(true);
        }
    }

    public void showMarketPanel()
    {
        AnalyticsManager.instance.sendPlayerEnterMarket();
        
        marketPanelBg.gameObject.SetActive(true);
        marketPanelInner.gameObject.SetActive(true);
        marketBtnGO.SetActive(false);
        marketPanelInner.DOLocalMoveY(0, 0.75f).OnComplete(() =>
        {
            
        });
    }

    public void hideMarketPanel()
    {
        marketPanelBg.gameObject.SetActive(false);
        marketPanelInner.DOLocalMoveY(marketPanelInnerLocalPosY, 0.75f).OnComplete(() =>
        {
            marketPanelInner.gameObject.SetActive(false);
            marketBtnGO.SetActive(true);
        });
    }

    public void charButtonClicked()
    {
        charGridPanel.SetActive(true);
        roadGridPanel.SetActive(false);
        charButton.image.sprite = buttonActiveSprite;
        roadsButton.image.sprite = buttonInactiveSprite;
    }

    public void roadsButtonClicked()
    {
        charGridPanel.SetActive(false);
        roadGridPanel.SetActive(true);

        charButton.image.sprite = buttonInactiveSprite;
        roadsButton.image.sprite = buttonActiveSprite;
    }

    #region SecondChance

    [Header ("Second Chance")]
    public GameObject secondChanceContainer;
    public Image secondChanceTimerImage;
    public Text secondChanceTimerText;
    public GameObject bonusLevelPanel;
    public Text bonusEarnedGoldCountText;
    public Button rePlayBonusButton;

    public void startBonusTextAnimation()
    {
        this.bonusTextAnimation.gameObject.SetActive(true);
        this.bonusTextAnimation.Play();
    }

    public void hideBonusTextAnimation()
    {
        this.bonusTextAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs once per frame from 5 seconds down. The ring fill is remaining/5, so 2.5 seconds left
    /// shows a half-filled ring.
    /// </summary>
    IEnumerator secondChanceTimer()
    {
        float remainingTime = 5f;
        while (true)
        {
            remainingTime -= Time.deltaTime;
            secondChanceTimerImage.fillAmount = remainingTime / 5f;
            // Rounding up makes the label read 5 through 1 and never 0 while time remains; for
            // example, 4.2 seconds shows "5" and 0.3 seconds shows "1".
            secondChanceTimerText.text = string.Empty + Mathf.CeilToInt(remainingTime);
            if (remainingTime <= 0)
            {
                // On expiry the coroutine calls skipClicked, which restarts the level, and then
                // leaves the loop.
                skipClicked();
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public void stopTimer()
    {
        // The string overload of StopCoroutine only stops coroutines that were started by name,
        // which is why ShowOrHideGameOverPanelWithSecondChance starts the timer with a string.
        StopCoroutine("secondChanceTimer");
    }

    public void skipClicked()
    {
        stopTimer();
        gameOverPanel.SetActive(false);
        gamePanel.SetActive(false);
        startPanel.SetActive(true);
        GameManager.instance.restartLevelClicked();
    }

    public void secondChanceClicked()
    {
        // When no rewarded ad is ready, the tap does nothing and the countdown keeps running.
        if (AdManager.instance.isRewardedReady())
        {
            // The countdown is stopped before the ad plays so it cannot expire and restart the
            // level while the ad is on screen.
            stopTimer();
            gameOverPanel.SetActive(false);

            AdManager.instance.showRewarded(() =>
            {
                AnalyticsManager.instance.sendAdWatchedForSecondChance();
                secondChanceAdCompleted();
            }, false);
        }
    }

    public void secondChanceAdCompleted()
    {
        startPanel.SetActive(false);
        gamePanel.SetActive(true);
        GameManager.instance.secondChanceUsed();
    }

    #endregion

    public void showBonusLevelCompleted()
    {
        // LEVEL is raised as soon as the result is shown. A replay lowers it again before
        // restarting so the same bonus level is played.
        GameManager.instance.LEVEL++;

        hideBonusTextAnimation();
        Debug.Log(AdManager.instance.isRewardedReady()+" --- "+isSecondChanceAvailableForBonus+" ---- "+Values.NoAds);
        // The replay button appears only when a rewarded ad is ready and the replay allowance is
        // still set.
        if (AdManager.instance.isRewardedReady() && isSecondChanceAvailableForBonus)
        {
            rePlayBonusButton.gameObject.SetActive(true);
        }
        else
        {
            rePlayBonusButton.gameObject.SetActive(false);
        }
        bonusLevelPanel.SetActive(true);
        bonusEarnedGoldCountText.text = string.Empty + GameManager.instance.lastDestroyedDiamondCount;
    }

    public void playBonusLevelAgainClicked()
    {
        if (AdManager.instance.isRewardedReady())
        {
            AdManager.instance.showRewarded(() =>
            {
                AnalyticsManager.instance.sendAdWatchedForPlayingBonusAgain();
                bonusLevelPanel.SetActive(false);
                gamePanel.SetActive(false);
                startPanel.SetActive(true);
                // This undoes the increment from showBonusLevelCompleted, so restartLevelClicked
                // replays the bonus level instead of the one after it.
                GameManager.instance.LEVEL--;
                GameManager.instance.restartLevelClicked();
                if (Values.NoAds)
                {
                    isSecondChanceAvailableForBonus = false;
                }
            },
            true);
        }
    }

    public void continueAfterBonusLevelClicked()
    {
        isSecondChanceAvailableForBonus = true;
        bonusLevelPanel.SetActive(false);
        gamePanel.SetActive(false);
        startPanel.SetActive(true);
        GameManager.instance.playNextLevelClicked(false);
    }

    public void showOrHideLevelBars(bool state)
    {
        levelBarStartPanel.SetActive(state);

        // The start-panel bar is forced off when the display-UI toggle is off, while the
        // game-panel bar below always follows the state argument.
        if (SettingsManager.instance != null && !SettingsManager.instance.toggleForDisplayUI.isOn)
        {
            levelBarStartPanel.SetActive(false);
        }

        levelBarGamePanel.SetActive(state);
    }

    #region Multi Stage Level

    [Header("Multi-Stage Level")]
    public Color notActiveStageColor;
    public Color activeStageColor;

    public Image stage_1_image;

    public Image stage_2_image;
    public Image stage_2_lineImage;

    public Image stage_3_image;
    public Image stage_3_lineImage;

    public Image gameOver_stage_1_image;
    public Image gameOver_stage_2_image;
    public Image gameOver_stage_3_image;
    public Image gameOver_stage_2_lineImage;
    public Image gameOver_stage_3_lineImage;


    public Text gameOverLevelText;

    public void setCurrentStage(int stage, int maxStageCount)
    {
        stage_1_image.color = notActiveStageColor;
        stage_2_image.color = notActiveStageColor;
        stage_3_image.color = notActiveStageColor;
        stage_2_lineImage.color = notActiveStageColor;
        stage_3_lineImage.color = notActiveStageColor;

        // The third marker is shown only for three-stage levels. Its connecting line is not hidden
        // here.
        stage_3_image.gameObject.SetActive(maxStageCount == 3);
        
        if (stage >= 0)
        {
            stage_1_image.color = activeStageColor;
            stage_2_lineImage.color = activeStageColor;
        }

        if (stage >= 1)
        {
            stage_2_image.color = activeStageColor;
            stage_3_lineImage.color = activeStageColor;
        }

        if (stage >= 2)
        {
            stage_3_image.color = activeStageColor;
        }

        setGameOverPanelStage(stage, maxStageCount);
    }

    public void setGameOverPanelStage(int stage, int maxStageCount)
    {
        gameOver_stage_1_image.color = notActiveStageColor;
        gameOver_stage_2_image.color = notActiveStageColor;
        gameOver_stage_3_image.color = notActiveStageColor;
        gameOver_stage_2_lineImage.color = notActiveStageColor;
        gameOver_stage_3_lineImage.color = notActiveStageColor;
        
        gameOver_stage_3_image.gameObject.SetActive(maxStageCount == 3);
        
        if (stage >= 0)
        {
            gameOver_stage_1_image.color = activeStageColor;
            gameOver_stage_2_lineImage.color = activeStageColor;
        }

        if (stage >= 1)
        {
            gameOver_stage_2_image.color = activeStageColor;
            gameOver_stage_3_lineImage.color = activeStageColor;
        }

        if (stage >= 2)
        {
            gameOver_stage_3_image.color = activeStageColor;
        }
    }

    public void updateGameOverLevelText()
    {
        gameOverLevelText.text = "LEVEL" + GameManager.instance.LEVEL;
    }

    #endregion

    #region Game Over Without Second Chance

    [Header("Game Over Without Second Chance")]
    public GameObject gameOverWithoutSecondChancePanel;
    public Text gameOverWithoutSecondChanceBestScoreText;
    public Text gameOverWithoutSecondChanceLastScoreText;
    public void showGameOverWithoutSecondChancePanel()
    {
        // Format "N0" adds group separators and drops decimals, so 12345 becomes "12,345" under an
        // English culture.
        gameOverWithoutSecondChanceBestScoreText.text = GameManager.instance.BEST_SCORE.ToString("N0");
        gameOverWithoutSecondChanceLastScoreText.text = GameManager.instance.score.ToString("N0");

        gameOverPanel.SetActive(false);
        gamePanel.SetActive(false);
        startPanel.SetActive(false);
        
        gameOverWithoutSecondChancePanel.SetActive(true);
        // After 1.5 seconds the panel closes and the level restarts through GameManager.
        Invoke("delaylyCloseGameoverWithoutSecondChancePanel", 1.5f);
    }
    public void delaylyCloseGameoverWithoutSecondChancePanel()
    {
        gamePanel.SetActive(false);
        startPanel.SetActive(true);
        gameOverPanel.SetActive(false);
        gameOverWithoutSecondChancePanel.SetActive(false);
        GameManager.instance.restartLevelClicked();
    }

    #endregion

    public void tryToShowSettingsCanvas()
    {
        if (SettingsManager.instance != null)
        {
            SettingsManager.instance.showSettingsCanvas();
        }
    }

    /// <summary>
    /// This only hides the button; the saved NoAds flag lives in Values.
    /// </summary>
    public void NoAdsBuy()
    {
        noAdsButton.SetActive(false);
    }

    /// <summary>
    /// Every panel listed here is hidden while the special mode runs, and the exit method brings
    /// back only the start panel.
    /// </summary>
    public void specialModeEnterButtonClicked()
    {
        startPanel.SetActive(false);
        gamePanel.SetActive(false);
        gameOverPanel.SetActive(false);
        bonusLevelPanel.SetActive(false);
        levelCompletedPanel.SetActive(false);
    }

    public void specialModeExitButtonClicked()
    {
        startPanel.SetActive(true);
        gamePanel.SetActive(false);
        gameOverPanel.SetActive(false);
        bonusLevelPanel.SetActive(false);
        levelCompletedPanel.SetActive(false);
    }
}
