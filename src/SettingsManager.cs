/*
 * Drives an in-game settings canvas with tabbed panels for the camera, theme colours, background
 * gradient, level options and fever-mode values, and pushes each change straight into the Player,
 * GameManager, ColorManager, PerfectManager and FirebaseController singletons. Button and toggle
 * callbacks update fields or static values, and most of them then restart the level through
 * GameManager so the change takes effect. arrangeTabs shows one panel and highlights its button
 * from activeTabIndex, and it reloads the camera fields from the live camera container. Camera
 * nudging works through six flags that the start/stop methods set and Update reads every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System;

/// <summary>
/// Awake stores this object in the static instance field, so other code reaches it through
/// SettingsManager.instance; if several exist, the last one to wake is kept.
/// </summary>
public class SettingsManager : MonoBehaviour {

	
	public Button colorTabButton;
	public Button cameraTabButton;
	public Button generalTabButton;
	public Button general2TabButton;
	public Button feverTabButton;

	public GameObject colorPanel;
	public GameObject cameraPanel;
	public GameObject generalPanel;
	public GameObject general2Panel;
	public GameObject feverPanel;

	public InputField cameraYPositionInputField;
	public InputField cameraZPositionInputField;
	public InputField cameraDirectionInputField;
	/// <summary>
	/// Working copies of the camera container's world Y, world Z and local X angle; arrangeTabs
	/// loads them from the container, and the input-field and Update paths write them back.
	/// </summary>
	float cameraYPosition;
	float cameraZPosition;
	float cameraDirection;

	/// <summary>
	/// Selects the panel that arrangeTabs shows; the handled values are 0 (colour), 4 (camera), 5
	/// (general), 6 (general 2) and 7 (fever), and any other value leaves every panel hidden.
	/// </summary>
	int activeTabIndex = 0;

	bool useCustomCamera = false;
	public Toggle useCustomCameraToggle;
	public GameObject cameraInnerPanel;

	public ColorPicker colorPicker;
	public Dropdown dropDownMaterial;
	/// <summary>
	/// Together these decide whether the material dropdown is shown and whether colour edits are
	/// written anywhere.
	/// </summary>
	[HideInInspector]public bool isUsingCustomBg = false;
	[HideInInspector]public bool isUsingCustomTheme = false;

	public Material customIcMaterial;
	public Material customIc2Material;
	public Material customDisMaterial;
	public Material customOrtaMaterial;

	/// <summary>
	/// Paint-mode counterparts of the four materials above; colorChangedForCurrentSelection writes
	/// to this set instead when GameManager.PaintMode is true.
	/// </summary>
	public Material customIcMaterialForPaintMode;
	public Material customIc2MaterialForPaintMode;
	public Material customDisMaterialForPaintMode;
	public Material customOrtaMaterialForPaintMode;

	/// <summary>
	/// Gradient colours picked for the custom background; they are written only while
	/// isUsingCustomBg is set, and ColorManager is asked to rebuild the background after each
	/// write.
	/// </summary>
	[HideInInspector]public Color backGroundGradientTopColor = Color.black;
	[HideInInspector]public Color backGroundGradientBottomColor = Color.black;

	public Toggle customThemeToggle;
	public Toggle customBgToggle;

	public GameObject settingsCanvas;

	public Toggle endlessLevelToggle;
	/// <summary>
	/// Camera container Z minus player Z; measured in Start, recomputed whenever Update nudges Z,
	/// and set to 0 when the custom camera is turned off.
	/// </summary>
	[HideInInspector] public float cameraPlayerZDistance = 0;

	public Toggle toggleForDisplayObstacles;
	public Toggle toggleForDisplayHalka;
	public Toggle toggleForDisplayWholeCyclinder;
	public Toggle toggleForDisplayRoad;
	public Toggle toggleForDisplayChar;
	public Toggle toggleForDisplayUI;
	public Toggle toggleForPaintMode;
	public Toggle toggleForShowBallInsteadOfChar;

	public static SettingsManager instance;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Waits until the end of the first frame before laying out the tabs and measuring the camera
	/// offset, so both see positions after that frame's updates; the offset is measured only when
	/// the player has a camera container.
	/// </summary>
	IEnumerator Start () {
		yield return new WaitForEndOfFrame ();
		arrangeTabs ();
		if (Player.instance.cameraContainer !=null) {
			cameraPlayerZDistance = Player.instance.cameraContainer.position.z - Player.instance.transform.position.z;
		}
	}

	/// <summary>
	/// Hiding the canvas is followed by a level restart so settings changed while it was open take
	/// effect.
	/// </summary>
	public void closeButtonClicked () {
		settingsCanvas.SetActive (false);
		GameManager.instance.restartLevelClicked ();
	}

	public void showSettingsCanvas (){
		// The material dropdown is shown only when a custom theme or a custom background is
		// active.
		if (isUsingCustomTheme || isUsingCustomBg) {
			dropDownMaterial.gameObject.SetActive (true);
		} else {
			dropDownMaterial.gameObject.SetActive (false);
		}
		settingsCanvas.SetActive (true);
		arrangeTabs ();

	}

	public void arrangeTabs () {
		// Every button is reset to white and every panel hidden first, so afterwards exactly one
		// tab is highlighted, or none for an index the switch does not handle.
		colorTabButton.image.color = Color.white;
		cameraTabButton.image.color = Color.white;
		generalTabButton.image.color = Color.white;
		general2TabButton.image.color = Color.white;
		feverTabButton.image.color = Color.white;

		colorPanel.SetActive(false);
		cameraPanel.SetActive(false);
		generalPanel.SetActive(false);
		general2Panel.SetActive(false);
		feverPanel.SetActive(false);

		// The paint-mode toggle is re-read from GameManager.PaintMode on every layout, whichever
		// tab is active.
		toggleForPaintMode.isOn = GameManager.PaintMode;

		switch (this.activeTabIndex) {
		case 0:
			colorTabButton.image.color = Color.yellow;
			colorPanel.SetActive(true);
			break;
		case 4:
			cameraTabButton.image.color = Color.yellow;
			cameraPanel.SetActive(true);
			// Opening the camera tab reloads the working values from the live container and shows
			// them to two decimals, so edits start from where the camera is now rather than from
			// older field values.
			cameraYPosition = Player.instance.cameraContainer.position.y;
			cameraZPosition = Player.instance.cameraContainer.position.z;
			cameraDirection = Player.instance.cameraContainer.localEulerAngles.x;

			cameraYPositionInputField.text = cameraYPosition.ToString("0.00");
			cameraZPositionInputField.text = cameraZPosition.ToString ("0.00");
			cameraDirectionInputField.text = cameraDirection.ToString ("0.00");

			// The detailed camera controls appear only while the custom-camera toggle is on.
			cameraInnerPanel.SetActive (this.useCustomCamera);
			break;
		case 5:
			generalTabButton.image.color = Color.yellow;
			generalPanel.SetActive(true);
			break;

		case 6:
			general2TabButton.image.color = Color.yellow;
			general2Panel.SetActive (true);
			break;
		case 7:
			// The fever dropdowns are filled from FirebaseController's current values each time
			// this tab opens.
			feverModeDropDown.value = FirebaseController.FeverModeId;
			feverModeDestructionTypeDropDown.value = FirebaseController.FeverModeObstacleDestructionTypeValue;
			feverTabButton.image.color = Color.yellow;
			feverPanel.SetActive (true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Parses the three fields, writes them back formatted to two decimals, then parses again so
	/// the stored values equal what is displayed; for example 1.236 becomes "1.24" and then 1.24.
	/// float.Parse throws on text that is not a number in the current culture, which stops the
	/// method before the camera container is moved.
	/// </summary>
	public void cameraValueChangedFromInputField () {
		cameraYPosition = float.Parse(cameraYPositionInputField.text);
		cameraZPosition = float.Parse(cameraZPositionInputField.text);
		cameraDirection = float.Parse (cameraDirectionInputField.text);

		cameraYPositionInputField.text = cameraYPosition.ToString("0.00");
		cameraZPositionInputField.text = cameraZPosition.ToString ("0.00");
		cameraDirectionInputField.text = cameraDirection.ToString ("0.00");

		cameraYPosition = float.Parse(cameraYPositionInputField.text);
		cameraZPosition = float.Parse(cameraZPositionInputField.text);
		cameraDirection = float.Parse (cameraDirectionInputField.text);

		// Position keeps the container's X; rotation sets only the local X angle and keeps local Y
		// and Z.
		Player.instance.cameraContainer.position = new Vector3(Player.instance.cameraContainer.position.x, cameraYPosition, cameraZPosition);
		Player.instance.cameraContainer.localEulerAngles = new Vector3 (cameraDirection, Player.instance.cameraContainer.localEulerAngles.y, Player.instance.cameraContainer.localEulerAngles.z);
	}

	/// <summary>
	/// Applies each held nudge at 2 units per second for position and 20 degrees per second for
	/// direction, scaled by frame time; at 60 frames per second that is about 0.033 units or 0.33
	/// degrees per frame. If both flags of a pair are set, the two changes cancel out.
	/// </summary>
	void Update () {
		if (increaseCameraYPos) {
			cameraYPosition += 2.0f * Time.deltaTime;
			cameraYPositionInputField.text = cameraYPosition.ToString("0.00");
			Player.instance.cameraContainer.position = new Vector3(Player.instance.cameraContainer.position.x, cameraYPosition, cameraZPosition);
		}
		if (decreaseCameraYPos) {
			cameraYPosition -= 2.0f * Time.deltaTime;
			cameraYPositionInputField.text = cameraYPosition.ToString("0.00");
			Player.instance.cameraContainer.position = new Vector3(Player.instance.cameraContainer.position.x, cameraYPosition, cameraZPosition);
		}

		if (increaseCameraZPos) {
			cameraZPosition += 2.0f * Time.deltaTime;
			cameraZPositionInputField.text = cameraZPosition.ToString("0.00");
			Player.instance.cameraContainer.position = new Vector3(Player.instance.cameraContainer.position.x, cameraYPosition, cameraZPosition);

			// Only Z moves change the stored camera-to-player offset, so it is refreshed here and
			// in the decrease branch below.
			cameraPlayerZDistance = Player.instance.cameraContainer.position.z - Player.instance.transform.position.z;
		}
		if (decreaseCameraZPos) {
			cameraZPosition -= 2.0f * Time.deltaTime;
			cameraZPositionInputField.text = cameraZPosition.ToString("0.00");
			Player.instance.cameraContainer.position = new Vector3(Player.instance.cameraContainer.position.x, cameraYPosition, cameraZPosition);

			cameraPlayerZDistance = Player.instance.cameraContainer.position.z - Player.instance.transform.position.z;
		}

		if (increaseCameraDirection) {
			cameraDirection += 20.0f * Time.deltaTime;
			cameraDirectionInputField.text = cameraDirection.ToString ("0.00");
			// Direction nudges set the world rotation from the X angle alone, so the container's Y
			// and Z angles become 0, whereas the input-field path keeps them.
			Player.instance.cameraContainer.rotation = Quaternion.Euler (cameraDirection, 0, 0);
		}
		if (decreaseCameraDirection) {
			cameraDirection -= 20.0f * Time.deltaTime;
			cameraDirectionInputField.text = cameraDirection.ToString ("0.00");
			Player.instance.cameraContainer.rotation = Quaternion.Euler (cameraDirection, 0, 0);
		}

	}

	/// <summary>
	/// Hold flags read by Update; each is set and cleared only by its start/stop method pair below,
	/// so a nudge keeps running until the matching stop call.
	/// </summary>
	bool increaseCameraYPos = false;
	bool decreaseCameraYPos = false;
	bool increaseCameraZPos = false;
	bool decreaseCameraZPos = false;
	bool increaseCameraDirection = false;
	bool decreaseCameraDirection = false;

	public void startIncreaseCameraYPos () {
		increaseCameraYPos = true;
	}
	public void stopIncreaseCameraYPos () {
		increaseCameraYPos = false;
	}

	public void startDecreaseCameraYPos () {
		decreaseCameraYPos = true;
	}
	public void stopDecreaseCameraYPos () {
		decreaseCameraYPos = false;
	}

	public void startIncreaseCameraZPos () {
		increaseCameraZPos = true;
	}
	public void stopIncreaseCameraZPos () {
		increaseCameraZPos = false;
	}

	public void startDecreaseCameraZPos () {
		decreaseCameraZPos = true;
	}
	public void stopDecreaseCameraZPos () {
		decreaseCameraZPos = false;
	}

	public void startIncreaseCameraDirection () {
		increaseCameraDirection = true;
	}
	public void stopIncreaseCameraDirection () {
		increaseCameraDirection = false;
	}

	public void startDecreaseCameraDirection () {
		decreaseCameraDirection = true;
	}
	public void stopDecreaseCameraDirection () {
		decreaseCameraDirection = false;
	}

	/// <summary>
	/// Any index is accepted; values that the switch in arrangeTabs does not handle hide all
	/// panels.
	/// </summary>
	public void tabClicked (int tabIndex) {
		this.activeTabIndex = tabIndex;
		arrangeTabs ();
	}

	public void useCustomCameraToggled () {
		this.useCustomCamera = useCustomCameraToggle.isOn;
		cameraInnerPanel.SetActive (this.useCustomCamera);

		// Turning the custom camera off sets the offset to 0 and moves the container onto the
		// player's position; turning it on jumps to the camera tab (index 4) so its controls are
		// visible.
		if (!this.useCustomCamera) {
			cameraPlayerZDistance = 0;
			Player.instance.cameraContainer.position = Player.instance.transform.position;
		} else {
			this.activeTabIndex = 4;
			arrangeTabs ();
		}
	}

	public void levelSelectionIndexChanged () {
		GameManager.instance.restartLevelClicked ();
	}

	public Dropdown dropdownForLevelType;

	public bool isLeavingGlassBroken = false;
	public bool isShootingWithCurve = true;
	public Toggle toggleForBoost;
	public Toggle toggleLeaveGlassesBroken;
	public Toggle toggleShootWithCurve;
	public Toggle toggleCoveringObstacles;

	public Slider sliderCyclinderThickness;
	public Slider sliderPlayerYPos;
	public Slider sliderDoubleObstacleDuration;
	public Text sliderDoubleObstacleValueText;

	public InputField customLevelInputField;

	public Dropdown feverModeDropDown;
	public InputField nearMissRequiredValueInputField;
	public InputField nearMissMaxAngleValueInputField;
	public Dropdown feverModeDestructionTypeDropDown;
	public Dropdown gokkusagiDropdown;
	public Toggle toggleVibrateOnFeverNearMiss;

	/// <summary>
	/// The boost toggle maps to fever mode id 1 or 0; when
	/// FirebaseController.isFeverModeEnabledFromRemote then returns true, PerfectManager.gameOver
	/// runs before the remaining settings are applied.
	/// </summary>
	public void toggleStateChangedInGeneralSettings () {

		FirebaseController.FeverModeId = toggleForBoost.isOn ? 1 : 0;
		if (FirebaseController.isFeverModeEnabledFromRemote ()) {
			PerfectManager.instance.gameOver ();
		} 

		isLeavingGlassBroken = toggleLeaveGlassesBroken.isOn;
		isShootingWithCurve = toggleShootWithCurve.isOn;

		// Cylinder scale is 0.2 plus 0.8 times the slider value, so a value of 0.5 gives 0.6, and
		// a slider running from 0 to 1 spans 0.2 to 1.0.
		GameManager.instance.arrangeZScaleOfCyclinders (0.2f + sliderCyclinderThickness.value * 0.8f);
		GameManager.instance.restartLevelClicked ();
	}

	public void sliderPlayerPositionChanged () {
		// Player Y is its base Y plus an offset of -0.5 + 0.5 × slider value: a value of 0 lowers
		// it by 0.5 and a value of 1 leaves it at the base; X and Z are kept.
		Player.instance.transform.position = new Vector3(Player.instance.transform.position.x, Player.instance.basePositionOfPlayer.y + (-0.5f + sliderPlayerYPos.value * 0.5f), Player.instance.transform.position.z);
	}

	public void sliderCyclinderThicknessChanged () {
		GameManager.instance.arrangeZScaleOfCyclinders (0.2f + sliderCyclinderThickness.value * 0.8f);
	}

	public void sliderDoubleObstacleDurationChanged () {
		// Stores the multiplier as a whole percentage: slider value 0.5 gives (0.7 + 0.2) × 100 =
		// 90, and the label shows 90 / 100 rounded to two places, 0.9.
		Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER = Convert.ToInt32 ((0.7f + sliderDoubleObstacleDuration.value * 0.4f) * 100);
		sliderDoubleObstacleValueText.text = Math.Round(Values.DOUBLE_OBSTACLE_DURATION_MULTIPLIER/100f, 2) + "";
	}

	/// <summary>
	/// Loads the colour currently used by the selected dropdown entry into the colour picker: 0 and
	/// 1 are the Ic fill and rim colours, 2 and 3 the same for Ic2, 4 the Dis colour, 5 the Orta
	/// rim colour, 6 and 7 the background gradient top and bottom. Material entries whose getter
	/// returns null leave the picker unchanged.
	/// </summary>
	public void currentSelectionChanged () {
		if (dropDownMaterial == null) {
			return;
		}
		if (dropDownMaterial.value == 0) {
			if (ColorManager.instance.getIcMaterial()!=null) {
				// Shaders with a _FillColor property use it; otherwise the material's main colour
				// is read. The rim entries fall back from _FillRimColor to _RimColor in the same
				// way.
				if (ColorManager.instance.getIcMaterial().HasProperty("_FillColor")) {
					colorPicker.CurrentColor = ColorManager.instance.getIcMaterial().GetColor("_FillColor");
				} else {
					colorPicker.CurrentColor = ColorManager.instance.getIcMaterial().color;
				}
			}
		} else if (dropDownMaterial.value == 1) {
			if (ColorManager.instance.getIcMaterial()!=null) {
				if (ColorManager.instance.getIcMaterial().HasProperty("_FillRimColor")) {
					colorPicker.CurrentColor = ColorManager.instance.getIcMaterial().GetColor("_FillRimColor");
				} else {
					colorPicker.CurrentColor = ColorManager.instance.getIcMaterial().GetColor("_RimColor");
				}
			}
		} else if (dropDownMaterial.value == 2) {
			if (ColorManager.instance.getIc2Material()!=null) {
				if (ColorManager.instance.getIc2Material().HasProperty("_FillColor")) {
					colorPicker.CurrentColor = ColorManager.instance.getIc2Material().GetColor("_FillColor");
				} else {
					colorPicker.CurrentColor = ColorManager.instance.getIc2Material().color;
				}
			}
		} else if (dropDownMaterial.value == 3) {
			if (ColorManager.instance.getIc2Material()!=null) {
				if (ColorManager.instance.getIc2Material().HasProperty("_FillRimColor")) {
					colorPicker.CurrentColor = ColorManager.instance.getIc2Material().GetColor("_FillRimColor");
				} else {
					colorPicker.CurrentColor = ColorManager.instance.getIc2Material().GetColor("_RimColor");
				}
			}
		} else if (dropDownMaterial.value == 4) {
			if (ColorManager.instance.getDisMaterial() != null) {
				colorPicker.CurrentColor = ColorManager.instance.getDisMaterial().GetColor ("_Color");
			} 
		} else if (dropDownMaterial.value == 5) {
			if (ColorManager.instance.getOrtaMaterial() != null) {	
				colorPicker.CurrentColor = ColorManager.instance.getOrtaMaterial().GetColor("_RimColor");
			}
		} else if (dropDownMaterial.value == 6) {
			// The background entries read ColorManager's background material directly, with no
			// null check.
			colorPicker.CurrentColor = ColorManager.instance.backgroundMaterial.GetColor ("_GradientTopColor");
		} else if (dropDownMaterial.value == 7) {
			colorPicker.CurrentColor = ColorManager.instance.backgroundMaterial.GetColor ("_GradientBottomColor");
		}

	}

	/// <summary>
	/// Writes the picker colour back to the selected entry. Background entries 6 and 7 go to the
	/// gradient fields and rebuild the background only while a custom background is on; entries 0
	/// to 5 go to the custom materials only while a custom theme is on, using the paint-mode set
	/// when GameManager.PaintMode is true.
	/// </summary>
	public void colorChangedForCurrentSelection () {
		if (isUsingCustomBg) {
			if (dropDownMaterial.value == 6) {
				backGroundGradientTopColor = colorPicker.CurrentColor;
				ColorManager.instance.arrangeBackgroundForLevel (true);
			} else if (dropDownMaterial.value == 7) {
				backGroundGradientBottomColor = colorPicker.CurrentColor;
				ColorManager.instance.arrangeBackgroundForLevel (true);
			}
		}
		Debug.Log ("isUsingCustomTheme: "+ isUsingCustomTheme + " ----- " + GameManager.PaintMode);
		if (isUsingCustomTheme) {

			if (GameManager.PaintMode) {
				if (dropDownMaterial.value == 0) {
					if (customIcMaterialForPaintMode.HasProperty("_FillColor")) {
						customIcMaterialForPaintMode.SetColor ("_FillColor", colorPicker.CurrentColor);
					} else {
						customIcMaterialForPaintMode.color = colorPicker.CurrentColor;
					}
				} else if (dropDownMaterial.value == 1) {
					if (customIcMaterialForPaintMode.HasProperty("_FillRimColor")) {
						customIcMaterialForPaintMode.SetColor ("_FillRimColor", colorPicker.CurrentColor);
					} else {
						customIcMaterialForPaintMode.SetColor ("_RimColor", colorPicker.CurrentColor);
					}
				} else if (dropDownMaterial.value == 2) {
					if (customIc2MaterialForPaintMode.HasProperty("_FillColor")) {
						customIc2MaterialForPaintMode.SetColor ("_FillColor", colorPicker.CurrentColor);
					} else {
						customIc2MaterialForPaintMode.color = colorPicker.CurrentColor;
					}
				} else if (dropDownMaterial.value == 3) {
					if (customIc2MaterialForPaintMode.HasProperty("_FillRimColor")) {
						customIc2MaterialForPaintMode.SetColor ("_FillRimColor", colorPicker.CurrentColor);
					} else {
						customIc2MaterialForPaintMode.SetColor ("_RimColor", colorPicker.CurrentColor);
					}
				} else if (dropDownMaterial.value == 4) {

					if (customDisMaterialForPaintMode.HasProperty("_Color")) {
						customDisMaterialForPaintMode.SetColor ("_Color", colorPicker.CurrentColor);
					} else {
						customDisMaterialForPaintMode.color = colorPicker.CurrentColor;
					}
				} else if (dropDownMaterial.value == 5) {
					// For the Orta material the order is reversed from the reading side: _RimColor
					// is tried first, then _FillRimColor.
					if (customOrtaMaterialForPaintMode.HasProperty("_RimColor")) {
						customOrtaMaterialForPaintMode.SetColor ("_RimColor", colorPicker.CurrentColor);
					} else {
						customOrtaMaterialForPaintMode.SetColor ("_FillRimColor", colorPicker.CurrentColor);
					}
				}

				// Materials are refreshed after any pass through this branch, even when a
				// background entry is selected and no material changed.
				GameManager.instance.refreshAllMaterials ();
			} else {
				if (dropDownMaterial.value == 0) {
					if (customIcMaterial.HasProperty("_FillColor")) {
						customIcMaterial.SetColor ("_FillColor", colorPicker.CurrentColor);
					} else {
						customIcMaterial.color = colorPicker.CurrentColor;
					}
				} else if (dropDownMaterial.value == 1) {
					if (customIcMaterial.HasProperty("_FillRimColor")) {
						customIcMaterial.SetColor ("_FillRimColor", colorPicker.CurrentColor);
					} else {
						customIcMaterial.SetColor ("_RimColor", colorPicker.CurrentColor);
					}
				} else if (dropDownMaterial.value == 2) {
					if (customIc2Material.HasProperty("_FillColor")) {
						customIc2Material.SetColor ("_FillColor", colorPicker.CurrentColor);
					} else {
						customIc2Material.color = colorPicker.CurrentColor;
					}
				} else if (dropDownMaterial.value == 3) {
					if (customIc2Material.HasProperty("_FillRimColor")) {
						customIc2Material.SetColor ("_FillRimColor", colorPicker.CurrentColor);
					} else {
						customIc2Material.SetColor ("_RimColor", colorPicker.CurrentColor);
					}
				} else if (dropDownMaterial.value == 4) {
					if (customDisMaterial.HasProperty("_Color")) {
						customDisMaterial.SetColor ("_Color", colorPicker.CurrentColor);
					} else {
						customDisMaterial.color = colorPicker.CurrentColor;
					}
				} else if (dropDownMaterial.value == 5) {
					if (customOrtaMaterial.HasProperty("_RimColor")) {
						customOrtaMaterial.SetColor ("_RimColor", colorPicker.CurrentColor);
					} else {
						customOrtaMaterial.SetColor ("_FillRimColor", colorPicker.CurrentColor);
					}
				}

				GameManager.instance.refreshAllMaterials ();
			}

		}
	}

	/// <summary>
	/// The flag is set before the refreshes so the picker, materials, background and dropdown
	/// visibility all see the new state; the dropdown is reset to the first entry only after
	/// showSettingsCanvas has decided whether it is visible.
	/// </summary>
	public void customThemeToggled () {
		if (customThemeToggle.isOn) {
			isUsingCustomTheme = true;
		} else {
			isUsingCustomTheme = false;
		}
		currentSelectionChanged ();
		GameManager.instance.refreshAllMaterials ();
		ColorManager.instance.arrangeBackgroundForLevel (true);
		showSettingsCanvas ();
		if (isUsingCustomTheme) {
			dropDownMaterial.value = 0;
		}
	}

	public void customBgToggled () {
		isUsingCustomBg = customBgToggle.isOn;
		// Turning the custom background on selects the gradient top entry and loads its current
		// colour into the picker; turning it off still rebuilds the background and hides the
		// dropdown when no custom theme is active.
		if (isUsingCustomBg) {
			dropDownMaterial.value = 6;
			colorPicker.CurrentColor = ColorManager.instance.backgroundMaterial.GetColor ("_GradientTopColor");
		}
		ColorManager.instance.arrangeBackgroundForLevel (true);
		showSettingsCanvas ();
	}

	public void loadCustomLevel () {
		// An empty field does nothing; otherwise int.Parse throws on non-numeric text before the
		// level changes. On success the field is cleared, the game-over panel is hidden and the
		// level restarts.
		if (customLevelInputField.text == string.Empty) {
			return;
		}
		GameManager.instance.LEVEL = int.Parse (customLevelInputField.text);
		customLevelInputField.text = string.Empty;
		UiManager.instance.ShowOrHideGameOverPanelWithSecondChance (false);
		GameManager.instance.restartLevelClicked ();
	}

	public void endlessLevelStateChanged () {
		// Endless generation runs only when the toggle is on; the restart happens in either case.
		if (endlessLevelToggle.isOn) {
			GameManager.instance.doGenerationForEndlessSystem ();
		} 
		GameManager.instance.restartLevelClicked ();
	}

	public void getMoneyClicked () {
		// Adds a fixed 500 coins through MarketManager.
		MarketManager.instance.earnCoin (500);
	}

	public void resetMoneyClicked () {
		MarketManager.instance.resetCoin ();
	}

	public bool shouldDisplayObstacles () {
		return toggleForDisplayObstacles.isOn;
	}

	public void toggleStateChangedInGeneral2Settings () {
		// Shows or hides every object in ColorManager's list to match the UI toggle, then restarts
		// the level.
		foreach (GameObject g in ColorManager.instance.uiGameObjectListToBeOpenAndClose) {
			g.SetActive (toggleForDisplayUI.isOn);
		}
		GameManager.instance.restartLevelClicked ();
	}

	public void toggleStateChangedMode () {
		GameManager.PaintMode = toggleForPaintMode.isOn;
		GameManager.instance.restartLevelClicked ();
	}

	public void toggleBallCharStateChanged () {
		// Showing the ball forces the character toggle off; turning the ball off leaves the
		// character toggle as it is.
		if (toggleForShowBallInsteadOfChar.isOn) {
			toggleForDisplayChar.isOn = false;
		}
		GameManager.instance.restartLevelClicked ();
	}

	public void ChangeThemeButtonClicked () {
		ColorManager.instance.ChangeThemeForSettingsPanel ();
	}

	/// <summary>
	/// Copies the fever settings into FirebaseController; empty near-miss fields keep their
	/// previous values, and non-numeric text makes int.Parse throw part-way, after the fever mode
	/// id is already set. PerfectManager then re-reads the player's choice and resets its near-miss
	/// count.
	/// </summary>
	public void nearMissValueUpdated () {
		FirebaseController.FeverModeId = feverModeDropDown.value;
		if (nearMissRequiredValueInputField.text.Length > 0) {
			FirebaseController.FeverModeNearMissRequiredValue = int.Parse (nearMissRequiredValueInputField.text);
		}

		if (nearMissMaxAngleValueInputField.text.Length > 0) {
			FirebaseController.FeverModeNearMissMaxAngleValue = int.Parse (nearMissMaxAngleValueInputField.text);
		}

		FirebaseController.FeverModeObstacleDestructionTypeValue = feverModeDestructionTypeDropDown.value;

		PerfectManager.instance.updatePlayerChoiceForPerfectMode ();
		PerfectManager.instance.resetNearMissCount ();
	}

	public void gokkusagiTypeChanged () {
		ColorManager.instance.updateGokkusagiTextureFromSettings (gokkusagiDropdown.value);
	}
}
