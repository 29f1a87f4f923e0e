/*
 * Shows floating near-miss score labels by cycling through a fixed set of UI texts.
 * SetNearMissPoints writes the same points into every label and resets both counters. Each
 * PlayNearMissAnim call activates the next label in turn and tweens it upward. When a tween
 * completes, it hides a label picked by a second counter in the same rotating order.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class NearMissController : MonoBehaviour
{
    public List<RectTransform> nearTexts;

    int index;
    int destroyIndex;

    public void SetNearMissPoints(int level)
    {
        index = 0;
        destroyIndex = 0;
        foreach (RectTransform t in nearTexts)
        {
            // Points are ten per level, so level 3 gives "+30".
            t.GetComponent<TextMeshProUGUI>().text = "NEAR MISS\n+" + level * 10;
        }
    }

    public void PlayNearMissAnim()
    {
        Debug.Log("play anim: " + index);
        
        // Wraps so labels are reused round-robin: with three labels, the fourth call reuses label
        // 0. An empty list makes this modulo throw.
        index %= nearTexts.Count;

        nearTexts[index].gameObject.SetActive(true);

        nearTexts[index].DOAnchorPosY(100, 0.5f).OnComplete(() =>
        {
            Debug.Log("oncomplete: " + destroyIndex);

            // Hides labels in the order they were shown, which assumes tweens finish in the order
            // they started; index has already moved on by now.
            nearTexts[destroyIndex % nearTexts.Count].gameObject.SetActive(false);

            destroyIndex++;
        });

        index++;
    }

    void OnGUI()
    {
        if (GUILayout.Button("play anim", GUILayout.Width(200)))
        {
            PlayNearMissAnim();
        }
    }
}
