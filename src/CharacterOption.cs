/*
 * Drives a character's Animator through idle, fire and fly with triggers and tracks the current
 * state in animState, so a repeated request does not fire its trigger again. Each state can be
 * switched off with its using flag. When angleChangeOnFire is set, the local rotation is swapped
 * to the matching stored angle. Every Play method first resumes a paused animator at speed 1.
 */
using UnityEngine;

public class CharacterOption : MonoBehaviour
{
    public float ballYforceMin;
    public float firePosY = 0.95f;
    public float ballYforceMax = 1f;

    public Vector3 cameraPosition = new Vector3(0f, 1f, -0.75f);
    public Vector3 cameraRotation = new Vector3(270f, 0f, 0f);

    public CharacterAnimState animState;

    public bool usingIdleAnim = false;
    public bool usingFireAnim = false;
    public bool usingFlyAnim = false;

    public Animator animator;

    public bool angleChangeOnFire;
    public Vector3 fireEularAngle;
    public Vector3 flyEularAngle;
    public Vector3 idleEularAngle;
   
    // Use this for initialization
    void Start()
    {
        if (usingIdleAnim)
        {
            if (angleChangeOnFire)
            {
                transform.localEulerAngles = idleEularAngle;
            }
            animator.SetTrigger("idle");
            animState = CharacterAnimState.idle;
        }
    }

    public void PlayIdleAnim()
    {
        if (animator.speed == 0f)
            animator.speed = 1f;
        if (!usingIdleAnim || animState == CharacterAnimState.idle) return;
        if (angleChangeOnFire)
        {
            transform.localEulerAngles = idleEularAngle;
        }
        animator.SetTrigger("idle");
        animState = CharacterAnimState.idle;
    }

    /// <summary>
    /// A disabled fire animation, or a fire request while already firing, pauses the animator at
    /// speed 0; the next Play call resumes it.
    /// </summary>
    public void PlayFireAnim()
    {
        if (animator.speed == 0f)
            animator.speed = 1f;
        if (!usingFireAnim || animState == CharacterAnimState.fire)
        {
            animator.speed = 0f;
            return;
        }
        if (angleChangeOnFire)
        {
            transform.localEulerAngles = fireEularAngle;
        }
        animator.SetTrigger("fire");
        animState = CharacterAnimState.fire;
    }

    /// <summary>
    /// When fly is disabled or already playing, the fly angle is still applied, and a character
    /// left in fire drops back to idle instead of triggering fly.
    /// </summary>
    public void PlayFlyAnim()
    {
        if (animator.speed == 0f)
            animator.speed = 1f;
        if (!usingFlyAnim || animState == CharacterAnimState.fly)
        {
            if (angleChangeOnFire)
            {
                transform.localEulerAngles = flyEularAngle;
            }

            if(animState == CharacterAnimState.fire)
                PlayIdleAnim();
            return;
        }
        if (angleChangeOnFire)
        {
            transform.localEulerAngles = flyEularAngle;
        }
        animator.SetTrigger("fly");
        animState = CharacterAnimState.fly;
    }
    
}
