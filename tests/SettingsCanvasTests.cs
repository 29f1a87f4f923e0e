/*
 * Checks the settings canvas opened through UiManager.tryToShowSettingsCanvas and what its tabs
 * change in the running game. OpenCanvas launches a fresh Play and clicks a tab by index. These
 * tests use 0 for colours, 4 for camera, 5 for general, 6 for general2 and 7 for fever. Each
 * control is changed with a set command and then applied by clicking the handler the test expects
 * to read it, so removing the click would leave the game unchanged in the assertions that follow.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsCanvasTests
{
    static SettingsManager Settings { get { return SettingsManager.instance; } }

    static Play OpenCanvas(int tab)
    {
        var play = new Play().Launch();
        // Script lines are separated by newlines, and the tab index is passed as the click
        // argument.
        play.Do("click UiManager.tryToShowSettingsCanvas\nclick SettingsManager.tabClicked " + tab);
        return play;
    }

    [Fact]
    public void TheCanvasShowsOneTabAtATimeStopsShootingAndClosingRestartsTheLevel()
    {
        using (var play = OpenCanvas(0))
        {
            Assert.Contains("colorPanel settingsCanvas", play.State());
            play.Do("click SettingsManager.tabClicked 6");
            Assert.Contains("general2Panel settingsCanvas", play.State());
            // The selected tab's button turns yellow and the others return to white.
            Assert.Equal(Color.yellow, Settings.general2TabButton.image.color);
            Assert.Equal(Color.white, Settings.colorTabButton.image.color);
            // While the canvas is open, a tap and a one-second hold must not score.
            play.Do("tap\nhold 1");
            Assert.Equal(0, play.Game.score);
            play.Do("click SettingsManager.closeButtonClicked");
            Assert.DoesNotContain("settingsCanvas", play.State());
            // Closing the canvas restarts the level, which shows as the INNER_CIRCLE_FANNING
            // state.
            Assert.Equal(GameState.INNER_CIRCLE_FANNING, play.Game.gameState);
        }
    }

    [Fact]
    public void TheCameraTabMovesTheCameraFromItsFieldsAndWhileAButtonIsHeld()
    {
        using (var play = OpenCanvas(4))
        {
            // The Y field is filled from the camera container's position, formatted to two
            // decimals.
            Assert.Equal(Player.instance.cameraContainer.position.y.ToString("0.00"), Settings.cameraYPositionInputField.text);
            play.Do("set SettingsManager.useCustomCameraToggle on\nclick SettingsManager.useCustomCameraToggled");
            Assert.True(Settings.cameraInnerPanel.activeInHierarchy);
            play.Do("set SettingsManager.cameraYPositionInputField 2.456\nset SettingsManager.cameraZPositionInputField -3\nset SettingsManager.cameraDirectionInputField 80\nclick SettingsManager.cameraValueChangedFromInputField");
            // 2.456 is rounded to 2.46, both in the field and in the position that is applied.
            Assert.Equal("2.46", Settings.cameraYPositionInputField.text);
            Assert.Equal(new Vector3(0, 2.46f, -3), Player.instance.cameraContainer.position);
            // The direction field sets the container's X rotation, here 80 degrees.
            Assert.Equal(80f, Player.instance.cameraContainer.localEulerAngles.x, 2);
            play.Do("click SettingsManager.startIncreaseCameraYPos\nwait 1\nclick SettingsManager.stopIncreaseCameraYPos\nwait 1");
            // Holding the increase button for one second raises Y by about 2, from 2.46 to 4.46,
            // checked to one decimal. The second wait, after release, shows the movement has
            // stopped.
            Assert.Equal(4.46f, Player.instance.cameraContainer.position.y, 1);
            play.Do("set SettingsManager.useCustomCameraToggle off\nclick SettingsManager.useCustomCameraToggled");
            // Turning the custom camera off puts the container back at the player's position.
            Assert.Equal(Player.instance.transform.position, Player.instance.cameraContainer.position);
        }
    }

    [Fact]
    public void CustomColoursReachTheRingsAndBackgroundAndTheRainbowAndWorldThemesCanBeChanged()
    {
        using (var play = OpenCanvas(0))
        {
            play.Do("set SettingsManager.customThemeToggle on\nclick SettingsManager.customThemeToggled");
            // With the custom theme on and the default selection, the picked colour goes to the
            // custom inner-circle paint material and to the current inner circle's parts.
            play.Do("set SettingsManager.colorPicker 0.1 0.2 0.3\nclick SettingsManager.colorChangedForCurrentSelection");
            Assert.Equal(new Color(0.1f, 0.2f, 0.3f), Settings.customIcMaterialForPaintMode.GetColor("_FillColor"));
            Transform part = play.Game.getCurrentBlockController().innerCircle.transform.GetChild(0);
            Assert.Equal(new Color(0.1f, 0.2f, 0.3f), part.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_FillColor"));
            // Dropdown entry 5 sends the colour to _RimColor on the material returned by
            // getOrtaMaterial.
            play.Do("set SettingsManager.dropDownMaterial 5\nset SettingsManager.colorPicker 0.4 0.5 0.6\nclick SettingsManager.colorChangedForCurrentSelection");
            Assert.Equal(new Color(0.4f, 0.5f, 0.6f), ColorManager.instance.getOrtaMaterial().GetColor("_RimColor"));
            play.Do("set SettingsManager.toggleForPaintMode off\nclick SettingsManager.toggleStateChangedMode");
            // After paint mode is switched off, a new colour still reaches the same _RimColor.
            play.Do("set SettingsManager.colorPicker 0.7 0.8 0.9\nclick SettingsManager.colorChangedForCurrentSelection");
            Assert.Equal(new Color(0.7f, 0.8f, 0.9f), ColorManager.instance.getOrtaMaterial().GetColor("_RimColor"));
            play.Do("set SettingsManager.customBgToggle on\nclick SettingsManager.customBgToggled");
            // Turning on the custom background moves the dropdown to entry 6, so the next colour
            // sets the background's gradient top colour.
            Assert.Equal(6, Settings.dropDownMaterial.value);
            // Here the picker colour is assigned directly instead of with a set command.
            Settings.colorPicker.CurrentColor = Color.yellow;
            play.Do("click SettingsManager.colorChangedForCurrentSelection");
            Assert.Equal(Color.yellow, ColorManager.instance.backgroundMaterial.GetColor("_GradientTopColor"));
            var world = ColorManager.instance.worldParentObjects;
            // The theme button swaps the two world parents, so a second click returns to the
            // first.
            play.Do("click SettingsManager.ChangeThemeButtonClicked");
            Assert.True(world[1].activeSelf && !world[0].activeSelf);
            play.Do("click SettingsManager.ChangeThemeButtonClicked");
            Assert.True(world[0].activeSelf && !world[1].activeSelf);
            play.Do("set SettingsManager.gokkusagiDropdown 1\nclick SettingsManager.gokkusagiTypeChanged");
            // Dropdown value 1 puts rainbowTexture3 on the normal-level rainbow's fill texture.
            Assert.Same(ColorManager.instance.rainbowTexture3, ColorManager.instance.normalLevelRainbow.GetTexture("_FillTexture"));
        }
    }

    [Fact]
    public void TheGeneralTabsSetBoostSizesLevelsMoneyDisplayAndMode()
    {
        using (var play = OpenCanvas(5))
        {
            // Boost on with a thickness of 0.5 is expected to give fever mode 1 and a block
            // controller Z scale of 0.6.
            play.Do("set SettingsManager.toggleForBoost on\nset SettingsManager.sliderCyclinderThickness 0.5\nclick SettingsManager.toggleStateChangedInGeneralSettings");
            Assert.Equal(1, FirebaseController.FeverModeId);
            Assert.Equal(0.6f, play.Game.getCurrentBlockController().transform.localScale.z, 3);
            play.Do("set SettingsManager.sliderPlayerYPos 0\nclick SettingsManager.sliderPlayerPositionChanged");
            // A player slider value of 0 places the player 0.5 below its base Y.
            Assert.Equal(Player.instance.basePositionOfPlayer.y - 0.5f, Player.instance.transform.position.y, 3);
            play.Do("set SettingsManager.sliderDoubleObstacleDuration 0.5\nclick SettingsManager.sliderDoubleObstacleDurationChanged");
            // A slider value of 0.5 gives a multiplier of 90, and the label shows 0.9, which is 90
            // divided by 100.
            Assert.Equal(90, Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER);
            Assert.Equal("0.9", Settings.sliderDoubleObstacleValueText.text);
            // With the level field empty, loading keeps level 1.
            play.Do("click SettingsManager.loadCustomLevel");
            Assert.Equal(1, play.Game.LEVEL);
            // Loading level 7 also clears the field. The two-second wait gives the new level time
            // to appear in State.
            play.Do("set SettingsManager.customLevelInputField 7\nclick SettingsManager.loadCustomLevel\nwait 2");
            Assert.Contains("LEVEL 7 |", play.State());
            Assert.Equal("", Settings.customLevelInputField.text);
            play.Do("click SettingsManager.tabClicked 6\nset SettingsManager.toggleForDisplayUI off\nclick SettingsManager.toggleStateChangedInGeneral2Settings");
            Assert.DoesNotContain("levelBarStartPanel", play.State());
            play.Do("set SettingsManager.toggleForPaintMode off\nclick SettingsManager.toggleStateChangedMode");
            Assert.Contains("classic", play.State());
            play.Do("set SettingsManager.toggleForShowBallInsteadOfChar on\nclick SettingsManager.toggleBallCharStateChanged\nwait 0.2");
            // Showing the ball turns the character toggle off, activates the coloured ball and
            // leaves no active direct child under the player.
            Assert.False(Settings.toggleForDisplayChar.isOn);
            Assert.True(Player.instance.coloredBallGo.activeSelf);
            Assert.DoesNotContain(Player.instance.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
            play.Do("set SettingsManager.toggleForDisplayObstacles off\nset SettingsManager.toggleForDisplayRoad off\nclick SettingsManager.closeButtonClicked");
            // The obstacle and road toggles take effect on close, hiding the outer ring and the
            // middle cylinder.
            Assert.False(play.Game.getCurrentBlockController().outerCircle.gameObject.activeSelf);
            Assert.False(ColorManager.instance.midCyclinder.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TheFeverTabKeepsValuesOfEmptyFieldsAndMoneyButtonsAddAndReset()
    {
        using (var play = OpenCanvas(7))
        {
            play.Do("set SettingsManager.nearMissRequiredValueInputField 3\nclick SettingsManager.nearMissValueUpdated");
            // Only the required value is entered. The max angle reads 5 and the fever mode becomes
            // 2.
            Assert.Equal(3, FirebaseController.FeverModeNearMissRequiredValue);
            Assert.Equal(5, FirebaseController.FeverModeNearMissMaxAngleValue);
            Assert.Equal(2, FirebaseController.FeverModeId);
            play.Do("click SettingsManager.resetMoneyClicked\nclick SettingsManager.getMoneyClicked\nclick SettingsManager.getMoneyClicked");
            // Reset followed by two gets gives 1000, so each get adds 500.
            Assert.Equal(1000, MarketManager.instance.userCoinCount);
        }
    }

    [Fact]
    public void EndlessModeJoinsTheFirstGroupsStagesWithABlockControllerEach()
    {
        using (var play = OpenCanvas(5))
        {
            play.Do("set SettingsManager.endlessLevelToggle on\nclick SettingsManager.endlessLevelStateChanged\nwait 2");
            // The expected count is the sum of stages over every level in the first custom group.
            int stages = LevelManager.instance.customWholeLevelList[0].levelList.Sum(l => l.stages.Count);
            Assert.Contains("stage 1/" + stages, play.State());
            Assert.Equal(stages, play.Game.getCurrentLevelInfo().stages.Count);
            // The joined endless level starts ready to shoot.
            Assert.Equal(GameState.READY_FOR_SHOOT, play.Game.gameState);
        }
    }
}
