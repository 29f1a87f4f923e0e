/*
 * Theme data for bonus levels: the shared theme fields plus a texture and a grayscale texture.
 */
using UnityEngine;

[System.Serializable]
public class BonusLevelThemeMeta : CommonThemeMeta{
    public Texture bonusLevelTexture;
    public Texture grayScaleTexture;
}
