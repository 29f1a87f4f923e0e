/*
 * Recycles ball objects built from the selected skin prefab, moving each one between an inactive
 * list and an active list. Awake creates both lists and publishes the instance, and
 * ChangeSelectedSkin relies on them: it destroys all pooled balls and builds 30 hidden ones from
 * the chosen prefab. getABall serves inactive balls first, and aBallDestroyed hides a ball and
 * returns it to the inactive list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallPool : MonoBehaviour
{
    GameObject ballPrefab;
    public List<Ball> inactiveBallList;
    public List<Ball> activeBallList;
    public static BallPool instance;
    int MAX_NUMBER_OF_BALL = 30;
    public List<GameObject> ballPrefabs;

    void Awake()
    {
        instance = this;
        inactiveBallList = new List<Ball>();
        activeBallList = new List<Ball>();
    }

    public void ChangeSelectedSkin(int index)
    {
        // An index outside ballPrefabs throws here, before any old ball is destroyed.
        ballPrefab = ballPrefabs[index];
        RemoveOldBalls();
        SetupPool();
    }

    private void RemoveOldBalls()
    {
        for (int i = 0; i < inactiveBallList.Count; i++)
            Destroy(inactiveBallList[i].gameObject);
        for (int i = 0; i < activeBallList.Count; i++)
            Destroy(activeBallList[i].gameObject);
        inactiveBallList.Clear();
        activeBallList.Clear();
    }

    private void SetupPool()
    {
        for (int i = 0; i < MAX_NUMBER_OF_BALL; i++)
        {
            GameObject go = Instantiate(ballPrefab);
            // Pooled balls start far off screen and inactive, so the caller of getABall has to
            // position and activate them.
            go.transform.position = new Vector3(9999f, 9999f, 0f);
            go.SetActive(false);
            Ball ball = go.GetComponent<Ball>();
            ball.isMarked = false;
            inactiveBallList.Add(ball);
        }
    }

    public Ball getABall()
    {
        if (inactiveBallList.Count > 0)
        {
            // Balls leave from the front and released balls join the back, so the ball idle
            // longest is reused first.
            Ball ball = inactiveBallList[0];
            inactiveBallList.RemoveAt(0);
            activeBallList.Add(ball);
            return ball;
        }
        // With no inactive ball left, a new one is built the same way and goes straight to the
        // active list, so the pool can grow past 30.
        GameObject go = Instantiate(ballPrefab);
        go.transform.position = new Vector3(9999f, 9999f, 0f);
        go.SetActive(false);
        Ball ball2 = go.GetComponent<Ball>();
        ball2.isMarked = false;
        activeBallList.Add(ball2);
        return ball2;
    }

    public void aBallDestroyed(Ball b)
    {
        // A ball not in the active list, such as one already released, is ignored.
        if (activeBallList.Contains(b))
        {
            b.gameObject.SetActive(false);
            activeBallList.Remove(b);
            inactiveBallList.Add(b);

        }
    }

    /// <summary>
    /// The counter caps the loop at the number of balls active when it starts. That guard ends the
    /// loop even if a release fails to shrink the active list.
    /// </summary>
    public void deActiveAllBalls()
    {
        int count = 0, max = activeBallList.Count;
        while (activeBallList.Count > 0 && count < max)
        {
            count++;
            aBallDestroyed(activeBallList[0]);
        }
    }
}
