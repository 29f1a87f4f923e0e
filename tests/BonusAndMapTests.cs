/*
 * Plays levels through the Play harness to check bonus and map levels: a bonus level's diamonds,
 * coin reward, panel, replay and continue; which levels are bonus or map levels with and without
 * Bonus3 mode, and their index helpers; a map level's mesh, picture and ball colours; and the
 * bonus progress bar.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BonusAndMapTests
{
    [Fact]
    public void ABonusLevelTurnsDiamondsIntoCoinsAndItsPanelReplaysOrGoesOn()
    {
        using (var play = new Play(p => PlayerPrefs.SetInt("LEVEL", 5)))
        {
            play.Do("wait 8");
            BlockController bc = play.Game.getCurrentBlockController();
            Assert.False(bc.innerCircle.gameObject.activeSelf);
            // Child i of the bonus circle is slot i of 36. A slot holds a diamond when its first
            // child is active, and those slots must equal the bonus stage's diamondIndexes in
            // order.
            var diamonds = Enumerable.Range(0, 36).Where(i => bc.bonusCircle.transform.GetChild(i).GetChild(0).gameObject.activeSelf);
            Assert.Equal(play.Game.getBonusStageInfo().diamondIndexes, diamonds);
            int coins = MarketManager.instance.userCoinCount;
            play.Do("tap\nhold 10\nwait 3");
            // The reward is six times bonusMultiplier, for example 60 coins for a multiplier of
            // 10. The gold text shows the new total with group separators from the current culture
            // ("N0").
            Assert.Equal(coins + 6 * play.Game.bonusMultiplier, MarketManager.instance.userCoinCount);
            Assert.Equal(MarketManager.instance.userCoinCount.ToString("N0"), MarketManager.instance.goldText.text);
            Assert.Contains("bonusLevelPanel", play.State());
            Assert.Equal("" + 6 * play.Game.bonusMultiplier, UiManager.instance.bonusEarnedGoldCountText.text);
            Assert.True(UiManager.instance.rePlayBonusButton.gameObject.activeSelf);
            Assert.Equal(6, play.Game.LEVEL);
            play.Do("click UiManager.playBonusLevelAgainClicked\nwait 1");
            Assert.Equal(5, play.Game.LEVEL);
            Assert.Contains("bonus", play.State());
            play.Do("wait 2\ntap\nhold 10\nwait 3\nclick UiManager.continueAfterBonusLevelClicked\nwait 2");
            Assert.Equal(6, play.Game.LEVEL);
            Assert.Contains("LEVEL 6 |", play.State());
        }
    }

    [Fact]
    public void BonusAndMapLevelsComeAtTheirIntervalsWithTheirIndexes()
    {
        using (var play = new Play().Launch())
        {
            // Select is lazy, so each SetInt runs just as string.Concat reaches that level and the
            // query sees it. The expected pattern puts map levels at 4, 9 and 14 and bonus levels
            // at 5, 10 and 15.
            var kinds = Enumerable.Range(1, 15).Select(level => { PlayerPrefs.SetInt("LEVEL", level); return play.Game.isInBonusMode() ? 'B' : play.Game.isInMapMode() ? 'M' : '.'; });
            Assert.Equal("...MB...MB...MB", string.Concat(kinds));
            PlayerPrefs.SetInt("LEVEL", 10);
            // Level 10 is the second bonus level and level 9 the second map level, so both indexes
            // count from 0.
            Assert.Equal(1, play.Game.getBonusExactIndex());
            PlayerPrefs.SetInt("LEVEL", 9);
            Assert.Equal(1, play.Game.getInMapModeExactIndex());
            PlayerPrefs.SetInt("LEVEL", 6);
            Assert.Equal(3, play.Game.getNormalLevelExactIndex());
            Assert.Equal(4, play.Game.getObstacleNormalLevelExactIndex());
            PlayerPrefs.SetInt("LEVEL", 23);
            Assert.Same(LevelManager.instance.customWholeLevelList[12].levelList[8], LevelManager.instance.getLevelInfo());
        }
        using (var play = new Play(p => FirebaseController.Bonus3ModeActive = true).Launch())
        {
            var kinds = Enumerable.Range(1, 12).Select(level => { PlayerPrefs.SetInt("LEVEL", level); return play.Game.isInBonusMode() ? 'B' : play.Game.isInMapMode() ? 'M' : '.'; });
            // With Bonus3 mode the cycle is four levels long: map levels at 3, 7 and 11, bonus
            // levels at 4, 8 and 12.
            Assert.Equal("..MB..MB..MB", string.Concat(kinds));
        }
    }

    [Fact]
    public void AMapLevelUsesTheMapSliceMeshWithTheMapThemesPictureAndBallColours()
    {
        using (var play = new Play(p => PlayerPrefs.SetInt("LEVEL", 4)).Launch())
        {
            BlockController bc = play.Game.getCurrentBlockController();
            Assert.Same(bc.innerCircle_slice_mesh_map, bc.innerCircle);
            Texture picture = ColorManager.instance.getTextureOfMapLevel();
            Assert.NotNull(picture);
            Assert.Same(picture, bc.mapLevelMaterial.GetTexture("_FillTex"));
            Assert.Same(picture, bc.innerCircle.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_FillTex"));
            play.Do("tap\nhold 0.3");
            Ball ball = PaintBallPool.instance.activeBallList[0];
            Assert.Contains(ball.ballColor, ColorManager.instance.mapLevelThemeMetaList[0].ballColorList);
        }
    }

    [Fact]
    public void TheBonusProgressBarFillsOneStepOnLevelComplete()
    {
        foreach (bool bonus3 in new[] { false, true })
        {
            using (var play = new Play(p => { PlayerPrefs.SetInt("LEVEL", 2); FirebaseController.Bonus3ModeActive = bonus3; }).Launch())
            {
                play.PlaySafely(30f, () => play.State().Contains("levelCompletedPanel"));
                float step = bonus3 ? 1f / 3f : 1f / 4f;
                // Just after completion the bar holds one step, with up to 0.05 more allowed.
                // After 0.7 seconds it must read two steps to one decimal place: 0.5 for quarters,
                // and 0.67, which rounds to 0.7, for thirds.
                Assert.InRange(UiManager.instance.bonusLevelFillFg.fillAmount, step, step + 0.05f);
                play.Do("wait 0.7");
                Assert.Equal(2 * step, UiManager.instance.bonusLevelFillFg.fillAmount, 1);
            }
        }
    }
}
