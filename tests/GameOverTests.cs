/*
 * Checks what follows a game over. HitAnObstacle first fires past the ring, then turns a part into
 * the line of fire so the game ends in MENU. The tests cover one second chance per attempt through
 * a rewarded ad, skip and the countdown both restarting, no ad available or a video closed early,
 * the interstitial cooldown and consent, ad clicks being tracked, and the rate-us pop-up. The ad
 * and analytics fakes used here are set up through static fields on MoPubAndroid,
 * FirebaseAnalytics and Adjust.
 */
using Firebase.Analytics;
using UnityEngine;
using Xunit;

public class GameOverTests
{
    /// <summary>
    /// LEVEL is written before the optional setup, so setup can set ad flags such as noFill before
    /// the game starts.
    /// </summary>
    static Play AtLevel(int level, System.Action<Play> before = null)
    {
        return new Play(p => { PlayerPrefs.SetInt("LEVEL", level); before?.Invoke(p); }).Launch();
    }

    /// <summary>Stops the obstacle ring with a part straight ahead and fires into it.</summary>
    static void HitAnObstacle(Play play, float shootingFirst = 0f)
    {
        play.Do("tap");
        Blocks ring = play.Game.getCurrentBlockController().outerCircle;
        ring.StopRotation();
        // Angle 180 keeps the way clear while shootingFirst seconds of safe fire can build up a
        // score. Angle 0 then puts a part straight ahead for the fatal shot.
        ring.transform.localEulerAngles = new Vector3(0, 0, 180);
        play.Do("hold " + shootingFirst + "\nwait 0.5");
        ring.transform.localEulerAngles = Vector3.zero;
        play.Do("hold 0.15\nwait 0.5");
        // MENU is the state expected right after the hit. The extra second below gives the
        // game-over panel time to appear.
        Assert.Equal(GameState.MENU, play.Game.gameState);
        play.Do("wait 1");
    }

    [Fact]
    public void ASecondChanceByRewardedAdGoesOnAtTheSameStageOnceAnAttempt()
    {
        using (var play = AtLevel(2))
        {
            HitAnObstacle(play);
            Assert.Contains("gameOverPanel", play.State());
            Assert.True(play.Game.wrongShootParticleSystem.isPlaying);
            play.Do("click UiManager.secondChanceClicked\nwait 0.6");
            // The state text is passed as the failure message, so a failed check shows which
            // panels were open.
            Assert.True(play.State().Contains("INGAME") && play.State().Contains("gamePanel"), play.State());
            // The second chance resumes at stage 0, the stage where the hit happened.
            Assert.Equal(0, play.Game.currentStage);
            Assert.Contains("WATCHED_AD_FOR_SECOND_CHANCE", FirebaseAnalytics.LoggedEvents);
            // A second hit in the same attempt is expected to offer no second chance.
            HitAnObstacle(play);
            Assert.Contains("gameOverWithoutSecondChancePanel", play.State());
        }
    }

    [Fact]
    public void SkipOrTheCountdownRestartsTheLevel()
    {
        using (var play = AtLevel(2))
        {
            HitAnObstacle(play);
            play.Do("click UiManager.skipClicked");
            Assert.DoesNotContain("gameOverPanel", play.State());
            // Skipping resets the score to 0, and after 1.5 s the level waits for a tap again.
            Assert.Equal(0, play.Game.score);
            play.Do("wait 1.5");
            Assert.Equal(GameState.READY_FOR_SHOOT, play.Game.gameState);
            HitAnObstacle(play);
            // Without any clicks, the countdown is expected to read 1 after this wait. One more
            // second closes the panel, and the ring starts fanning in again.
            play.Do("wait 4.2");
            Assert.Contains("gameOverPanel", play.State());
            Assert.Equal("1", UiManager.instance.secondChanceTimerText.text);
            play.Do("wait 1");
            Assert.DoesNotContain("gameOverPanel", play.State());
            Assert.Equal(GameState.INNER_CIRCLE_FANNING, play.Game.gameState);
        }
    }

