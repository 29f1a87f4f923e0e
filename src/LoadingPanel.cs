/*
 * Runs a timed loading screen. Start launches the circle animation, steps the text through three
 * dot counts over 2.5 seconds, then hides the block and the animation, notifies GameManager, fades
 * the background and text over 0.3 seconds and destroys the panel. The animation coroutine and
 * Start share isLoadingFinished. Start never reads it, so its own sequence runs to the end either
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class LoadingPanel : MonoBehaviour
{
    public Image bgColor;
    public TextMeshProUGUI loadingText;
    public GameObject loadingBlock;
    bool isLoadingFinished = false;

    public GameObject loadingPanelAnimationAllContainer;

    public List<Image> circleList;
    public int circleIndex = 0;

    IEnumerator Start()
    {
        // The coroutine is started by its name string, so renaming animation without changing this
        // string breaks the call.
        StartCoroutine("animation");

        loadingText.text = "Loading.";
        yield return new WaitForSeconds(1f);
        loadingText.text = "Loading..";
        yield return new WaitForSeconds(1f);
        loadingText.text = "Loading...";
        yield return new WaitForSeconds(0.5f);

        loadingBlock.SetActive(false);

        isLoadingFinished = true;
        loadingPanelAnimationAllContainer.SetActive(false);
        GameManager.instance.loadingFinnished();

        bgColor.DOFade(0, 0.3f);
        loadingText.DOFade(0, 0.3f).OnComplete(() => { Destroy(this.gameObject); });
    }

    IEnumerator animation()
    {
        loadingPanelAnimationAllContainer.SetActive(true);
        while (!isLoadingFinished)
        {
            // Each step lasts about 0.417 seconds. For example, with 4 circles, circles 0, 1 and 2
            // are hidden in turn as the next appears, and the step that hides circle 3 ends the
            // loop.
            yield return new WaitForSeconds(0.41666666f);
            circleList[circleIndex % circleList.Count].enabled = false;

            if (circleIndex == circleList.Count - 1)
            {
                // Reaching the last circle ends the loop and sets the shared flag, but it does not
                // end Start's timed sequence.
                isLoadingFinished = true;
                circleIndex = 0;
                break;
            }

            circleIndex++;

            // Each newly shown circle starts turned 30 degrees and tweens back to 0 over 0.35
            // seconds.
            circleList[circleIndex % circleList.Count].transform.localEulerAngles = new Vector3(0, 0, 30);
            circleList[circleIndex % circleList.Count].transform.DOLocalRotate(Vector3.zero, 0.35f);

            circleList[circleIndex % circleList.Count].enabled = true;
        }
    }
}
