/*
 * Plays a coin-collect effect: a coin's world position is mapped onto the UI canvas, then five
 * coins from a reused pool fly to targetPos one after another. coinListIndex advances once per
 * coin and wraps modulo the pool size, so the same pool objects are recycled across calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class CoinCollectAnimationController : MonoBehaviour
{
    public RectTransform CanvasRect;

    public List<Transform> coins;
    public Transform targetPos;

    int coinListIndex;
    [SerializeField]
    float timeBetweenAnims = 0.05f;

    public Transform startingTransform;

    public static CoinCollectAnimationController instance = null;

    public GameObject testObj;

    void Awake()
    {
        instance = this;
    }

    public void PlayCoinCollectAnim(GameObject coinObject)
    {
        var newCoinT = coins[coinListIndex % coins.Count].GetComponent<RectTransform>();
        newCoinT.gameObject.SetActive(true);

        // The viewport range 0..1 is scaled to the canvas size and shifted by half to get a
        // center-relative position; viewport (0.75, 0.5) on a 1080x1920 canvas gives (270, 0).
        Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(coinObject.transform.position);
        Vector2 WorldObject_ScreenPosition = new Vector2(
        ((ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)),
        ((ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));
        newCoinT.anchoredPosition = WorldObject_ScreenPosition;
        
        StartCoroutine(StartEffect(newCoinT.position));
    }

    IEnumerator StartEffect(Vector3 startPos)
    {
        for (int i = 0; i < 5; i++)
        {
            // The first coin is the one just positioned, because coinListIndex has not advanced
            // yet.
            var coinTransform = coins[coinListIndex % coins.Count].transform;

            coinTransform.gameObject.SetActive(true);
            coinTransform.position = startPos + new Vector3(0, 30f, 0);
            coinTransform.localScale = Vector3.one * 0.62f;

            coinTransform.DOMove(targetPos.position, 0.5f).OnComplete(delegate
            {
                coinTransform.gameObject.SetActive(false);
            });

            // The 0.75-second scale tween outlasts the 0.5-second move, so the coin is already
            // hidden before it reaches full size.
            coinTransform.DOScale(Vector3.one * 0.7f, 0.75f);

            coinListIndex++;

            // With the default 0.05 seconds, the five launches span about 0.2 seconds.
            yield return new WaitForSeconds(timeBetweenAnims);
        }
    }

    void Update()
    {

    }
}
