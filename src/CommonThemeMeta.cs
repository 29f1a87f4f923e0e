/*
 * Serializable theme data that every level type shares: background gradient colors, the Y
 * positions of the gradient lines, the road material and the list of ball colors.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CommonThemeMeta
{
    public BackgroundMeta backgroundMeta;
    public Material roadMaterial;
    public List<Color> ballColorList;
}

[System.Serializable]
public class BackgroundMeta
{
    public Color gradientTopColor;
    public Color gradientBottomColor;
    public float topLineY = 5.0f;
    public float bottomLineY = -5.0f;
}
