/*
 * With adaptive play switched on, this checks LevelSuccess: below 12 it gives None, the first
 * success at 12 gives Increase and a repeat at 12 gives None. Five reported game overs before 16
 * give Decrease, and two before 20 give None.
 */
using UnityEngine;
using Xunit;

public class AdaptiveTests
{
    [Fact]
    public void CheckpointsFromLevel12JudgeTheGameOversSinceTheLastOneAndCountOnce()
    {
        using (new Play(p => { Values.AdaptiveActiveStatus = true; }))
        {
            var adaptive = AdaptiveLevels.Instance;
            Assert.Equal(AdaptiveStatus.None, adaptive.LevelSuccess(11));
            Assert.Equal(AdaptiveStatus.Increase, adaptive.LevelSuccess(12));
            Assert.Equal(AdaptiveStatus.None, adaptive.LevelSuccess(12));
            for (int i = 0; i < 4; i++) adaptive.GameOver(14);
            adaptive.GameOver(9);
            Assert.Equal(AdaptiveStatus.Decrease, adaptive.LevelSuccess(16));
            adaptive.GameOver(17); adaptive.GameOver(17);
            Assert.Equal(AdaptiveStatus.None, adaptive.LevelSuccess(20));
        }
    }
}
