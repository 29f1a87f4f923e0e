/*
 * Pool of Ball objects built from one assigned prefab, reached through the static instance.
 * ChangeSelectedSkin ignores its index and rebuilds the inactive list from ballPrefab, so it must
 * run before getABall. getABall hands out balls still inactive, so the caller must enable them.
 * aBallDestroyed deactivates a listed active ball and returns it to the inactive list, ignoring
 * anything else.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaintBallPool : MonoBehaviour
{
    public GameObject ballPrefab;

    public static PaintBallPool instance;

    public List<Ball> inactiveBallList;
    public List<Ball> activeBallList;

    private int MAX_NUMBER_OF_BALL = 10;

    private void Awake()
    {
        instance = this;

        inactiveBallList = new List<Ball>();
        activeBallList = new List<Ball>();
    }

    /// <summary>
    /// index is unused; ballPrefab is always the source.
    /// </summary>
    public void ChangeSelectedSkin(int index)
    {
        RemoveOldBalls();

        SetupPool();
    }

    private void RemoveOldBalls()
    {
        for (int i = 0; i < inactiveBallList.Count; i++)
        {
            Destroy(inactiveBallList[i].gameObject);
        }

        for (int i = 0; i < activeBallList.Count; i++)
        {
            Destroy(activeBallList[i].gameObject);
        }

        inactiveBallList.Clear();
        activeBallList.Clear();
    }

    private void SetupPool()
    {
        for (int i = 0; i < MAX_NUMBER_OF_BALL; i++)
        {
            GameObject temp = Instantiate(ballPrefab);
            temp.transform.position = new Vector3(9999, 9999, 0);
            temp.SetActive(false);
            Ball t = temp.GetComponent<Ball>();

            // Cleared only when a ball is created, not on release, so a reused ball keeps whatever
            // mark it last had.
            t.isMarked = false;

            inactiveBallList.Add(t);
        }
    }

    public Ball getABall()
    {
        if (inactiveBallList.Count > 0)
        {
            // Front of the list is the longest-idle ball, since releases append at the back.
            Ball temp = inactiveBallList[0];
            inactiveBallList.RemoveAt(0);
            activeBallList.Add(temp);
            // Returned still inactive; the caller activates it.
            return temp;
        }
        else
        {
            Debug.Log("buraya gelmesiiiiiiiiiiiiiiiiiiiiiin");
            // No idle ball left: a new one is created inactive and counted as active right away.
            GameObject tmp = Instantiate(ballPrefab);
            tmp.transform.position = new Vector3(9999, 9999, 0);
            tmp.SetActive(false);

            Ball t = tmp.GetComponent<Ball>();

            t.isMarked = false;

            activeBallList.Add(t);

            return t;
        }
    }

    public void aBallDestroyed(Ball b)
    {
        // Balls not in the active list are ignored, so releasing twice does nothing the second
        // time.
        if (activeBallList.Contains(b))
        {
            b.gameObject.SetActive(false);
            activeBallList.Remove(b);
            inactiveBallList.Add(b);
        }
    }

    public void deActiveAllBalls()
    {
        int x = 0, max = activeBallList.Count;

        // Stops after as many releases as there were active balls.
        while (activeBallList.Count > 0 && x < max)
        {
            x++;
            aBallDestroyed(activeBallList[0]);
        }
    }
}
