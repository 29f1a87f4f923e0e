/*
 * Defines a ScriptableObject asset, created from the MyObjects/WorldTheme menu, that groups
 * textures, prop materials and three lists of per-level colour themes. The three lists are named
 * for regular, gradient and bonus levels. Each WorldLevelTheme holds paired colours, prop colours
 * and background data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "WorldTheme", menuName = "MyObjects/WorldTheme")]
public class WorldTheme : ScriptableObject
{
    public Texture curvyRoadTexture;
    public Texture yanYuzeyTexture;
    
    public int worldParentIndex = 0;
    public List<Material> propMaterials;
    public List<WorldLevelTheme> worldLevelThemeList;
    public List<WorldLevelTheme> worldLevelThemeListForGradient;
    public List<WorldLevelTheme> worldLevelThemeListForBonus;
}

[Serializable]
public class WorldLevelTheme
{
    public Color curvyRoadColor;
    public Color curvyRoad2Color;
    public Color yanYuzeyColor;
    public Color yanYuzey2Color;
    
    public List<PropTheme> propThemeList;
    public BackgroundMeta backgroundMeta;
}
[Serializable]
public class PropTheme
{
    public Color propColor;
}
