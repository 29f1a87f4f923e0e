/*
 * Checks the near-miss fever meter and its modes. ShootPast stops the first obstacle ring at a
 * chosen angle and holds fire, so balls pass close to its parts and feed the meter. The tests
 * check a full meter, using the button, the obstacle-destroying mode chosen in settings, the cap
 * at the target, the reset on game over and the restore after a second chance, and switching the
 * feature off.
 */
using System.Linq;
using MoreMountains.NiceVibrations;
using UnityEngine;
using Xunit;

public class FeverTests
{
    /// <summary>
    /// LEVEL is written before the optional setup runs, so setup can still change flags. Launch
    /// then waits until the first ring is ready for a tap.
    /// </summary>
    static Play AtLevel2(System.Action<Play> before = null)
    {
        return new Play(p => { PlayerPrefs.SetInt("LEVEL", 2); before?.Invoke(p); }).Launch();
    }

    /// <summary>Holds the first obstacle ring still with part 0 at the angle, and shoots for a while.</summary>
    static Blocks ShootPast(Play play, float angle, float seconds)
    {
        // Taps only while the game still waits for one, so the helper can be called again in the
        // middle of a level.
        if (play.Game.gameState == GameState.READY_FOR_SHOOT) play.Do("tap");
        Blocks ring = play.Game.getCurrentBlockController().outerCircle;
        ring.StopRotation();
        // Angle 12 sits near the zero angle that the game-over helpers shoot into, so balls graze
        // the part. Angle 180 keeps the way clear.
        ring.transform.localEulerAngles = new Vector3(0, 0, angle);
        play.Do("hold " + seconds + "\nwait 0.5");
        return ring;
    }

    [Fact]
    public void NearMissesFillTheMeterAndTheButtonPaintsTheRingInRainbowAndCompletesTheStage()
    {
        using (var play = AtLevel2())
        {
            PerfectManager perfect = PerfectManager.instance;
            Blocks ring = ShootPast(play, 12f, 0.75f);
            // Holding for 0.75 s is expected to bring the count to its target of 5 and fill the
            // meter image completely.
            Assert.Equal("5", perfect.nearMissCurrentCountText.text);
            Assert.Equal(1f, perfect.nearMissFillImage.fillAmount);
            Assert.True(perfect.nearMissButtonAnimation.isPlaying);
            // Exactly one medium haptic impact is expected by the time the meter is full.
            Assert.Equal(1, Object.FindObjectOfType<NiceVibrationsDemoManager>().mediumImpacts);
            int score = play.Game.score;
            BlockController bc = play.Game.getCurrentBlockController();
            // The active obstacle parts are captured before the button is pressed, so they can
            // still be followed after being moved elsewhere.
            var obstacles = ring.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            play.Do("click PerfectManager.usePerfectButtonClicked\nwait 1.5");
            // Each captured part is expected to sit under a gravity dropper 1.5 s after the click.
            Assert.All(obstacles, part => Assert.NotNull(part.parent.GetComponent<PerfectModeGravityDropper>()));
            play.Do("wait 2.5");
            // The 36 inner parts count double here: 36 * 2 = 72 points added to the score.
            Assert.Equal(score + 36 * 2, play.Game.score);
            Assert.All(bc.innerCircle.transform.Cast<Transform>(), part => Assert.Same(ColorManager.instance.normalLevelRainbow.shader, part.GetComponent<MeshRenderer>().sharedMaterial.shader));
            Assert.Equal(1, play.Game.currentStage);
            Assert.Equal("0", perfect.nearMissCurrentCountText.text);
            // The ring had two active parts; after the drop, both are expected back under the ring
            // in its first two child slots.
            Assert.Equal(new[] { 0, 1 }, obstacles.Select(t => t.parent == ring.transform ? t.GetSiblingIndex() : -1));
        }
    }

    [Fact]
    public void TheObstacleDestroyingModeGlowsWhileShootingThenDropsTheObstaclesAndNothingKills()
    {
        using (var play = AtLevel2())
        {
            // Opens settings, switches the fever dropdown on tab 7 to option 1, applies it and
            // closes. The meter panel is then expected to be hidden.
            play.Do("click UiManager.tryToShowSettingsCanvas\nclick SettingsManager.tabClicked 7\nset SettingsManager.feverModeDropDown 1\nclick SettingsManager.nearMissValueUpdated\nclick SettingsManager.closeButtonClicked\nwait 2");
            Assert.DoesNotContain("nearMissPanel", play.State());
            PerfectManager perfect = PerfectManager.instance;
            Blocks ring = ShootPast(play, 180f, 1f);
            // While shooting past at 180, the road glow's opacity is expected to lie between 0.2
            // and 0.6.
            Assert.InRange(perfect.perfectRoadMaterial.GetFloat("_OpacityLevel"), 0.2f, 0.6f);
            Assert.True(perfect.perfectRoad.activeSelf);
            play.Do("hold 1.5");
            Assert.True(perfect.isInPerfecMode);
            Assert.False(perfect.canPlayerBeKilled());
            play.Do("wait 0.5");
            Assert.DoesNotContain(ring.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
            // Turning the ring so that a part faces the shot would normally end the run. Here the
            // state is expected to stay INGAME, because the obstacles have been dropped and the
            // player cannot be killed.
            ring.transform.localEulerAngles = Vector3.zero;
            play.Do("hold 0.3\nwait 0.5");
            Assert.Equal(GameState.INGAME, play.Game.gameState);
        }
    }

    [Fact]
    public void TheMeterCapsAtItsTargetEmptiesOnGameOverAndComesBackAfterASecondChance()
    {
        using (var play = AtLevel2())
        {
            PerfectManager perfect = PerfectManager.instance;
            // Holding for 0.35 s is expected to fill the meter only partway, to a count from 1 to
            // 4.
            ShootPast(play, 12f, 0.35f);
            string count = perfect.nearMissCurrentCountText.text;
            Assert.InRange(int.Parse(count), 1, 4);
            ShootPast(play, 12f, 1.5f);
            Assert.Equal("5", perfect.nearMissCurrentCountText.text);
            // At angle 0 the shot hits a part, so the game is over and the button is no longer
            // usable.
            ShootPast(play, 0f, 0.15f);
            Assert.False(perfect.isPerfectButtonClickable());
            // After the second chance, the count is expected to come back to its capped 5 and the
            // button is usable again.
            play.Do("wait 1\nclick UiManager.secondChanceClicked\nwait 0.6");
            Assert.Equal("5", perfect.nearMissCurrentCountText.text);
            Assert.True(perfect.isPerfectButtonClickable());
        }
        // FeverModeId 0 switches the feature off: no panel and no road, and even the P key is
        // expected to leave the button unusable.
        using (var play = AtLevel2(p => FirebaseController.FeverModeId = 0))
        {
            Assert.DoesNotContain("nearMissPanel", play.State());
            Assert.False(PerfectManager.instance.perfectRoad.activeSelf);
            play.Do("key P");
            Assert.False(PerfectManager.instance.isPerfectButtonClickable());
        }
        using (var play = AtLevel2())
        {
            // The comparison case: in the default mode, the P key after the first tap is expected
            // to make the button usable.
            play.Do("tap\nkey P");
            Assert.True(PerfectManager.instance.isPerfectButtonClickable());
        }
    }
}
