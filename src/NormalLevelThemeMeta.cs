/*
 * Theme data for normal levels: the shared fields plus obstacle and ic materials, a paint version
 * of each material, and a separate background for paint.
 */
using UnityEngine;

[System.Serializable]
public class NormalLevelThemeMeta:CommonThemeMeta
{
    public Material obstacleMaterial;
    public Material ic1Material;
    public Material ic2Material;
    public Material obstacle2Material;
    
    public Material paintIc1Material;
    public Material paintIc2Material;

    public Material paintObstacleMaterial;
    public Material paintObstacle2Material;

    public BackgroundMeta paintBackgroundMeta;
}
