/*
 * Theme data for map levels: the shared theme fields plus a level texture and two obstacle
 * materials.
 */
using UnityEngine;

[System.Serializable]
public class MapLevelThemeMeta:CommonThemeMeta
{
    public Texture levelTexture;
    public Material obstacleMaterial;
    public Material obstacle2Material;
}
