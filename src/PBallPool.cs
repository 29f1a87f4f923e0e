/*
 * Pool of PBall objects for the selected skin, reached through the static instance set in Awake.
 * ChangeSelectedSkin picks a prefab, destroys all existing balls and fills the inactive list with
 * hidden copies; it must run before getABall, which otherwise has no prefab. getABall moves a ball
 * from inactive to active and enables it, or spawns an extra active ball when none are idle.
 * aBallDestroyed moves a ball back only if it is listed as active, so repeated calls for the same
 * ball are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class PBallPool : MonoBehaviour
{
    private GameObject ballPrefab;

    public static PBallPool instance;

    public List<PBall> inactiveBallList;
    public List<PBall> activeBallList;

    /// <summary>
    /// Balls created per skin change; getABall can create more than this.
    /// </summary>
    private int MAX_NUMBER_OF_BALL = 36;

    public List<GameObject> ballPrefabs;

    private void Awake()
    {
        instance = this;

        inactiveBallList = new List<PBall>();
        activeBallList = new List<PBall>();
    }

    public void ChangeSelectedSkin(int index)
    {
        // index must lie within ballPrefabs.
        ballPrefab = ballPrefabs[index];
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
            // Parked far from the scene until launched.
            temp.transform.position = new Vector3(9999, 9999, 0);
            temp.SetActive(false);
            PBall t = temp.GetComponent<PBall>();

            inactiveBallList.Add(t);
        }
    }

    public PBall getABall()
    {
        if (inactiveBallList.Count > 0)
        {
            // Takes from the front while releases append at the back, so the longest-idle ball is
            // reused first.
            PBall temp = inactiveBallList[0];
            inactiveBallList.RemoveAt(0);
            activeBallList.Add(temp);
            temp.gameObject.SetActive(true);
            return temp;
        }
        else
        {
            GameObject tmp = Instantiate(ballPrefab);
            tmp.transform.position = new Vector3(9999, 9999, 0);
            // Active, as a pooled ball is when handed out.
            tmp.SetActive(true);

            PBall t = tmp.GetComponent<PBall>();

            activeBallList.Add(t);

            return t;
        }
    }

    public void aBallDestroyed(PBall b)
    {
        if (activeBallList.Contains(b))
        {
            b.gameObject.SetActive(false);
            activeBallList.Remove(b);
            inactiveBallList.Add(b);
        }
    }

    public void deActiveAllBalls()
    {
        // max caps the iterations at the starting count, ending the loop even if a release does
        // not shrink the list.
        int x = 0, max = activeBallList.Count;

        while (activeBallList.Count > 0 && x < max)
        {
            x++;
            aBallDestroyed(activeBallList[0]);
        }
    }
}
