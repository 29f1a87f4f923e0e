/*
 * Moves a pooled ball along +z at 15 units per second each time MyUpdate is called. When the next
 * step would cross the current block controller's explosion plane, GameManager resolves the hit
 * and the ball goes back to the paint pool or the normal pool. setBallSkin resets the ball's state
 * and colour for reuse.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    [HideInInspector]
    public bool isMarked;
    float lifeTimer = 3;
    bool hasDestroyedABlock;

    bool hasTouchedGameOverControl;
    int bounceCount;
    bool isHitSomething;
    public Color ballColor = Color.white;
    [HideInInspector]
    public Rigidbody _rigidbody;
    Transform _transform;

    public void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _transform = GetComponent<Transform>();
    }

    public void setBallSkin()
    {
        hasTouchedGameOverControl = false;
        hasDestroyedABlock = false;
        isMarked = false;
        bounceCount = 0;
        lifeTimer = 3;

        ballColor = GameManager.instance.getBallColor();
        GetComponent<MeshRenderer>().material.color = ballColor;
    }

    public void MyUpdate()
    {
        if (isHitSomething)
        {
            return;
        }

        var seconds = Time.deltaTime;
        var position = _transform.position;
        var nextPos = position + new Vector3(0, 0, Time.deltaTime * 15f);
        var stepDistance = seconds * 15f;

        // Without a current block controller the ball does not move this frame.
        if (GameManager.instance.getCurrentBlockController() == null)
        {
            return;
        }
        float explosionZPos = GameManager.instance.getCurrentBlockController().explosionPosition.position.z;
        float distanceToExplosionPointFromBallPos = explosionZPos - position.z;
        if (nextPos.z >= explosionZPos)
        {
            // This is the share of the frame needed to reach the plane. With the plane at z 10,
            // the ball at 9.7 and a 0.04 s frame, the step is 0.6, so the time is 0.3 / 0.6 × 0.04
            // = 0.02 s.
            float timeToExplosionPlane = (distanceToExplosionPointFromBallPos / stepDistance) * seconds;
            GameManager.instance.CheckForCollision(timeToExplosionPlane, this, nextPos);

            if (GameManager.PaintMode)
            {
                PaintBallPool.instance.aBallDestroyed(this);

            }
            else
            {
                BallPool.instance.aBallDestroyed(this);
            }
        }

        _transform.position = nextPos;
    }
}
