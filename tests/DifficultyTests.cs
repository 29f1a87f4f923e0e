/*
 * Checks adaptive difficulty. With adaptive on, the level-group index is expected to follow the
 * stored adaptive index, and a level cleared without hits is expected to raise both by one. With
 * double obstacles on, two obstacle rings turn together, and the stored duration multiplier is
 * expected to go up after a hit and down after a cleared level.
 */
using UnityEngine;
using Xunit;

public class DifficultyTests
{
    [Fact]
    public void WithAdaptiveOnTheLevelGroupFollowsTheIndexAndAGoodCheckpointMovesItUp()
    {
        using (var play = new Play(p => { FirebaseController.AdaptiveActive = true; PlayerPrefs.SetInt("LEVEL", 14); PlayerPrefs.SetInt("CurrentAdaptiveIndex", 2); }).Launch())
        {
            // Stored adaptive index 2 gives group 15 here. After index 3 it gives 16, so the group
            // moves one for one with the index.
            Assert.Equal(15, LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX);
            // Plays without touching an obstacle for up to 60 s of game time, until level 14 is
            // cleared.
            play.PlaySafely(60f, () => play.Game.LEVEL == 15);
            Assert.Equal(3, AdaptiveLevels.Instance.CurrentAdaptiveIndex);
            Assert.Equal(16, LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX);
        }
    }

    [Fact]
    public void DoubleObstaclesTurnTwoRingsAndTheirDurationAdaptsWithinItsBounds()
    {
        using (var play = new Play(p => { FirebaseController.DoubleObstacleActive = true; FirebaseController.AdaptiveActive = true; PlayerPrefs.SetInt("LEVEL", 11); PlayerPrefs.SetInt("DOUBLE_OBSTACLE_DURATION_MULTIPLIER", 108); }).Launch())
        {
            Assert.Equal(20, LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX);
            // Adaptive was switched on in setup, yet its status is expected to read false once
            // double obstacles are on.
            Assert.False(Values.AdaptiveActiveStatus);
            BlockController bc = play.Game.getCurrentBlockController();
            Assert.Same(bc.outerCircleNew, bc.outerCircle);
            Assert.True(bc.isSecondCircleActive);
            Assert.True(bc.outerCircleType1.gameObject.activeSelf);
            float a = bc.outerCircle.transform.localEulerAngles.z, b = bc.outerCircleType1.transform.localEulerAngles.z;
            // Both angles are taken before this half-second wait, so the asserts below show that
            // each ring turns by itself.
            play.Do("wait 0.5");
            Assert.NotEqual(a, bc.outerCircle.transform.localEulerAngles.z);
            Assert.NotEqual(b, bc.outerCircleType1.transform.localEulerAngles.z);
            // The tap leaves READY_FOR_SHOOT, and turning the ring to zero puts a part in the line
            // of fire. The hold then ends in a hit, which is expected to move 108 to 110; the
            // float multiplier reads that value as 110 / 100 = 1.1.
            play.Do("tap");
            bc.outerCircle.StopRotation();
            bc.outerCircle.transform.localEulerAngles = Vector3.zero;
            play.Do("hold 0.15\nwait 1");
            Assert.Equal(110, Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER);
            Assert.Equal(1.1f, GameManager.DoubleObstacleDurationMultiplier, 3);
        }
        // No adaptive flag this time; starting from 82, clearing level 11 cleanly is expected to
        // leave 80.
        using (var play = new Play(p => { FirebaseController.DoubleObstacleActive = true; PlayerPrefs.SetInt("LEVEL", 11); PlayerPrefs.SetInt("DOUBLE_OBSTACLE_DURATION_MULTIPLIER", 82); }).Launch())
        {
            play.PlaySafely(60f, () => play.Game.LEVEL == 12);
            Assert.Equal(80, Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER);
        }
    }
}