    [Fact]
    public void WithNoAdReadyOrAVideoClosedEarlyTheGameIsOverWithoutASecondChance()
    {
        // With noFill set, no rewarded ad is ready, so the first hit goes straight to the panel
        // without a second chance. The 0.6 s of safe fire first gives that panel a score to show.
        using (var play = AtLevel(2, p => MoPubAndroid.noFill = true))
        {
            HitAnObstacle(play, 0.6f);
            Assert.Contains("gameOverWithoutSecondChancePanel", play.State());
            Assert.Equal("" + play.Game.score, UiManager.instance.gameOverWithoutSecondChanceLastScoreText.text);
            // After 1.5 s that panel is expected to give way to the start panel.
            play.Do("wait 1.5");
            Assert.DoesNotContain("gameOverWithoutSecondChancePanel", play.State());
            Assert.Contains("startPanel", play.State());
        }
        // A video closed before its reward is expected to grant nothing: the no-second-chance
        // panel shows and the state stays MENU.
        using (var play = AtLevel(2, p => MoPubAndroid.closeVideoBeforeReward = true))
        {
            HitAnObstacle(play);
            play.Do("click UiManager.secondChanceClicked\nwait 0.6");
            Assert.Contains("gameOverWithoutSecondChancePanel", play.State());
            Assert.Equal(GameState.MENU, play.Game.gameState);
        }
    }

    [Fact]
    public void AnInterstitialShowsOnALevelLoadOnceTheCooldownHasPassed()
    {
        using (var play = AtLevel(2))
        {
            // A level load right after launch shows no interstitial. After 25 s one shows, and a
            // load 1 s later shows none, so a cooldown lies between 1 and 25 s.
            play.Do("click SettingsManager.levelSelectionIndexChanged");
            Assert.Equal(0, MoPubAndroid.interstitialsShown);
            play.Do("wait 25\nclick SettingsManager.levelSelectionIndexChanged");
            Assert.Equal(1, MoPubAndroid.interstitialsShown);
            play.Do("wait 1\nclick SettingsManager.levelSelectionIndexChanged");
            Assert.Equal(1, MoPubAndroid.interstitialsShown);
            Assert.Single(MoPubAndroid.banners);
            // Without GDPR applying, consent reads Consented. Exactly one banner is expected to
            // have been created.
            Assert.Equal(MoPubBase.Consent.Status.Consented, MoPubAndroid.CurrentConsentStatus);
        }
        // With GDPR applicable, consent stays Unknown, yet a rewarded ad is still expected to be
        // ready.
        using (var play = AtLevel(2, p => MoPubAndroid.gdprApplicable = true))
        {
            Assert.Equal(MoPubBase.Consent.Status.Unknown, MoPubAndroid.CurrentConsentStatus);
            Assert.True(AdManager.instance.isRewardedReady());
        }
    }

    [Fact]
    public void AnAdTappedWhileItShowsIsTrackedAsClicked()
    {
        using (var play = AtLevel(2))
        {
            // clickNextAd is armed before each ad, so both the interstitial and the rewarded video
            // get tapped. Adjust is expected to record shown then clicked for each, in that order.
            play.Do("set MoPubAndroid.clickNextAd on\nwait 25\nclick SettingsManager.levelSelectionIndexChanged\nwait 2");
            HitAnObstacle(play);
            play.Do("set MoPubAndroid.clickNextAd on\nclick UiManager.secondChanceClicked\nwait 0.6");
            Assert.Equal(new[] { "ADJUST_EVENT_TOKEN_INTERSTITIAL_SHOWN", "ADJUST_EVENT_TOKEN_INTERSTITIAL_CLICKED",
                "ADJUST_EVENT_TOKEN_REWARDED_SHOWN", "ADJUST_EVENT_TOKEN_REWARDED_CLICKED" }, com.adjust.sdk.Adjust.TrackedEvents);
        }
    }

    [Fact]
    public void TheRateUsPopUpShowsOnceFromLevelEightAndKeepsTheAnswer()
    {
        using (var play = AtLevel(8))
        {
            // At level 8, a level load brings up the pop-up within 1.5 s.
            play.Do("click SettingsManager.levelSelectionIndexChanged\nwait 1.5");
            Assert.Contains("androidPopUp", play.State());
            // Taps and holds while the pop-up is open are expected to score nothing.
            play.Do("tap\nhold 1");
            Assert.Equal(0, play.Game.score);
            // Answering stores HAS_RATED = 1 and opens exactly one URL. The next level load then
            // shows no pop-up.
            play.Do("click RateUsManager.rateUsClicked 1");
            Assert.DoesNotContain("androidPopUp", play.State());
            Assert.Equal(1, PlayerPrefs.GetInt("HAS_RATED"));
            Assert.Single(Application.OpenedUrls);
            play.Do("click SettingsManager.levelSelectionIndexChanged");
            Assert.DoesNotContain("androidPopUp", play.State());
        }
        // Level 7 is expected to be below the pop-up's threshold.
        using (var play = AtLevel(7))
        {
            play.Do("click SettingsManager.levelSelectionIndexChanged");
            Assert.DoesNotContain("androidPopUp", play.State());
        }
    }
}
