/*
 * Fits the scene to the screen shape once at startup. It reads the main camera's width-to-height
 * aspect and picks a scale, a grayscale fill texture and a vertical offset from aspect bands. It
 * then scales the cylinder in x and y, the environment uniformly and parcalanan at half scale. The
 * offset is stored on GameManager.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectScaler : MonoBehaviour
{
    public Transform cyclinder;
    public Transform parcalanan;
    public Transform environment;

    public Texture mapV1;
    public Texture mapV6;

    /// <summary>
    /// Needs Camera.main, GameManager.instance and all three transforms to exist when Awake runs.
    /// </summary>
    private void Awake()
    {
        float aspect = Camera.main.aspect;

        float scale = 1;
        float y = 0;

        // Narrow portrait screens have the lowest aspect. Below 0.55 the result is scale 1, mapV1
        // and no offset; anything wider gets 1.2, mapV6 and 0.15. Example: 1080x1920 gives 0.5625,
        // which falls in the third band with scale 1.2.
        if (aspect < 0.49f)
        {
            scale = 1;

            SetTextures(mapV1);
        }
        else if (aspect < 0.55f)
        {
            scale = 1f;

            SetTextures(mapV1);
        }
        else if (aspect < 0.6f)
        {
            scale = 1.2f;

            SetTextures(mapV6);

            y = 0.15f;
        }
        else if (aspect < 0.65f)
        {
            scale = 1.2f;

            SetTextures(mapV6);

            y = 0.15f;
        }
        else if (aspect < 0.7f)
        {
            scale = 1.2f;

            SetTextures(mapV6);

            y = 0.15f;
        }
        else
        {
            scale = 1.2f;

            SetTextures(mapV6);

            y = 0.15f;

        }

        cyclinder.localScale = new Vector3(scale, scale, 1);

        environment.localScale = Vector3.one * scale;

        // Half the cylinder's scale in x and y, so 1.2 gives 0.6.
        parcalanan.localScale = new Vector3(scale / 2, scale / 2, 1);

        GameManager.instance.extraYposForExploderObje = y;
    }

    /// <summary>
    /// Puts the same texture on both Blocks components reached through the cylinder's
    /// BlockController.
    /// </summary>
    private void SetTextures(Texture tex)
    {
        BlockController bc = cyclinder.GetComponent<BlockController>();

        bc.innerCircle.GetComponent<Blocks>().fillAnimationTextureGrayScale = tex;
        bc.innerCircle_slice_mesh_map.GetComponent<Blocks>().fillAnimationTextureGrayScale = tex;
    }
}
