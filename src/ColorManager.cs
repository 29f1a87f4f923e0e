/*
 * Chooses and applies the per-level look: background gradient and fog, the environment world with
 * its road and prop colors, cylinder road materials, obstacle materials, ball colors and level
 * textures. Most lookups follow one pattern. Bonus mode reads bonusLevelThemeMetaList, map mode
 * reads mapLevelThemeMetaList, and any other mode reads normalLevelThemeMetaList, indexed by the
 * GameManager's exact index modulo the list count so the lists repeat. A custom theme or
 * background from the settings panel replaces those lists, and special mode applies its own theme.
 * The worldTheme field is shared: SetWorldTheme or ChangeThemeForSettingsPanel sets it, and the
 * environment and background methods read it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Two colors that arrangeCyclinderBaseColor writes to a material's _Color and _RimColor
/// properties.
/// </summary>
[System.Serializable]
public class PaintStartGrayColorCouple
{
    public Color colorOpacity;
    public Color colorRimColorOpacity;
}

/// <summary>
/// One gray-scale variant: colorsForMatA goes to each even-index paint material and colorsForMatB
/// to the odd one after it.
/// </summary>
[System.Serializable]
public class PaintStartGrayScaleVersion
{
    public PaintStartGrayColorCouple colorsForMatA;
    public PaintStartGrayColorCouple colorsForMatB;
}


public class ColorManager : MonoBehaviour
{
    public List<GameObject> uiGameObjectListToBeOpenAndClose;

    public Material backgroundMaterial;

    public Transform midCyclinder;
    /// <summary>
    /// Extra road cylinders that get the same material and visibility as midCyclinder in every road
    /// method here.
    /// </summary>
    [SerializeField]
    List<MeshRenderer> miniMididCyclinders;

    /// <summary>
    /// Per-mode theme lists; each lookup wraps the mode's exact level index modulo Count, so a list
    /// must hold at least one entry before it is read.
    /// </summary>
    public List<NormalLevelThemeMeta> normalLevelThemeMetaList;
    public List<MapLevelThemeMeta> mapLevelThemeMetaList;
    public List<BonusLevelThemeMeta> bonusLevelThemeMetaList;

    /// <summary>
    /// Returned by getDisMaterial outside bonus mode when no custom theme is on.
    /// </summary>
    public Material ciftEngelArka;
    /// <summary>
    /// Returned by getDisMaterialForCiftEngel outside bonus mode when no custom theme is on.
    /// </summary>
    public Material ciftEngelOn;
    public GameObject environmentGameObject;



    public Material curvyRoadMaterial;
    public Material yanYuzeyMaterial;
    public List<WorldTheme> worldThemeList;
    /// <summary>
    /// Replaces the level-based world theme in special mode, in both the environment and the
    /// background setup.
    /// </summary>
    public WorldTheme specialWorldTheme;
    public GameObject specialWorldGo;

    /// <summary>
    /// Current world theme. It stays null when the theme list is too short for the level, and the
    /// environment code then logs a message instead of applying colors.
    /// </summary>
    WorldTheme worldTheme;


    /// <summary>
    /// World roots selected by worldTheme.worldParentIndex; all of them are hidden before one is
    /// shown.
    /// </summary>
    public List<GameObject> worldParentObjects;

    public List<PaintStartGrayScaleVersion> _paintStartGrayScaleVersions;

    /// <summary>
    /// Read in pairs, even index then odd index, by arrangeCyclinderBaseColor.
    /// </summary>
    public List<Material> paintMaterialsForGrayScaleTests;

    /// <summary>
    /// Awake stores the most recently awakened component here, so other scripts reach it as
    /// ColorManager.instance.
    /// </summary>
    public static ColorManager instance = null;

    public Material normalLevelRainbow;
    public Material mapliLevelRainbow;
    public Texture rainbowTexture2;
    public Texture rainbowTexture3;

    public Texture greyTextureOfMapLevel;

    void Awake()
    {
        instance = this;
        currentThemeIndex = 0;
    }

    /// <summary>
    /// Position in worldThemeList used only by the settings panel's theme cycling; Awake resets it
    /// to 0.
    /// </summary>
    int currentThemeIndex;

    /// <summary>
    /// The index advances before it is read, so the first call after Awake shows theme 1; with
    /// three themes, successive calls show 1, 2, 0, 1. Passing false keeps SetWorldTheme from
    /// replacing the chosen theme with the level's theme.
    /// </summary>
    public void ChangeThemeForSettingsPanel()
    {
        currentThemeIndex++;
        currentThemeIndex = currentThemeIndex % worldThemeList.Count;
        worldTheme = worldThemeList[currentThemeIndex];
        arrangeEnvironmentForLevel(false);
        arrangeBackgroundForLevel(false);
    }

    public void arrangeCyclinderBaseColor()
    {
        // The id picks a variant modulo the variant count; id 5 with two variants gives variant 1.
        int grayScaleColorId = FirebaseController.GrayScaleColorId;
        Debug.Log("grayScaleColorId : " + grayScaleColorId);
        PaintStartGrayScaleVersion paintStartGrayScaleVersion = _paintStartGrayScaleVersions[grayScaleColorId % _paintStartGrayScaleVersions.Count];
        // Count / 2 pairs are written; with five materials, pairs (0,1) and (2,3) are set and
        // material 4 keeps its colors.
        for (int i = 0; i < paintMaterialsForGrayScaleTests.Count / 2; i++)
        {
            int indexFirst = i * 2;
            int indexSecond = i * 2 + 1;
            paintMaterialsForGrayScaleTests[indexFirst].SetColor("_Color", paintStartGrayScaleVersion.colorsForMatA.colorOpacity);
            paintMaterialsForGrayScaleTests[indexFirst].SetColor("_RimColor", paintStartGrayScaleVersion.colorsForMatA.colorRimColorOpacity);

            paintMaterialsForGrayScaleTests[indexSecond].SetColor("_Color", paintStartGrayScaleVersion.colorsForMatB.colorOpacity);
            paintMaterialsForGrayScaleTests[indexSecond].SetColor("_RimColor", paintStartGrayScaleVersion.colorsForMatB.colorRimColorOpacity);
        }
    }

    /// <summary>
    /// Maps the level to a world theme. Levels up to 4 use theme 0 and levels 5 to 9 use theme 1.
    /// From level 10 on, each block of ten levels moves one theme further, starting at index 2 and
    /// wrapping. Level 23 gives 23 / 10 + 1 = 3, which wraps to 0 with three themes. worldTheme is
    /// cleared first, so a list too short for the first two bands leaves it null.
    /// </summary>
    private void SetWorldTheme()
    {
        worldTheme = null;

        if (GameManager.instance.LEVEL <= 4)
        {
            if (worldThemeList.Count > 0)
            {
                worldTheme = worldThemeList[0];
            }
        }
        else if (GameManager.instance.LEVEL <= 9)
        {
            if (worldThemeList.Count > 1)
            {
                worldTheme = worldThemeList[1];
            }
        }
        else
        {
            int themeIndex = (GameManager.instance.LEVEL / 10) + 1;
            themeIndex = themeIndex % worldThemeList.Count;
            worldTheme = worldThemeList[themeIndex];
        }
    }

    /// <summary>
    /// Applies the world theme to the scene. With environment mode off, it only hides the
    /// environment and turns fog off. Otherwise it can re-pick the theme from the level, shows
    /// exactly one world root and sets the road and side-surface textures. It then colors the roads
    /// and props from the level theme for the current mode. These are shared material assets, so
    /// the new colors appear on every renderer that uses them.
    /// </summary>
    public void arrangeEnvironmentForLevel(bool setThemeAgain = true)
    {
        // Fog follows environment mode here; arrangeBackgroundForLevel may set it again
        // afterwards.
        RenderSettings.fog = GameManager.EnvironmentModeActive;

        if (!GameManager.EnvironmentModeActive)
        {
            environmentGameObject.SetActive(false);
            return;
        }

        environmentGameObject.SetActive(true);

        if (setThemeAgain)
        {
            SetWorldTheme();
        }


        foreach (GameObject go in worldParentObjects)
        {
            go.SetActive(false);
        }

        specialWorldGo.SetActive(false);


        // Special mode overrides whatever SetWorldTheme or the settings panel chose.
        if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
            worldTheme = specialWorldTheme;

        if (worldTheme != null)
        {
            curvyRoadMaterial.SetTexture("_TextureSample0", worldTheme.curvyRoadTexture);
            yanYuzeyMaterial.SetTexture("_TextureSample0", worldTheme.yanYuzeyTexture);

            // Normal mode shows the theme's world root by index; any other mode shows
            // the special world object.
            if (GameManager.instance.gameMode == GameMode.NORMAL_MODE)
                worldParentObjects[worldTheme.worldParentIndex].SetActive(true);
            else
                specialWorldGo.SetActive(true);



            // Each mode has its own level-theme list inside the world theme, and the exact index
            // wraps modulo that list's size.
            int worldLevelIndex = 0;
            WorldLevelTheme worldLevelTheme = null;

            if (GameManager.instance.isInBonusMode())
            {
                worldLevelIndex = GameManager.instance.getBonusExactIndex();
                worldLevelTheme = worldTheme.worldLevelThemeListForBonus[worldLevelIndex % worldTheme.worldLevelThemeListForBonus.Count];
            }
            else if (GameManager.instance.isInMapMode())
            {
                worldLevelIndex = GameManager.instance.getInMapModeExactIndex();
                worldLevelTheme = worldTheme.worldLevelThemeListForGradient[worldLevelIndex % worldTheme.worldLevelThemeListForGradient.Count];
            }
            else
            {
                worldLevelIndex = GameManager.instance.getNormalLevelExactIndex();
                worldLevelTheme = worldTheme.worldLevelThemeList[worldLevelIndex % worldTheme.worldLevelThemeList.Count];
            }

            // Special mode replaces the mode-based choice with the last completed special level,
            // looked up in the normal level-theme list.
            if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
            {
                worldLevelIndex = SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX;
                worldLevelTheme = worldTheme.worldLevelThemeList[worldLevelIndex % worldTheme.worldLevelThemeList.Count];
            }


            if (worldLevelTheme != null)
            {
                curvyRoadMaterial.SetColor("_Color0", worldLevelTheme.curvyRoadColor);
                curvyRoadMaterial.SetColor("_Color1", worldLevelTheme.curvyRoad2Color);

                yanYuzeyMaterial.SetColor("_Color0", worldLevelTheme.yanYuzeyColor);
                yanYuzeyMaterial.SetColor("_Color1", worldLevelTheme.yanYuzey2Color);

                // Each prop material takes the prop theme at its own index, or the last one when
                // the level theme has fewer. With four materials and two prop themes, materials 0
                // and 1 get themes 0 and 1, and materials 2 and 3 both get theme 1.
                for (int i = 0; i < worldTheme.propMaterials.Count; i++)
                {
                    bool colorSetSuccessful = false;
                    for (int j = i; j >= 0; j--)
                    {
                        if (worldLevelTheme.propThemeList.Count > j)
                        {
                            worldTheme.propMaterials[i].SetColor("_Color0", worldLevelTheme.propThemeList[j].propColor);
                            colorSetSuccessful = true;
                            break;
                        }
                    }
                    // Reached only when propThemeList is empty, in which case a fixed color is
                    // used.
                    if (!colorSetSuccessful)
                    {
                        worldTheme.propMaterials[i].SetColor("_Color0", new Color32(229, 227, 206, 0));
                    }
                }

            }
            else
            {
                Debug.Log("worldLevelTheme is null !");
            }
        }
        else
        {
            Debug.Log("WorldTheme is null !");
        }
    }


    /// <summary>
    /// Returns the environment background for the current level, using the same theme and mode
    /// lookup as arrangeEnvironmentForLevel. It skips the special-mode override, which
    /// arrangeBackgroundForLevel applies afterwards. Returns null when the world theme or the level
    /// theme is missing.
    /// </summary>
    BackgroundMeta getBackgroundMetaForEnvironment(bool setThemeAgain = true)
    {

        if (setThemeAgain)
        {
            SetWorldTheme();
        }

        if (worldTheme != null)
        {
            int worldLevelIndex = 0;
            WorldLevelTheme worldLevelTheme = null;

            if (GameManager.instance.isInBonusMode())
            {
                worldLevelIndex = GameManager.instance.getBonusExactIndex();
                worldLevelTheme = worldTheme.worldLevelThemeListForBonus[worldLevelIndex % worldTheme.worldLevelThemeListForBonus.Count];
            }
            else if (GameManager.instance.isInMapMode())
            {
                worldLevelIndex = GameManager.instance.getInMapModeExactIndex();
                worldLevelTheme = worldTheme.worldLevelThemeListForGradient[worldLevelIndex % worldTheme.worldLevelThemeListForGradient.Count];
            }
            else
            {
                worldLevelIndex = GameManager.instance.getNormalLevelExactIndex();
                worldLevelTheme = worldTheme.worldLevelThemeList[worldLevelIndex % worldTheme.worldLevelThemeList.Count];
            }

            if (worldLevelTheme != null)
            {
                return worldLevelTheme.backgroundMeta;
            }
        }

        return null;
    }



    /// <summary>
    /// Returns the next ball color from the current map level's palette. The shared index is
    /// advanced first; with shouldResetIndexBack it is stepped back after reading, so the call
    /// previews the next color without consuming it. From a reset index, a false call returns color
    /// 0, a true call returns color 1 but leaves the index at 0, and the next false call returns
    /// color 1 again.
    /// </summary>
    public Color getBallColorForMapLevel(bool shouldResetIndexBack = false)
    {
        MapLevelThemeMeta themeMeta = mapLevelThemeMetaList[GameManager.instance.getInMapModeExactIndex() % mapLevelThemeMetaList.Count];

        ballColorForMapLevelIndex++;
        int backupIndex = ballColorForMapLevelIndex;

        if (shouldResetIndexBack)
        {
            ballColorForMapLevelIndex--;
        }

        return themeMeta.ballColorList[backupIndex % themeMeta.ballColorList.Count];
    }

    /// <summary>
    /// Starts at -1 so the first pre-increment reads entry 0; resetBallColorIndexes restores this
    /// value.
    /// </summary>
    int ballColorForMapLevelIndex = -1;

    int ballColorForBonusIndex = -1;
    /// <summary>
    /// Each call consumes the next color of the current bonus level's palette, wrapping at the
    /// palette size.
    /// </summary>
    public Color getBallColorForBonusLevel()
    {
        ballColorForBonusIndex++;

        BonusLevelThemeMeta themeMeta = bonusLevelThemeMetaList[GameManager.instance.getBonusExactIndex() % bonusLevelThemeMetaList.Count];

        return themeMeta.ballColorList[ballColorForBonusIndex % themeMeta.ballColorList.Count];
    }

    /// <summary>
    /// Makes both palettes start again at their first color on the next request.
    /// </summary>
    public void resetBallColorIndexes()
    {
        ballColorForMapLevelIndex = -1;
        ballColorForBonusIndex = -1;
    }

    /// <summary>
    /// Picks a background in rising priority: first the mode's theme meta (the paint variant in
    /// normal paint mode), then the environment world's background when environment mode is on,
    /// then the special world's level background in special mode. The chosen line positions and
    /// colors go to the background material, and a null result leaves the material unchanged.
    /// setThemeAgain is passed on so the settings panel can keep its chosen theme.
    /// </summary>
    public void arrangeBackgroundForLevel(bool setThemeAgain = true)
    {
        BackgroundMeta backgroundMeta = null;

        if (GameManager.instance.isInBonusMode())
        {
            backgroundMeta = bonusLevelThemeMetaList[GameManager.instance.getBonusExactIndex() % bonusLevelThemeMetaList.Count].backgroundMeta;
        }
        else if (GameManager.instance.isInMapMode())
        {
            backgroundMeta = mapLevelThemeMetaList[GameManager.instance.getInMapModeExactIndex() % mapLevelThemeMetaList.Count].backgroundMeta;
        }
        else
        {
            if (GameManager.PaintMode)
            {
                backgroundMeta = normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].paintBackgroundMeta;
            }
            else
            {
                backgroundMeta = normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].backgroundMeta;
            }
        }

        if (GameManager.EnvironmentModeActive)
        {
            // Can return null when the world theme is missing, which replaces a valid mode
            // background.
            backgroundMeta = getBackgroundMetaForEnvironment(setThemeAgain);
        }

        if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
        {
            backgroundMeta = specialWorldTheme.worldLevelThemeList[SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX % specialWorldTheme.worldLevelThemeList.Count].backgroundMeta;
        }

        if (backgroundMeta != null)
        {
            backgroundMaterial.SetFloat("_TopLine", backgroundMeta.topLineY);
            backgroundMaterial.SetFloat("_BottomLine", backgroundMeta.bottomLineY);
            // Custom background colors skip the fog branch below, so RenderSettings fog keeps its
            // earlier state and color.
            if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomBg)
            {
                backgroundMaterial.SetColor("_GradientTopColor", SettingsManager.instance.backGroundGradientTopColor);
                backgroundMaterial.SetColor("_GradientBottomColor", SettingsManager.instance.backGroundGradientBottomColor);

                // fog colors, in material properties they are set as _OverTopColor and _BelowBottomColor
                backgroundMaterial.SetColor("_OverTopColor", SettingsManager.instance.backGroundGradientTopColor);
                backgroundMaterial.SetColor("_BelowBottomColor", SettingsManager.instance.backGroundGradientBottomColor);
            }
            else
            {
                backgroundMaterial.SetColor("_GradientTopColor", backgroundMeta.gradientTopColor);
                backgroundMaterial.SetColor("_GradientBottomColor", backgroundMeta.gradientBottomColor);

                // fog colors, in material they are set as _OverTopColor and _BelowBottomColor
                backgroundMaterial.SetColor("_OverTopColor", backgroundMeta.gradientTopColor);
                backgroundMaterial.SetColor("_BelowBottomColor", backgroundMeta.gradientBottomColor);

                // Fog takes the bottom gradient color in environment mode.
                if (GameManager.EnvironmentModeActive)
                {
                    RenderSettings.fog = true;
                    RenderSettings.fogColor = backgroundMeta.gradientBottomColor;
                }
                else
                {
                    RenderSettings.fog = false;
                }
            }




        }
    }

    /// <summary>
    /// In bonus mode the cylinders use the bonus road material from getOrtaMaterial; otherwise they
    /// use the road last selected in the market. When a settings manager exists, its road-display
    /// toggle then shows or hides all of them.
    /// </summary>
    public void changeRoadForLevel()
    {
        if (GameManager.instance.isInBonusMode())
        {
            midCyclinder.GetComponent<MeshRenderer>().material = getOrtaMaterial();
            for (int i = 0; i < miniMididCyclinders.Count; i++)
            {
                miniMididCyclinders[i].material = getOrtaMaterial();
            }
        }
        else
        {
            midCyclinder.GetComponent<MeshRenderer>().material = MarketManager.instance.getLastSelectedRoadMaterial();
            for (int i = 0; i < miniMididCyclinders.Count; i++)
            {
                miniMididCyclinders[i].material = MarketManager.instance.getLastSelectedRoadMaterial();
            }
        }

        if (SettingsManager.instance != null)
        {
            midCyclinder.gameObject.SetActive(SettingsManager.instance.toggleForDisplayRoad.isOn);

            for (int i = 0; i < miniMididCyclinders.Count; i++)
            {
                miniMididCyclinders[i].gameObject.SetActive(SettingsManager.instance.toggleForDisplayRoad.isOn);
            }
        }
    }

    /// <summary>
    /// Sets one material on the main and mini cylinders without changing their visibility.
    /// </summary>
    public void changeRoad(Material material)
    {
        midCyclinder.GetComponent<MeshRenderer>().material = material;
        for (int i = 0; i < miniMididCyclinders.Count; i++)
        {
            miniMididCyclinders[i].material = material;
        }
    }


    /// <summary>
    /// A custom theme from settings takes priority, using its paint-mode variant when paint mode is
    /// on. Without one, bonus mode gets null, so callers must handle a missing material, and every
    /// other mode gets ciftEngelArka.
    /// </summary>
    public Material getDisMaterial()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customDisMaterialForPaintMode;
            }

            return SettingsManager.instance.customDisMaterial;
        }
        else
        {
            if (GameManager.instance.isInBonusMode())
            {
                return null;
            }
            else if (GameManager.instance.isInMapMode())
            {
                return ciftEngelArka;
            }
            else
            {
                if (GameManager.PaintMode)
                {
                    return ciftEngelArka;
                }

                return ciftEngelArka;
            }
        }

    }

    /// <summary>
    /// Same rules as getDisMaterial, except that non-bonus modes get ciftEngelOn.
    /// </summary>
    public Material getDisMaterialForCiftEngel()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customDisMaterialForPaintMode;
            }

            return SettingsManager.instance.customDisMaterial;
        }
        else
        {
            if (GameManager.instance.isInBonusMode())
            {
                return null;
            }
            else
            {
                return ciftEngelOn;
            }
        }
    }

    /// <summary>
    /// A custom theme comes first. Otherwise bonus mode gets null, and every other mode, map mode
    /// included, reads the normal theme list. Special mode indexes that list by the last completed
    /// special level and other modes by the normal exact index; paint mode picks the paint variant.
    /// </summary>
    public Material getIcMaterial()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customIcMaterialForPaintMode;
            }

            return SettingsManager.instance.customIcMaterial;
        }
        else
        {
            if (GameManager.instance.isInBonusMode())
            {
                return null;
            }
            else
            {
                if (GameManager.PaintMode)
                {
                    if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
                    {
                        return normalLevelThemeMetaList[SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX % normalLevelThemeMetaList.Count].paintIc1Material;
                    }

                    return normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].paintIc1Material;
                }

                if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
                {
                    return normalLevelThemeMetaList[SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX % normalLevelThemeMetaList.Count].ic1Material;
                }
                else
                {
                    return normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].ic1Material;
                }
            }
        }
    }

    /// <summary>
    /// Second inner material, chosen by the same rules as getIcMaterial.
    /// </summary>
    public Material getIc2Material()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customIc2MaterialForPaintMode;
            }

            return SettingsManager.instance.customIc2Material;
        }
        else
        {
            if (GameManager.instance.isInBonusMode())
            {
                return null;
            }
            else
            {
                if (GameManager.PaintMode)
                {
                    if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
                    {
                        return normalLevelThemeMetaList[SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX % normalLevelThemeMetaList.Count].paintIc2Material;
                    }

                    return normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].paintIc2Material;
                }

                if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
                {
                    return normalLevelThemeMetaList[SpecialModeManager.instance.LAST_COMPLETED_SPECIAL_MODE_LEVEL_INDEX % normalLevelThemeMetaList.Count].ic2Material;
                }
                else
                {
                    return normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].ic2Material;
                }
            }
        }
    }

    /// <summary>
    /// Its custom-theme check matches getIcMaterial's, so it returns the same material as
    /// getIcMaterial in every case.
    /// </summary>
    public Material getImitatoric1Material()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customIcMaterialForPaintMode;
            }

            return SettingsManager.instance.customIcMaterial;
        }

        return getIcMaterial();
    }

    /// <summary>
    /// For the same reason, it returns the same material as getIc2Material in every case.
    /// </summary>
    public Material getImitatoric2Material()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customIc2MaterialForPaintMode;
            }

            return SettingsManager.instance.customIc2Material;
        }

        return getIc2Material();
    }

    /// <summary>
    /// Road material: a custom theme first, then the bonus, map or normal theme list by mode;
    /// unlike the inner materials, there is no special-mode branch.
    /// </summary>
    public Material getOrtaMaterial()
    {
        if (SettingsManager.instance != null && SettingsManager.instance.isUsingCustomTheme)
        {
            if (GameManager.PaintMode)
            {
                return SettingsManager.instance.customOrtaMaterialForPaintMode;
            }

            return SettingsManager.instance.customOrtaMaterial;
        }
        else
        {
            if (GameManager.instance.isInBonusMode())
            {
                return bonusLevelThemeMetaList[GameManager.instance.getBonusExactIndex() % bonusLevelThemeMetaList.Count].roadMaterial;
            }
            else if (GameManager.instance.isInMapMode())
            {
                return mapLevelThemeMetaList[GameManager.instance.getInMapModeExactIndex() % mapLevelThemeMetaList.Count].roadMaterial;
            }
            else
            {
                return normalLevelThemeMetaList[GameManager.instance.getNormalLevelExactIndex() % normalLevelThemeMetaList.Count].roadMaterial;
            }
        }
    }

    /// <summary>
    /// Bonus level texture, indexed by the bonus exact index modulo the list size.
    /// </summary>
    public Texture getTextureOfBonusLevel()
    {
        return bonusLevelThemeMetaList[GameManager.instance.getBonusExactIndex() % bonusLevelThemeMetaList.Count].bonusLevelTexture;
    }

    /// <summary>
    /// Gray-scale counterpart of the bonus level texture, chosen by the same index.
    /// </summary>
    public Texture getGrayTextureOfBonusLevel()
    {
        return bonusLevelThemeMetaList[GameManager.instance.getBonusExactIndex() % bonusLevelThemeMetaList.Count].grayScaleTexture;
    }

    /// <summary>
    /// Map level texture, indexed by the map exact index modulo the list size.
    /// </summary>
    public Texture getTextureOfMapLevel()
    {
        return mapLevelThemeMetaList[GameManager.instance.getInMapModeExactIndex() % mapLevelThemeMetaList.Count].levelTexture;
    }

    /// <summary>
    /// Selection 0 applies rainbowTexture2 and selection 1 applies rainbowTexture3 to both rainbow
    /// materials; other values leave them unchanged. The two materials use different property
    /// names, _FillTexture and _FillTex.
    /// </summary>
    public void updateGokkusagiTextureFromSettings(int selection)
    {
        if (selection == 0)
        {
            normalLevelRainbow.SetTexture("_FillTexture", rainbowTexture2);
            mapliLevelRainbow.SetTexture("_FillTex", rainbowTexture2);
        }
        else if (selection == 1)
        {
            normalLevelRainbow.SetTexture("_FillTexture", rainbowTexture3);
            mapliLevelRainbow.SetTexture("_FillTex", rainbowTexture3);
        }
    }
}
