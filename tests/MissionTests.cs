/*
 * Checks the mission (special) mode. Missions prepares the saved progress and launches the game;
 * ShootIntoAnObstacle stops a mission ring with a part ahead and fires into it. The tests cover
 * completing a mission and moving to the next, unlocking at level 30, ball-limited missions, one
 * second chance after a failure, exiting, unlocking a character, and choosing a mission by
 * replaying or typing a number. The stored mission index names the next mission to play, and there
 * are three missions.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// Level 30 is the unlock level in the defaults. HAS_RATED = 1 keeps the rate-us pop-up away,
    /// as the rate-us game-over test shows a stored answer does.
    /// </summary>
    static Play Missions(int level = 30, int mission = 1, bool warned = false, System.Action<Play> before = null)
    {
        return new Play(p =>
        {
            // The optional setup runs before the keys below are written, so it can set flags such
            // as noFill but cannot override these keys.
            before?.Invoke(p);
            PlayerPrefs.SetInt("LEVEL", level);
            PlayerPrefs.SetInt("HAS_RATED", 1);
            PlayerPrefs.SetInt("LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX", mission);
            // Marks the ball-limit warning as already seen, so it shows without its button and
            // closes by itself.
            if (warned) PlayerPrefs.SetInt("IS_SPECIAL_MODE_LIMITED_LEVEL_PLAYED_FIRST_TIME", 1);
        }).Launch();
    }

    static SpecialModeManager Special { get { return SpecialModeManager.instance; } }

    [Fact]
    public void AMissionPlayedToCompletionFillsTheProgressBarAndStartsTheNextMission()
    {
        using (var play = Missions())
        {
            play.Do("click SpecialModeManager.startSpecialModeAsFirstTime\nwait 1.5");
            Assert.Contains("SPECIAL_MODE mission 1 paint", play.State());
            Assert.Contains("ENTERED_SPECIAL_MODE", Firebase.Analytics.FirebaseAnalytics.LoggedEvents);
            // Plays without hits for up to 20 s of game time, until the completed panel appears.
            play.PlaySafely(20f, () => play.State().Contains("specialModeCompletedPanel"));
            play.Do("wait 1.2");
            // One of three missions finished gives a third of the bar, and the stored index moves
            // from 1 to 2.
            Assert.Equal(1f / 3f, Special.specialModeProgressBarFg.fillAmount, 2);
            Assert.Equal(2, Special.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX);
            play.Do("wait 0.6");
            Assert.Contains("SPECIAL_MODE mission 2 classic", play.State());
            // Mission 2 is classic and starts with 46 balls.
            Assert.Equal("x 46", Special.shootCountText.text);
        }
    }

    [Fact]
    public void MissionsUnlockAtTheirLevelWithTheUnlockedPanelShownOnceALevelLater()
    {
        using (var play = Missions(level: 29))
        {
            // At level 29, only the inactive mission button shows, and tapping it explains that
            // missions unlock at 30.
            Assert.True(Special.startPanelSpecialModePassiveButton.activeSelf);
            Assert.False(Special.startPanelSpecialModeActiveButton.activeSelf);
            play.Do("click SpecialModeManager.showSpecialWillBeUnlockedAt30");
            Assert.Contains("specialWillBeUnlockedAt30Panel", play.State());
        }
        using (var play = Missions(level: 31))
        {
            Assert.True(Special.startPanelSpecialModeActiveButton.activeSelf);
            // At level 31 the unlocked panel stays hidden at launch, shows on the next level load,
            // and after being closed does not show again.
            Assert.DoesNotContain("specialHasBeenUnlockedPanel", play.State());
            play.Do("click SettingsManager.levelSelectionIndexChanged");
            Assert.Contains("specialHasBeenUnlockedPanel", play.State());
            Special.specialHasBeenUnlockedPanel.SetActive(false);
            play.Do("click SettingsManager.levelSelectionIndexChanged");
            Assert.DoesNotContain("specialHasBeenUnlockedPanel", play.State());
        }
    }

    [Fact]
    public void ABallLimitedMissionWarnsCountsTheBallsDownAndRunningOutEndsTheAttempt()
    {
        using (var play = Missions(mission: 2))
        {
            play.Do("click SpecialModeManager.startSpecialModeAsSecondtime");
            Assert.True(Special.limitedBallWarningImageWithButton.activeSelf);
            // Holding while the warning with a button is open fires nothing, so the count stays at
            // 46.
            play.Do("hold 0.5");
            Assert.Equal("x 46", Special.shootCountText.text);
            play.Do("click SpecialModeManager.limitedBallWarningOkClicked\nwait 1");
            play.Do("hold 0.5");
            // After OK, a 0.5 s hold spends 3 to 6 balls, and the counter text matches the
            // player's remaining balls.
            Assert.InRange(Player.instance.remainingBallCount, 40, 43);
            Assert.Equal("x " + Player.instance.remainingBallCount, Special.shootCountText.text);
        }
        using (var play = Missions(mission: 3, warned: true))
        {
            // Cutting mission 3's first stage to 4 balls lets one second of fire use them all up.
            Special.specialModeLevelSystem.levelList[2].stages[0].stageBallCount = 4;
            play.Do("click SpecialModeManager.startSpecialModeAsSecondtime");
            Assert.True(Special.limitedBallWarningImageWithoutButton.activeSelf);
            // The warning seen before shows without a button and is gone within 1.6 s.
            play.Do("wait 1.6");
            Assert.DoesNotContain("limitedBallWarningPanel", play.State());
            play.Do("hold 1\nwait 1.5");
            // With no balls left, the counter reads x 0 and the attempt fails.
            Assert.Equal("x 0", Special.shootCountText.text);
            Assert.Contains("specialModeFailedPanel", play.State());
        }
    }

    [Fact]
    public void AFailedMissionOffersOneSecondChanceThenRestarts()
    {
        using (var play = Missions())
        {
            play.Do("click SpecialModeManager.startSpecialModeAsFirstTime\nwait 1.5");
            ShootIntoAnObstacle(play);
            // The first failure offers a second chance by video, and watching it resumes play.
            Assert.True(Special.specialModeWithSecondChancePanel.activeSelf);
            play.Do("click SpecialModeManager.watchAndContinueButtonClicked\nwait 0.6");
            Assert.Equal(GameState.INGAME, play.Game.gameState);
            Assert.DoesNotContain("specialModeFailedPanel", play.State());
            ShootIntoAnObstacle(play);
            // The second failure offers none; after 3 s the mission restarts with the inner ring
            // back to 36 parts.
            Assert.True(Special.specialModeWithoutSecondChancePanel.activeSelf);
            play.Do("wait 3");
            Assert.Equal(GameState.INGAME, play.Game.gameState);
            Assert.Equal(36, play.Game.getCurrentBlockController().innerCircle.remainingLife);
            ShootIntoAnObstacle(play);
            // After a third failure, skipping also restarts play.
            play.Do("click SpecialModeManager.skipClicked\nwait 1.5");
            Assert.DoesNotContain("specialModeFailedPanel", play.State());
            Assert.Equal(GameState.INGAME, play.Game.gameState);
        }
    }

    [Fact]
    public void ExitingRightAfterAMissionEndsStartsNoFurtherMission()
    {
        using (var play = Missions())
        {
            play.Do("click SpecialModeManager.startSpecialModeAsFirstTime\nwait 1.5");
            play.PlaySafely(20f, () => play.State().Contains("specialModeCompletedPanel"));
            // Exiting right after a completed mission returns to normal mode instead of starting
            // mission 2.
            play.Do("click SpecialModeManager.specialModeExitButtonClicked\nwait 2");
            Assert.Contains("NORMAL_MODE", play.State());
        }
        using (var play = Missions(before: p => MoPubAndroid.noFill = true))
        {
            play.Do("click SpecialModeManager.startSpecialModeAsFirstTime\nwait 1.5");
            ShootIntoAnObstacle(play);
            // With no ad available, even the first failure offers no second chance.
            Assert.True(Special.specialModeWithoutSecondChancePanel.activeSelf);
            play.Do("click SpecialModeManager.specialModeExitButtonClicked\nwait 2");
            Assert.Contains("NORMAL_MODE", play.State());
        }
    }

    /// <summary>Holds the mission's obstacle ring with a part straight ahead, shoots and waits for the panel.</summary>
    static void ShootIntoAnObstacle(Play play)
    {
        Blocks ring = play.Game.getCurrentBlockController().outerCircle;
        // Pauses the DOTween tweens on the ring's transform, which hold it still here where normal
        // levels use StopRotation, so the zero angle set next stays in place.
        ring.transform.DOPause();
        ring.transform.localEulerAngles = Vector3.zero;
        // A short hold fires into the part, and 1.6 s gives the failure panel time to appear.
        play.Do("hold 0.15\nwait 1.6");
    }

    [Fact]
    public void AMilestoneMissionUnlocksItsCharacterAndPastTheLastMissionTheFinishedPanelShows()
    {
        using (var play = Missions(mission: 3, warned: true))
        {
            play.Do("click SpecialModeManager.startSpecialModeAsSecondtime\nwait 1.6");
            Blocks ring = play.Game.getCurrentBlockController().outerCircle;
            ring.transform.DOPause();
            // Angle 90 keeps the way clear, so the 4.5 s hold is expected to finish mission 3.
            ring.transform.localEulerAngles = new Vector3(0, 0, 90);
            play.Do("hold 4.5\nwait 3.5");
            // Finishing this mission is expected to unlock character 2, whose panel shows 1.2 s
            // later.
            Assert.Contains("_2_", MarketManager.instance.UnlockedCharacterIDs);
            play.Do("wait 1.2");
            Assert.Contains("characterUnlockedPanel", play.State());
            // Using that character selects ID 2. As mission 3 is the last one, the finished panel
            // follows.
            play.Do("click SpecialModeManager.useButtonClickedOnCharWinPanel");
            Assert.Equal(2, MarketManager.instance.lastSelectedCharacterID);
            Assert.Contains("specialModeFinishedPanel", play.State());
        }
    }

    [Fact]
    public void ExitReplayAndATypedMissionNumberChooseWhereToPlay()
    {
        using (var play = Missions(level: 33, mission: 2, warned: true))
        {
            // Exiting a started mission returns to the saved level 33 in normal paint mode.
            play.Do("click SpecialModeManager.startSpecialModeAsSecondtime\nclick SpecialModeManager.specialModeExitButtonClicked\nwait 1.5");
            Assert.Contains("LEVEL 33 |", play.State());
            Assert.Contains("NORMAL_MODE normal paint", play.State());
            play.Do("click SpecialModeManager.replayMissionClicked");
            Assert.Contains("mission 1", play.State());
            // Each entry is typed text and the mission expected from it: 3 selects mission 3,
            // while "abc", 0 and 4 all fall back to mission 1.
            foreach (var typed in new[] { "3:3", "abc:1", "0:1", "4:1" })
            {
                play.Do("set SpecialModeManager.specialModeLevelInputField " + typed.Split(':')[0] + "\nclick SpecialModeManager.onvalueChanged");
                // The trailing space keeps "mission 1" from matching a longer number.
                Assert.Contains("mission " + typed.Split(':')[1] + " ", play.State());
            }
        }
    }
}
