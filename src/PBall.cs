/*
 * Physics ball that is launched, bounces a few times and hands itself back to PBallPool. GiveForce
 * places and pushes the ball and schedules a timed return. Update watches for y at or below 0.25.
 * Inside a narrow x band it bounces with an upward impulse; outside it, it schedules a return one
 * second later. OnEnable resets the bounce state so a pooled ball can be reused.
 */
using UnityEngine;

public class PBall : MonoBehaviour
{
    private Rigidbody _rigidbody;
    private Vector3 bounceForce;
    private int bounceCount;
    private bool willKill;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        bounceCount = 0;
    }

    public void GiveForce(Vector3 startPosition, Vector3 force, float lifeTime)
    {
        transform.position = startPosition;
        // Awake does not run on an object that has never been active, so the body is fetched on
        // demand.
        if (_rigidbody == null)
        {
            _rigidbody = GetComponent<Rigidbody>();
        }
        _rigidbody.AddForce(force);

        // Kill can fire twice, here and from the edge check; the pool ignores the second call. A
        // Kill left over from the ball's previous life is cancelled first.
        CancelInvoke("Kill");
        Invoke("Kill", lifeTime);
    }

    private void Kill()
    {
        PBallPool.instance.aBallDestroyed(this);
    }

    private void OnEnable()
    {
        bounceCount = 0;
        willKill = false;
    }

    private void OnDisable()
    {
        // Clears velocity so the next launch starts from rest.
        _rigidbody.velocity = Vector3.zero;
    }

    private void Update()
    {
        if (willKill)
        {
            return;
        }

        Vector3 pos = transform.position;

        // Within x of ±0.12 the ball bounces; outside it, it keeps falling and is returned after
        // one second.
        if (pos.y <= 0.25)
        {
            if (pos.x > 0.12f || pos.x < -0.12f)
            {
                // Stops further checks so Kill is scheduled only once.
                willKill = true;
                Invoke("Kill", 1f);
            }
            else
            {
                // Reached at the sixth contact, after five bounces.
                if (bounceCount >= 5)
                {
                    PBallPool.instance.aBallDestroyed(this);
                }

                // Lifts the ball just above the threshold so the next frame does not detect the
                // same contact again.
                transform.position = new Vector3(pos.x, 0.251f, pos.z);
                _rigidbody.AddForce(new Vector3(0, 4, 0), ForceMode.Impulse);
                bounceCount++;
                // Random.Range(1, 3) on ints returns 1 or 2, so on the third bounce a push of 0.75
                // to 1.25 goes left or right with even chance.
                if (bounceCount == 3)
                {
                    int a = Random.Range(1, 3);
                    if (a == 1)
                    {
                        bounceForce = new Vector3(Random.Range(0.75f, 1.25f), 0, 0);
                    }
                    else
                    {
                        bounceForce = new Vector3(-Random.Range(0.75f, 1.25f), 0, 0);
                    }
                    _rigidbody.AddForce(bounceForce, ForceMode.Impulse);
                }
            }
        }
    }
}
