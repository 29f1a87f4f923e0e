/*
 * Checks start-up and the first level. The first test steps through loading by hand to see the
 * remote level group, the Bonus3 flag, the camera and the fanned-in ring. The other two tests play
 * level 1 to the end, once in paint mode, where every part gets painted, and once in classic mode,
 * where parts shatter and the ball pools are worked hard.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchAndPlayTests
{
    [Fact]
    public void LaunchShowsLoadingThenLevelOneFannedInAndWaitingForATap()
    {
        // Launch is not called here, so frames only advance through the waits in Do, which lets
        // the loading screen be seen.
        using (var play = new Play(p => FirebaseController.Bonus3ModeActive = true))
        {
            Assert.Contains("LoadingPanel(Loading.)", play.State());
            // The level group is set one second into loading and is still expected to be applied
            // 1.2 s later.
            play.Do("wait 1\nset FirebaseController.LevelGroupID 14\nwait 1.2");
            Assert.Equal(14, LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX);
            // About 3 s after start, the loading panel is expected to be gone.
            play.Do("wait 0.8");
            Assert.False(Object.FindObjectOfType<LoadingPanel>());
            Assert.True(Values.Bonus3ActiveStatus);
            Assert.StartsWith("LEVEL 1 |", play.State());
            // Three more seconds let the level fan in: the camera ends at 270° on x and all 36
            // inner parts are active.
            play.Do("wait 3");
            Assert.Equal(new Vector3(270, 0, 0), Player.instance.cameraContainer.localEulerAngles);
            BlockController bc = play.Game.getCurrentBlockController();
            Assert.Equal(36, bc.innerCircle.transform.Cast<Transform>().Count(t => t.gameObject.activeInHierarchy));
            Assert.Equal(GameState.READY_FOR_SHOOT, play.Game.gameState);
            Assert.Contains("startPanel", play.State());
            // Group index 14 is expected to resolve to entry 15 of customWholeLevelList, starting
            // at its first level.
            Assert.Same(LevelManager.instance.customWholeLevelList[15].levelList[0], play.Game.getCurrentLevelInfo());
        }
    }

    [Fact]
    public void LevelOnePlayedThroughInPaintModeShowsLevelCompleteThenLevelTwo()
    {
        using (var play = new Play())
        {
            play.Launch();
            BlockController bc = play.Game.getCurrentBlockController();
            // Four seconds of holding paints the whole ring: 36 parts give 36 points, which also
            // become the best score.
            play.Do("tap\nhold 4");
            Assert.Equal(36, play.Game.score);
            Assert.Equal(36, play.Game.BEST_SCORE);
            Assert.True(bc.innerCircle.transform.Cast<Transform>().All(t => t.GetComponent<TimeFillTrigger>().isPartPainted()));
            play.Do("wait 2.3");
            Assert.Contains("levelCompletedPanel", play.State());
            var triggers = Player.instance.transform.GetChild(0).GetComponent<Animator>().triggers;
            // The character's animator is expected to receive these triggers in this order.
            Assert.Equal("idle,fire,fly,idle", string.Join(",", triggers));
            play.Do("wait 1.5");
            Assert.Equal(2, play.Game.LEVEL);
            Assert.StartsWith("LEVEL 2 |", play.State());
        }
    }

    [Fact]
    public void LevelOnePlayedThroughInClassicModeShattersThePartsAndBallsBounceOn()
    {
        // Turning off both paint and environment mode leaves classic mode.
        using (var play = new Play(p => { FirebaseController.PaintModeActive = false; FirebaseController.EnvironmentModeActive = false; }))
        {
            play.Launch();
            Assert.Contains("classic", play.State());
            // One second of fire is expected to hit 5 to 10 parts. Each hit counts one point and
            // one explosion and leaves one fewer active part: for example, 7 hits leave 29 of 36.
            play.Do("tap\nhold 1");
            int hits = play.Game.score;
            Assert.InRange(hits, 5, 10);
            Assert.Equal(hits, Exploder.Utils.ExploderSingleton.ExploderInstance.explosions);
            Assert.True(PBallPool.instance.activeBallList.Count > 0);
            Assert.Equal(36 - hits, play.Game.getCurrentBlockController().innerCircle.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            // Holding for 4 s clears the rest of level 1, and the wait then reaches level 2.
            play.Do("hold 4\nwait 4");
            Assert.Equal(2, play.Game.LEVEL);
            // Draws 120 balls from each pool; the 120th entry in the physics pool's active list is
            // expected to be live.
            for (int i = 0; i < 120; i++) { BallPool.instance.getABall(); PBallPool.instance.getABall(); }
            Assert.True(PBallPool.instance.activeBallList[119].gameObject.activeSelf);
            // Deactivating a pool is expected to empty its active list.
            BallPool.instance.deActiveAllBalls();
            Assert.Empty(BallPool.instance.activeBallList);
            PBallPool.instance.deActiveAllBalls();
            Assert.Empty(PBallPool.instance.activeBallList);
        }
    }
}
