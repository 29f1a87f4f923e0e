using DG.Tweening;
using UnityEngine;

/// <summary>
/// Paints one part of a ring: the part's own material fills from 0 to 1 over FILL_SECONDS
/// through its "_FillAmount". A part counts as painted from the moment its fill starts, so a
/// second ball on it changes nothing; Reset clears it for the next stage.
/// </summary>
public class TimeFillTrigger : MonoBehaviour
{
    private const float FILL_SECONDS = 0.25f;

    private bool isPainted;
    [HideInInspector] public int paintedStation;

    public void Reset()
    {
        isPainted = false;
        Material material = GetComponent<MeshRenderer>().material;
        DOTween.Kill(material);
        material.SetFloat("_FillAmount", 0f);
    }

    public bool isPartPainted()
    {
        return isPainted;
    }

    /// <summary>
    /// Fills the part with the material it has now (the rainbow of a fever finish).
    /// </summary>
    public void StartFill()
    {
        StartFill(transform.GetSiblingIndex(), null, paintedStation, null, true);
    }

    /// <summary>
    /// Fills part partIndex of station's ring. On a map or bonus level the imitator material holds
    /// the picture a painted part shows, so the part's fill texture takes it. onFilled runs when
    /// the fill is complete.
    /// </summary>
    public void StartFill(int partIndex, Material imitatorMaterial, int station, System.Action onFilled, bool animate)
    {
        isPainted = true;
        paintedStation = station;
        Material material = GetComponent<MeshRenderer>().material;
        if (imitatorMaterial != null && imitatorMaterial.mainTexture != null && !material.HasProperty("_FillColor"))
        {
            material.SetTexture("_FillTex", imitatorMaterial.mainTexture);
        }
        DOTween.Kill(material);
        if (!animate)
        {
            material.SetFloat("_FillAmount", 1f);
            if (onFilled != null) onFilled();
            return;
        }
        Tweener fill = DOTween.To(x => material.SetFloat("_FillAmount", x), 0f, 1f, FILL_SECONDS).SetEase(Ease.Linear).SetTarget(material);
        if (onFilled != null) fill.OnComplete(() => onFilled());
    }
}
