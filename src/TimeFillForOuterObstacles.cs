using DG.Tweening;
using UnityEngine;

/// <summary>
/// Freezes an obstacle part for the freeze fever: its material's "_FillAmount" rises to 1 over
/// StartFill's time and falls back to 0 over startDeFill's time.
/// </summary>
public class TimeFillForOuterObstacles : MonoBehaviour
{
    public void Reset()
    {
        Material material = GetComponent<MeshRenderer>().material;
        DOTween.Kill(material);
        material.SetFloat("_FillAmount", 0f);
    }

    public void StartFill(float time)
    {
        FillTo(1f, time);
    }

    public void startDeFill(float time)
    {
        FillTo(0f, time);
    }

    private void FillTo(float target, float time)
    {
        Material material = GetComponent<MeshRenderer>().material;
        DOTween.Kill(material);
        float start = material.GetFloat("_FillAmount");
        DOTween.To(x => material.SetFloat("_FillAmount", x), start, target, time).SetEase(Ease.Linear).SetTarget(material);
    }
}
