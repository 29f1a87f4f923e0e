/*
 * Checks the core play rules by scripting input with Do and then reading game fields, UI text and
 * the State() summary: the obstacle hit and near-miss angles, stage and level progression with
 * scoring, and the previous-level button. The last test opens a second Play on the first run's
 * prefs file to check that the reached level and the best score are kept.
 */
using UnityEngine;
using Xunit;

public class PlayRulesTests
{
    static Play AtLevel(int level)
    {
        // The constructor callback stores LEVEL in PlayerPrefs, and the tests expect the launched
        // game to begin on that level.
        return new Play(p => PlayerPrefs.SetInt("LEVEL", level)).Launch();
    }

    /// <summary>Stops the first obstacle ring with part 0 at the given angle and fires one ball.</summary>
    static void ShootWithObstacleAt(Play play, float angle)
    {
        play.Do("tap");
        Blocks ring = play.Game.getCurrentBlockController().outerCircle;
        // Rotation is stopped before the angle is set, so the ring stays at that angle while the
        // ball flies.
        ring.StopRotation();
        ring.transform.localEulerAngles = new Vector3(0, 0, angle);
        play.Do("hold 0.15\nwait 0.6");
    }

    [Fact]
    public void AnObstacleWithinEightDegreesEndsTheAttemptAndOneJustOutsideIsANearMiss()
    {
        using (var play = AtLevel(2))
        {
            // 12 degrees is outside the eight-degree window, so play goes on and one near miss is
            // counted. The hit scores 2, the level number.
            ShootWithObstacleAt(play, 12f);
            Assert.Equal(GameState.INGAME, play.Game.gameState);
            Assert.Equal("1", PerfectManager.instance.nearMissCurrentCountText.text);
            Assert.Equal(2, play.Game.score);
            // 355 degrees is 5 degrees from part 0 once it wraps past 360. That is inside the
            // window, so the attempt ends in MENU and no points are added.
            ShootWithObstacleAt(play, 355f);
            Assert.Equal(GameState.MENU, play.Game.gameState);
            Assert.Equal(2, play.Game.score);
            play.Do("wait 0.5");
            Assert.Contains("gameOverPanel", play.State());
        }
    }

    [Fact]
    public void ClearingAStageMovesThePlayerOnAndTheLastStageCompletesTheLevelScoringLevelPointsAHit()
    {
        using (var play = AtLevel(2))
        {
            float startZ = Player.instance.transform.position.z;
            play.PlaySafely(20f, () => play.Game.currentStage == 1 && play.Game.gameState == GameState.INGAME);
            Assert.InRange(Player.instance.transform.position.z - startZ, play.Game.spaceBetweenStages - 0.2f, play.Game.spaceBetweenStages + 0.2f);
            // At level 2 each hit is worth 2, so a score of 72 means the first stage took 36 hits.
            Assert.Equal(2 * 36, play.Game.score);
            Assert.Contains("stage 2/2", play.State());
            play.PlaySafely(20f, () => play.Game.LEVEL == 3);
            Assert.Equal(3, play.Game.LEVEL);
            // 2 × (36 + 35) means the second stage took 35 hits.
            Assert.Equal(2 * (36 + 35), play.Game.BEST_SCORE);
        }
        using (var play = AtLevel(3))
        {
            play.Do("click GameManager.playPreviousLevelButtonClicked");
            Assert.Equal(2, play.Game.LEVEL);
        }
    }

    [Fact]
    public void ThePreviousLevelButtonDoesNothingOnLevelOneAndTheBestScoreIsKeptAcrossStarts()
    {
        string prefs;
        using (var play = new Play().Launch())
        {
            play.Do("click GameManager.playPreviousLevelButtonClicked");
            Assert.Equal(1, play.Game.LEVEL);
            // A four-second hold on level one is expected to finish it. The reopened game should
            // then show level 2 and a best score of 36.
            play.Do("tap\nhold 4\nwait 4");
            prefs = play.prefsFile;
            using (var second = new Play(prefs: prefs))
            {
                Assert.Equal(2, second.Game.LEVEL);
                Assert.Equal("36", second.Game.bestScoreText.text);
            }
        }
    }
}
