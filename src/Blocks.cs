/*
 * Drives one circular block made of child slices. It places the block when it is spawned and spins
 * it in one of two ways. Either MyUpdate adds speed or speedValue each frame, with DOTween
 * sequences shaping speedValue, or StartRotationForCiftEngel starts looping DOLocalRotate tweens.
 * aPartIsDestroyed handles each hit: it lowers remainingLife, hides or paints a slice through
 * TimeFillTrigger, and tells GameManager when a stage or bonus stage ends. startFanning reveals
 * the slices one at a time, then resumes rotation and sets the game state so shooting can start.
 * isCw, partCount and remainingLife are shared between rotation and hit handling, and partCount
 * and remainingLife are assigned from outside.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Blocks : MonoBehaviour {

    /// <summary>
    /// Supplies mapLevelImitatorMaterial and currentStation to every StartFill call, so it must be
    /// assigned before any paint-mode hit.
    /// </summary>
    public BlockController blockController;

    /// <summary>
    /// Cached in Awake and fetched again in both start methods; MyUpdate does nothing while it is
    /// null.
    /// </summary>
    private Transform _transform;

    /// <summary>
    /// Set by StartRotation only when the speed is non-zero; while it is false, each hit turns the
    /// block by one slice step instead.
    /// </summary>
    [HideInInspector] public bool canRotate = false;

    /// <summary>
    /// Signed degrees per second, with the sign taken from isCw; MyUpdate applies it directly for
    /// ROTATE_90_PLUS_180 and applies speedValue for every other type.
    /// </summary>
    public float speed = 0;
    private MovementType movementType;

    public float toTurnDegree = 0;

    private float tweenValue = 0;

    /// <summary>
    /// Only the sequence lambdas in StartRotation and doNotMove write this, so it follows whichever
    /// sequence is currently playing.
    /// </summary>
    public float speedValue = 0;

    /// <summary>
    /// After either setter runs, only one of stageInfo and bonusStageInfo is non-null; stageInfo
    /// gives the slices to keep closed, and bonusStageInfo gives the diamond count.
    /// </summary>
    private StageInfo stageInfo;
    private BonusStageInfo bonusStageInfo;

    public Texture fillAnimationTextureGrayScale;

    /// <summary>
    /// Serialized start position and scale; SetTransformPositionAndScaleAfterInstantiate picks
    /// between the normal-level and map-level pairs.
    /// </summary>
    [SerializeField] private BlockStartTransformInfo startTransformInfoForNormalLevel;
    [SerializeField] private BlockStartTransformInfo startTransformInfoForMapLevel;
    
    private float MAX_ROTATION_SPEED = 120;
    /// <summary>
    /// 360 / 10 gives 36 slices, so fanning reads child indices 0 to 35, and every hit-driven turn
    /// moves in steps of 10 degrees.
    /// </summary>
    private float oneSliceDegree = 10;
    /// <summary>
    /// 1/48 s (about 0.021 s) between slices in normal fanning; the bonus value below is 1/24 s
    /// (about 0.042 s).
    /// </summary>
    private float FANNING_ONE_PART_COMPLETE_SECONDS = ((1.0f / 24) / 2);
    private float BONUS_FANNING_ONE_PART_COMPLETE_SECONDS = ((1.0f / 24));
    /// <summary>
    /// The bonus and map fanning scale-up overshoot takes 0.35 s and the settle takes 0.1 s, so
    /// each slice finishes 0.45 s after it starts.
    /// </summary>
    private float scale_up_seconds = ((7.0f / 20));
    private float scale_down_seconds = ((1.0f / 10));

    /// <summary>
    /// Holds the speed-shaping sequence from StartRotation so that doNotMove can kill it.
    /// </summary>
    private Sequence mySequence;

    /// <summary>
    /// remainingLife counts the slices not yet hit; partCount - remainingLife is the number of hits
    /// so far and picks the next slice. Reaching 0 ends the stage.
    /// </summary>
    [HideInInspector] public int remainingLife = 0;
    [HideInInspector] public int partCount = 0;
    [HideInInspector] public int destroyedDiamondCount = 0;

    /// <summary>
    /// MyUpdate spins only while both this and canRotate are true; StopRotation and
    /// continueRotation toggle this without touching canRotate.
    /// </summary>
    private bool continueItsRotationInUpdateMethod = false;

    /// <summary>
    /// Either +1 or -1, picked at random in StartRotationForCiftEngel and multiplied into every
    /// angle of the tween methods.
    /// </summary>
    private int rotateDir;
    /// <summary>
    /// Length of one tween leg: the caller's duration times a mode multiplier, times a per-type
    /// factor.
    /// </summary>
    private float duration = 0f;

    /// <summary>
    /// Gives speed its sign and decides whether hits walk the slices upward from child 0 or
    /// downward from the last child.
    /// </summary>
    [HideInInspector] public bool isCw = true;
    
    /// <summary>
    /// Child index of the most recent accepted hit; setStageInfo resets it to -1.
    /// </summary>
    public int lastChildIndex;

    private void Awake () {
        _transform = GetComponent<Transform> ();
    }

    /// <summary>
    /// Chooses the serialized start pose for map or normal levels and stores the controller that
    /// later fill calls rely on.
    /// </summary>
    public void SetTransformPositionAndScaleAfterInstantiate(bool isMapLevel,BlockController _blockController)
    {
        if(isMapLevel)
        {
            transform.localPosition = startTransformInfoForMapLevel.startLocalPos;
            transform.localScale = startTransformInfoForMapLevel.startLocalScale;
        }
        else
        {
            transform.localPosition = startTransformInfoForNormalLevel.startLocalPos;
            transform.localScale = startTransformInfoForNormalLevel.startLocalScale;
        }
        blockController = _blockController;
    }
    
    /// <summary>
    /// Resets the per-stage counters and clears bonusStageInfo, so only this stage's data can be
    /// read.
    /// </summary>
    public void setStageInfo(StageInfo stageInfo)
    {
        lastChildIndex = -1;
        destroyedDiamondCount = 0;
        bonusStageInfo = null;
        this.stageInfo = stageInfo;
    }

    public void setBonusStageInfo(BonusStageInfo bonusStageInfo)
    {
        destroyedDiamondCount = 0;
        stageInfo = null;
        this.bonusStageInfo = bonusStageInfo;
    }
    
    /// <summary>
    /// Returns the degrees speed would add over dt, for example speed -60 with dt 0.5 gives -30. In
    /// level system 20 outside bonus mode it returns 0, like MyUpdate, although MyUpdate also
    /// allows SPECIAL_MODE.
    /// </summary>
    public float AddedValue(float dt)
    {
        if (LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX == 20 && !GameManager.instance.isInBonusMode()) return 0;

        return speed * dt;
    }

    /// <summary>
    /// Per-frame spin that must be called from outside, since this class defines no Update. Each
    /// call adds rate × deltaTime to z, for example -60 × 0.02 = -1.2 degrees.
    /// </summary>
    public void MyUpdate()
    {
        if (canRotate && continueItsRotationInUpdateMethod)
        {
            if (_transform != null)
            {
                // In level system 20 the per-frame spin runs only in bonus or special mode; there
                // StopRotation and continueRotation pause and resume the transform's tweens
                // instead.
                if (LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX != 20 || GameManager.instance.isInBonusMode() || GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
                {
                    if(movementType == MovementType.ROTATE_90_PLUS_180)
                    {
                        _transform.eulerAngles += new Vector3(0, 0, speed * Time.deltaTime);
                    }
                    else
                    {
                        _transform.eulerAngles += new Vector3(0, 0, speedValue * Time.deltaTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops the per-frame spin and the speed sequence, zeroes both speeds and resets the direction
    /// to clockwise. Tweens started by StartRotationForCiftEngel are left running.
    /// </summary>
    public void doNotMove()
    {
        canRotate = false;
        continueItsRotationInUpdateMethod = false;
        mySequence.Kill();
        speed = 0;
        speedValue = 0;
        isCw = true;
    }

    /// <summary>
    /// Sets the speed and movement type, then builds a looping DOTween sequence that varies
    /// speedValue for the six movement types handled below. In each sequence a tween from a value
    /// to the same value holds speedValue constant for a timed interval.
    /// </summary>
    public void StartRotation(float speed,MovementType movementType,float toTurnDegree = 0)
    {
        _transform = GetComponent<Transform>();
        
        this.movementType = movementType;
        this.toTurnDegree = toTurnDegree;
        
        // The caller's sign is dropped and isCw decides it: speed -90 with isCw true becomes 90.
        // So setCw has to run before this method.
        speed = Mathf.Abs(speed) * (isCw ? 1:-1);
        this.speed = speed;

        canRotate = speed != 0;
        continueItsRotationInUpdateMethod = true;

        this.gameObject.SetActive (true);

        if(movementType == MovementType.ROTATE_90_PLUS_180)
        {

            mySequence = DOTween.Sequence();

            // Seconds for a full turn at the given speed; for example speed 60 gives 6 s. Each
            // segment below is a fraction of this minus a fixed ramp allowance.
            float divider = 360 / Mathf.Abs(speed);


            // With speed 60 the segments are: hold 0.1 s, slow to 0 over 1.4 s, speed back up over
            // 0.8 s, hold 1.1 s. Yoyo loops play the sequence backwards on alternate passes.
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 12 - 0.4f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, 0, 1.4f).SetEase(Ease.Linear));

            mySequence.Append(DOTween.To(x => speedValue = x, 0, speed, 0.8f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 4 - 0.4f).SetEase(Ease.Linear));

            mySequence.SetLoops(-1,LoopType.Yoyo);

        }
        
        if(movementType == MovementType.ROTATE_270_MINUS_90)
        {

            mySequence = DOTween.Sequence();

            float divider = 360 / Mathf.Abs(speed);


            // A linear ramp of t seconds covers speed × t / 2 degrees. So hold plus slowdown turns
            // speed × divider / 3 = 120 degrees forward, and the reverse ramp plus hold turns 30
            // degrees back.
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 3 - 0.2f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, 0, 0.4f).SetEase(Ease.Linear));

            mySequence.Append(DOTween.To(x => speedValue = x, 0, -speed, 1.6f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, -speed, -speed, divider / 12 - 0.8f).SetEase(Ease.Linear));

            mySequence.SetLoops(-1,LoopType.Yoyo);

        }
        
        if(movementType == MovementType.SLOW_DOWN_RETURN_BACK_AT_180)
        {

            mySequence = DOTween.Sequence();

            float divider = 360 / Mathf.Abs(speed);


            // The 0.4 s cut from each hold equals half of the 0.8 s ramp, so hold plus ramp turns
            // exactly speed × divider / 4 = 90 degrees each way. For speed 90: hold 0.6 s (54
            // degrees), then ramp 0.8 s (36 degrees).
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 4 - 0.4f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, 0, 0.8f).SetEase(Ease.Linear));

            mySequence.Append(DOTween.To(x => speedValue = x, 0, -speed, 0.8f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, -speed, -speed, divider / 4 - 0.4f).SetEase(Ease.Linear));

            mySequence.SetLoops(-1,LoopType.Yoyo);

        }

        if(movementType == MovementType.SLOW_DOWN_RETURN_BACK_AT_360)
        {

            mySequence = DOTween.Sequence();

            float divider = 360 / Mathf.Abs(speed);


            // Same layout as above with divider / 2: the block turns 180 degrees forward, slows,
            // then turns 180 degrees back.
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 2 - 0.4f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, 0, 0.8f).SetEase(Ease.Linear));

            mySequence.Append(DOTween.To(x => speedValue = x, 0, -speed, 0.8f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, -speed, -speed, divider / 2 - 0.4f).SetEase(Ease.Linear));

            mySequence.SetLoops(-1,LoopType.Yoyo);

        }else if(movementType == MovementType.SLOW_DOWN_CONTINUE_ROTATE_AT_180)
        {
            mySequence = DOTween.Sequence();

            float divider = 360 / Mathf.Abs(speed);


            // Both ramps keep the same sign, so the block slows to a stop and speeds up again in
            // the same direction. Each hold-plus-ramp half still turns 90 degrees, because 0.6 s
            // is half of 1.2 s.
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider /4 - 0.6f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, 0, 1.2f).SetEase(Ease.Linear));

            mySequence.Append(DOTween.To(x => speedValue = x, 0, speed, 1.2f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 4 - 0.6f).SetEase(Ease.Linear));

            mySequence.SetLoops(-1,LoopType.Yoyo);
        }else if(movementType == MovementType.SLOW_DOWN_CONTINUE_ROTATE_AT_360)
        {
            mySequence = DOTween.Sequence();

            float divider = 360 / Mathf.Abs(speed);


            // Same as above with divider / 2: two 180-degree halves with a pause in between,
            // making 360 degrees per pass.
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider /2 - 0.6f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, 0, 1.2f).SetEase(Ease.Linear));

            mySequence.Append(DOTween.To(x => speedValue = x, 0, speed, 1.2f).SetEase(Ease.Linear));
            mySequence.Append(DOTween.To(x => speedValue = x, speed, speed, divider / 2 - 0.6f).SetEase(Ease.Linear));

            mySequence.SetLoops(-1,LoopType.Yoyo);
        }

    }

    /// <summary>
    /// Restarts the block at z = -90 with a random direction and begins the tween pattern chosen by
    /// type. Example: _duration 2 outside normal mode becomes 2.2, and Rotation720WithYoyo then
    /// gives 2.2 × 3.2 = 7.04 s per leg. A type not listed in the switch starts no tween.
    /// </summary>
    public void StartRotationForCiftEngel(MovementType type, float _duration)
    {
        if (LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX == 20)
        {
            // Only in level system 20 are earlier tweens on this transform killed before new ones
            // start.
            transform.DOKill();
        }
        //random rotate direction
        
        float doubleDurationMultiplier = 1.1f;
        
        // The tween methods aim at the current angle plus a delta, so this sets the base. Unity
        // then reads -90 back as 270, so a +360 target of 630 with FastBeyond360 still makes one
        // full turn.
        transform.localEulerAngles = new Vector3(0,0,-90);
        
        rotateDir = UnityEngine.Random.Range(0, 2) != 0 ? -1 : 1;
        
        // The caller's duration is scaled by the GameManager multiplier in normal mode and by 1.1
        // in every other mode, before the per-type factor applies.
        if(GameManager.instance.gameMode == GameMode.NORMAL_MODE)
        {
            _duration *= GameManager.DoubleObstacleDurationMultiplier;
        }
        else
        {
            _duration *= doubleDurationMultiplier;
        }
        
        Debug.Log("_duration : " + _duration);
        
        switch (type)
        {
            case MovementType.FullRotation:
                duration = _duration;
                FullRotation();
                break;
            case MovementType.FullRotationWithYoyo:
                duration = _duration * 1.5f;
                FullRotationWithYoyo();
                break;
            case MovementType.Rotation720WithYoyo:
                duration = _duration * 3.2f;
                Rotation720WithYoyo();
                break;
            case MovementType.Rotation270WithIncremental:
                duration = _duration * 0.81f;
                Rotation270WithIncremental();
                break;
            case MovementType.Rotation90WithIncremental:
                duration = _duration * 0.32f;
                Rotation90WithIncremental();
                break;
            case MovementType.Rotation180WithIncremental:
                duration = _duration * 0.64f;
                Rotation180WithIncremental();
                break;
            case MovementType.FullRotationWithIncremental:
                duration = _duration * 1.22f;
                FullRotationWithIncremental();
                break;
            case MovementType.Rotation720WithIncremental:
                duration = _duration * 2.25f;
                Rotation720WithIncremental();
                break;
            case MovementType.Rotation180_Rotation90:
                duration = _duration * 0.7f;
                Rotation180_Rotation90();
                break;
            case MovementType.Rotation90_Rotation180:
                duration = _duration * 0.64f;
                Rotation90_Rotation180();
                break;
            case MovementType.Rotation360_Rotation180:
                duration = _duration * 1.25f;
                Rotation360_Rotation180();
                break;
            case MovementType.Rotation360_Rotation180_V2:
                duration = _duration * 1.25f;
                Rotation360_Rotation180_V2();
                break;
            case MovementType.Rotation180_Rotation90_V2:
                duration = _duration * 0.64f;
                Rotation180_Rotation90_V2();
                break;
            case MovementType.Rotation360_Rotation360:
                duration = _duration * 1.25f;
                Rotation360_Rotation360();
                break;
            case MovementType.Rotation90_Rotation450:
                duration = _duration * 1.25f;
                Rotation90_Rotation450();
                break;
        }
        _transform = GetComponent<Transform>();
        _transform.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Linear full turns that restart endlessly; each restart lands on the same orientation, so the
    /// spin looks continuous.
    /// </summary>
    public void FullRotation()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 360 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }

    /// <summary>
    /// Eases through one full turn and then back along the same path, repeating without end.
    /// </summary>
    public void FullRotationWithYoyo()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 360 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Like FullRotationWithYoyo but two turns each way.
    /// </summary>
    public void Rotation720WithYoyo()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 720 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Incremental loops add the same 270-degree step from wherever the last loop ended. Each step
    /// eases in and out, so the block pauses briefly at every stop.
    /// </summary>
    public void Rotation270WithIncremental()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 270 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Incremental);
    }

    public void Rotation90WithIncremental()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 90 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Incremental);
    }
    
    public void Rotation180WithIncremental()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 180 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Incremental);
    }
    
    public void FullRotationWithIncremental()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 360 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Incremental);
    }
    
    public void Rotation720WithIncremental()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 720 * rotateDir), duration,RotateMode.FastBeyond360).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Incremental);
    }
    
    /// <summary>
    /// Turns +180 over duration, then -90 over duration / 1.8, then calls itself again from the new
    /// angle, for a net +90 per cycle. For example, duration 1.8 makes the back step take 1 s.
    /// </summary>
    public void Rotation180_Rotation90()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 180 * rotateDir), duration, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 0, 90 * rotateDir), duration / 1.8f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation180_Rotation90);
            });
    }
    
    /// <summary>
    /// The first tween goes +90 and back through two yoyo loops, and its OnComplete fires only
    /// after both. Then +180 follows and the pattern repeats, for a net +180 per cycle.
    /// </summary>
    public void Rotation90_Rotation180()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 90 * rotateDir), duration / 1.8f, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 180 * rotateDir), duration, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation90_Rotation180);
            }).SetLoops(2, LoopType.Yoyo);
    }
    
    /// <summary>
    /// Turns +360, then -180 over duration / 1.8, then repeats: a net +180 per cycle.
    /// </summary>
    public void Rotation360_Rotation180()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 360 * rotateDir), duration, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 0, 180 * rotateDir), duration / 1.8f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation360_Rotation180);
            });
    }
    
    /// <summary>
    /// Same steps and timing as Rotation360_Rotation180, re-entering itself.
    /// </summary>
    public void Rotation360_Rotation180_V2()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 360 * rotateDir), duration, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 0, 180 * rotateDir), duration / 1.8f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation360_Rotation180_V2);
            });
    }
    
    /// <summary>
    /// Same steps and timing as Rotation180_Rotation90, re-entering itself.
    /// </summary>
    public void Rotation180_Rotation90_V2()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 180 * rotateDir), duration, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 0, 90 * rotateDir), duration / 1.8f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation180_Rotation90_V2);
            });
    }
    
    /// <summary>
    /// Turns +360, then -360 over the same duration, so every cycle returns to its starting
    /// orientation.
    /// </summary>
    public void Rotation360_Rotation360()
    {
        transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 360 * rotateDir), duration, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 0, 360 * rotateDir), duration, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation360_Rotation360);
            });
    }
    
    /// <summary>
    /// Steps back 90 over duration / 1.8, then forward 450 over duration: a net +360 per cycle.
    /// </summary>
    public void Rotation90_Rotation450()
    {
        transform.DOLocalRotate(transform.localEulerAngles - new Vector3(0, 0, 90 * rotateDir), duration / 1.8f, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutSine).OnComplete(() =>
            {
                transform.DOLocalRotate(transform.localEulerAngles + new Vector3(0, 0, 450 * rotateDir), duration, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                    .OnComplete(Rotation90_Rotation450);
            });
    }

    /// <summary>
    /// Halts the per-frame spin; in level system 20 it also pauses every tween on this transform.
    /// </summary>
    public void StopRotation()
    {
        if (LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX == 20)
        {
            transform.DOPause();
        }

        continueItsRotationInUpdateMethod = false;
    }

    /// <summary>
    /// Reverses StopRotation. Fanning also calls this once its last slice appears.
    /// </summary>
    public void continueRotation()
    {
        if (LevelManager.instance.SELECTED_LEVEL_SYSTEM_INDEX == 20)
        {
            transform.DOPlay();
        }

        continueItsRotationInUpdateMethod = true;
    }

    public void setCw(bool state)
    {
        isCw = state;
    }

    /// <summary>
    /// Handles one ball hitting the block, and is ignored unless the game state is INGAME. The
    /// score goes up before the painted-slice checks below, so a hit later rejected as already
    /// painted still adds score.
    /// </summary>
    public void aPartIsDestroyed(Color ballColor, float yPos,GameObject innerRotatingCircleHitGameObject = null,int childIndex = -1)
    {
       if(GameManager.instance.gameState != GameState.INGAME)
       {
           return;
       }
       lastChildIndex = childIndex;
       GameManager.instance.incrementScore(this,yPos);
        if (GameManager.instance.isInBonusMode())
        {
            // In bonus mode a hit counts only if the hit object exists and is active. In paint
            // mode the hit slice must also not be painted yet, or the method returns without using
            // a life.
            if (remainingLife == 0) return;
            var timeFillTrigger = innerRotatingCircleHitGameObject != null ? innerRotatingCircleHitGameObject.GetComponent<TimeFillTrigger>() : null;

            if (innerRotatingCircleHitGameObject != null && innerRotatingCircleHitGameObject.activeInHierarchy)
            {
                // The (A && B) || !A form reads timeFillTrigger only while PaintMode is on; with
                // paint off the hit object needs no TimeFillTrigger.
                if((GameManager.PaintMode && !timeFillTrigger.isPartPainted()) || !GameManager.PaintMode)
                {
                    // An active first child on the hit slice is counted as a diamond. It is
                    // collected once: it is hidden and bonusMultiplier coins are earned.
                    if (innerRotatingCircleHitGameObject.transform.GetChild(0).gameObject.activeInHierarchy)
                    {
                        //Bonus diamond found
                        this.destroyedDiamondCount++;
                        CoinCollectAnimationController.instance.PlayCoinCollectAnim(innerRotatingCircleHitGameObject.transform.GetChild(0).gameObject);
                        innerRotatingCircleHitGameObject.transform.GetChild(0).gameObject.SetActive(false);
                        MarketManager.instance.earnCoin(GameManager.instance.bonusMultiplier);
                    }
                    remainingLife--;
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // The block's first child is used only as the position of the splash particle.
            Transform gameObjectToBeColored = transform.GetChild(0);

            if (GameManager.PaintMode)
            {
                timeFillTrigger.StartFill(0, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                if (GameManager.PaintMode && FirebaseController.AnimatePainting)
                {
                    // Squash effect: y scale ×1.1 over 0.4 s and back, while moving up 0.1 and
                    // +0.2 in z over 0.3 s and back.
                    innerRotatingCircleHitGameObject.transform.DOScale(new Vector3(innerRotatingCircleHitGameObject.transform.localScale.x,
                        innerRotatingCircleHitGameObject.transform.localScale.y * 1.1f,
                        innerRotatingCircleHitGameObject.transform.localScale.z), 0.4f).SetLoops(2, LoopType.Yoyo);
                    innerRotatingCircleHitGameObject.transform.DOMove(innerRotatingCircleHitGameObject.transform.position +
                                                         new Vector3(0, 0.1f, 0.2f), 0.3f).SetLoops(2, LoopType.Yoyo);
                }
                SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,ballColor);
            }
            else
            {
                innerRotatingCircleHitGameObject.SetActive(false);
            }

            // The bonus round ends when lives run out or every listed diamond is collected. The
            // reward is diamonds × multiplier, for example 3 × 2 = 6.
            if (remainingLife == 0)
            {
                GameManager.instance.bonusLevelCompleted(destroyedDiamondCount * GameManager.instance.bonusMultiplier);
            }else if (destroyedDiamondCount == bonusStageInfo.diamondIndexes.Count)
            {
                GameManager.instance.bonusLevelCompleted(destroyedDiamondCount * GameManager.instance.bonusMultiplier);
            }
            return;
        }

        if (isCw)
        {
            // Clockwise hits walk upward through the children: with partCount 36 the first hit
            // takes child 0 and the next takes child 1. In special mode the object actually hit is
            // used instead.
            Transform gameObjectToBeColored = transform.GetChild(partCount - remainingLife);
            if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE && innerRotatingCircleHitGameObject != null) 
                gameObjectToBeColored = innerRotatingCircleHitGameObject.transform;

            if (!GameManager.PaintMode)
            {

                gameObjectToBeColored.gameObject.SetActive(false);

                if (canRotate == false)
                {
                    // With no continuous spin, each hit turns the block to -(10 + hits so far ×
                    // 10), for example -10 then -20. The turn takes the player's interval between
                    // balls.
                    _transform.DORotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y , -oneSliceDegree - (partCount - remainingLife) * oneSliceDegree), Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL);
                }

                remainingLife--;
            }
            else
            {
                TimeFillTrigger timeFilltrigger = gameObjectToBeColored.GetComponent<TimeFillTrigger>();
                
                // Hitting a slice that is already painted changes nothing and uses no life.
                if (timeFilltrigger.isPartPainted())
                { 
                    return;
                }
                
                if (GameManager.instance.isInMapMode()) // map mode
                {
                    timeFilltrigger.StartFill(partCount - remainingLife, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                    SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,ballColor);
                }
                else
                {
                    // Outside map mode, a given childIndex replaces the count-based index for the
                    // fill, and the splash takes the slice material's _FillColor instead of the
                    // ball colour.
                    timeFilltrigger.StartFill(childIndex == -1 ? partCount - remainingLife : childIndex, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                    SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,gameObjectToBeColored.GetComponent<MeshRenderer>().material.GetColor("_FillColor"));
                }
                
                if (GameManager.PaintMode && FirebaseController.AnimatePainting)
                {
                    gameObjectToBeColored.DOScale(new Vector3(gameObjectToBeColored.localScale.x,
                        gameObjectToBeColored.localScale.y * 1.1f,
                        gameObjectToBeColored.localScale.z), 0.4f).SetLoops(2, LoopType.Yoyo);
                    gameObjectToBeColored.DOMove(gameObjectToBeColored.position +
                                                 new Vector3(0, 0.1f, 0.2f), 0.3f).SetLoops(2, LoopType.Yoyo);
                }
                
                if (canRotate == false)
                {
                    _transform.DORotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y , -oneSliceDegree - (partCount - remainingLife) * oneSliceDegree), Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL);
                }

                remainingLife--;
            }
        } 
        else
        {

            // Counterclockwise hits start at child 0, then walk down from the end. With partCount
            // 36, remainingLife 36 hides child 0, then 35 hides child 35, then 34 hides child 34.
            if (!GameManager.PaintMode)
            {
                if (GameManager.instance.gameMode == GameMode.SPECIAL_MODE && innerRotatingCircleHitGameObject != null)
                    innerRotatingCircleHitGameObject.SetActive(false);
                else if (remainingLife == partCount)
                    _transform.GetChild(0).gameObject.SetActive(false);
                else
                    _transform.GetChild(remainingLife).gameObject.SetActive(false);

                if (canRotate == false)
                {
                    // The mirror of the clockwise step: the target is +(10 + hits so far × 10)
                    // degrees.
                    _transform.DORotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y , oneSliceDegree + (partCount - remainingLife) * oneSliceDegree),Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL);
                }

                remainingLife--;
            }
            else
            {
                Transform gameObjectToBeColored = null;
                
                // Paint-mode counterclockwise picks the slice the same way as above, then uses the
                // same painted check, fill, splash and squash as the clockwise path.
                if (remainingLife == partCount)
                {
                    gameObjectToBeColored = _transform.GetChild(0);
                    if(GameManager.instance.gameMode == GameMode.SPECIAL_MODE && innerRotatingCircleHitGameObject != null) 
                        gameObjectToBeColored = innerRotatingCircleHitGameObject.transform;
                    
                    TimeFillTrigger timeFilltrigger = gameObjectToBeColored.GetComponent<TimeFillTrigger>();
                
                    if (timeFilltrigger.isPartPainted()){ return; }

                    if (GameManager.instance.isInMapMode()) // map mode
                    {
                        timeFilltrigger.StartFill(0, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                        SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,ballColor);
                    }
                    else
                    {
                        timeFilltrigger.StartFill(childIndex == -1 ? 0 : childIndex, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                        SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,gameObjectToBeColored.GetComponent<MeshRenderer>().material.GetColor("_FillColor"));
                    }
                    if (GameManager.PaintMode && FirebaseController.AnimatePainting)
                    {
                        gameObjectToBeColored.DOScale(new Vector3(gameObjectToBeColored.localScale.x,
                            gameObjectToBeColored.localScale.y * 1.1f,
                            gameObjectToBeColored.localScale.z), 0.4f).SetLoops(2, LoopType.Yoyo);
                        gameObjectToBeColored.DOMove(gameObjectToBeColored.position +
                                                     new Vector3(0, 0.1f, 0.2f), 0.3f).SetLoops(2, LoopType.Yoyo);
                    }
                }
                else
                {
                    gameObjectToBeColored = _transform.GetChild(remainingLife);
                    if(GameManager.instance.gameMode == GameMode.SPECIAL_MODE && innerRotatingCircleHitGameObject != null) 
                        gameObjectToBeColored = innerRotatingCircleHitGameObject.transform;
                    
                    TimeFillTrigger timeFilltrigger = gameObjectToBeColored.GetComponent<TimeFillTrigger>();
                    
                    if (timeFilltrigger.isPartPainted()){ return; }

                    if (GameManager.instance.isInMapMode()) // map mode
                    {
                        timeFilltrigger.StartFill(remainingLife, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                        SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,ballColor);
                    }
                    else
                    {
                        timeFilltrigger.StartFill(childIndex == -1 ? remainingLife : childIndex, blockController.mapLevelImitatorMaterial,blockController.currentStation,null,true);
                        SplashParticleManager.instance.PlaySplashParticle(gameObjectToBeColored,gameObjectToBeColored.GetComponent<MeshRenderer>().material.GetColor("_FillColor"));
                    }
                    if (GameManager.PaintMode && FirebaseController.AnimatePainting)
                    {
                        gameObjectToBeColored.DOScale(new Vector3(gameObjectToBeColored.localScale.x,
                            gameObjectToBeColored.localScale.y * 1.1f,
                            gameObjectToBeColored.localScale.z), 0.4f).SetLoops(2, LoopType.Yoyo);
                        gameObjectToBeColored.DOMove(gameObjectToBeColored.position +
                                                     new Vector3(0, 0.1f, 0.2f), 0.3f).SetLoops(2, LoopType.Yoyo);
                    }
                }
                
                if (canRotate == false)
                {
                    _transform.DORotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y , oneSliceDegree + (partCount - remainingLife) * oneSliceDegree),Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL);
                }

                remainingLife--;
            }

        }

        // Only non-bonus hits reach here, since the bonus path returns earlier. The stage
        // completes as soon as the last life is used.
        if (remainingLife == 0)
        {
            // stage is over
            GameManager.instance.stageCompleted(false);
        }

    }

    /// <summary>
    /// Sets the same target angle a hit would set, using the given count. For example, partCount
    /// 36, remainingLife 33 and clockwise gives -10 - 30 = -40.
    /// </summary>
    public void RotateCircle(int remainingLife)
    {
        if (isCw)
        {
            _transform.DORotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, -oneSliceDegree - (partCount - remainingLife) * oneSliceDegree), Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL);
        }
        else
        {
            _transform.DORotate(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, oneSliceDegree + (partCount - remainingLife) * oneSliceDegree), Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL);
        }
    }

    /// <summary>
    /// Stopping by name first means a repeated call restarts the reveal instead of running two at
    /// once.
    /// </summary>
    public void startFanning()
    {
        StopCoroutine("startFanningThread");
        StartCoroutine("startFanningThread");
    }

   /// <summary>
   /// Shows the 36 slices one by one in a random direction. When the last slice has appeared it
   /// resumes rotation, then sets READY_FOR_SHOOT for stage 0 in normal mode and INGAME otherwise.
   /// </summary>
   IEnumerator startFanningThread ()
   {
       float bonusLevelOnePartLocalScaleY = 0.78f;
       
      if (GameManager.instance.isInBonusMode() || GameManager.instance.isInMapMode())
      {
        foreach (Transform child in _transform)
        {
            child.gameObject.SetActive(false);
        }

        int isRandom = Random.Range(0, 2);

        // The target height is copied from the first slice's x scale; in bonus mode it is replaced
        // by 0.78.
        float finalYScaleToUse = _transform.GetChild(0).transform.localScale.x;
        
        if (GameManager.instance.isInBonusMode())
        {
            finalYScaleToUse = bonusLevelOnePartLocalScaleY;
            UiManager.instance.startBonusTextAnimation();
        }

        if (isRandom == 0)
        {
            for (int i=0;i < 360/ oneSliceDegree;i++){
                Transform child = _transform.GetChild(i);
                child.gameObject.SetActive(true);
                // Each slice starts at a tenth of its height, overshoots to 1.05× over 0.35 s and
                // settles over 0.1 s. Slices start 1/24 s apart, so the last one finishes about
                // 35/24 + 0.45 ≈ 1.9 s in.
                child.localScale = new Vector3(child.localScale.x, finalYScaleToUse / 10, child.localScale.z);
                
                // A C# for-loop variable is shared by every iteration, so the callbacks need this
                // per-iteration copy to tell which slice is last.
                int childIndex = i;
                
                child.DOScaleY(
                    finalYScaleToUse * 1.05f,
                    scale_up_seconds).OnComplete(() =>
                {
                    child.DOScaleY(
                        finalYScaleToUse,
                        scale_down_seconds).OnComplete(() =>
                    {
                        child.localScale = new Vector3(child.localScale.x, finalYScaleToUse, child.localScale.z);
                        // The state change waits for the final slice's settle callback, not the
                        // loop's end, so shooting starts only after the animation finishes.
                        if (childIndex == 360 / oneSliceDegree - 1)
                        {
                            continueRotation();
                            if (GameManager.instance.currentStage == 0 && GameManager.instance.gameMode == GameMode.NORMAL_MODE)
                            {
                                GameManager.instance.gameState = GameState.READY_FOR_SHOOT;
                            }
                            else
                            {
                                GameManager.instance.gameState = GameState.INGAME;
                            }
                        }
                    });
                });

                yield return new WaitForSeconds(BONUS_FANNING_ONE_PART_COMPLETE_SECONDS);
            }
        }
        else
        {
            // Same reveal in reverse order; here index 0 is the last slice and triggers the state
            // change.
            for (int i = (int) (360 / oneSliceDegree) - 1; i >= 0; i--)
            {
                Transform child = _transform.GetChild(i);
                child.localScale = new Vector3(child.localScale.x, finalYScaleToUse / 10, child.localScale.z);
                child.gameObject.SetActive(true);
                
                int childIndex = i;
        
                child.DOScaleY(
                    finalYScaleToUse * 1.05f,
                    scale_up_seconds).OnComplete(() =>
                {
                    child.DOScaleY(
                        finalYScaleToUse,
                        scale_down_seconds).OnComplete(() =>
                    {
                        child.localScale = new Vector3(child.localScale.x, finalYScaleToUse, child.localScale.z);
                        if (childIndex == 0)
                        {
                            continueRotation();
                            
                            if (GameManager.instance.currentStage == 0 && GameManager.instance.gameMode == GameMode.NORMAL_MODE)
                            {
                                GameManager.instance.gameState = GameState.READY_FOR_SHOOT;
                            }
                            else
                            {
                                GameManager.instance.gameState = GameState.INGAME;
                            }
                        }
                    });
                });
        
                yield return  new WaitForSeconds(BONUS_FANNING_ONE_PART_COMPLETE_SECONDS);
            }
        }

      }
      else
      {
          foreach (Transform child in _transform)
          {
              child.gameObject.SetActive(false);
          }

          int isRandom = Random.Range(0, 2);

          // The normal reveal has no scale animation. Slices listed in
          // innerCircle_blockToBeClosedIndexes stay hidden, and every slice is shown when
          // stageInfo is null.
          if(isRandom == 0)
          {
        
            for (int i=0;i < 360/ oneSliceDegree;i++){

                bool isInnerCircleActive = true;

                if(stageInfo != null)
                {
                    isInnerCircleActive = !stageInfo.innerCircle_blockToBeClosedIndexes.Contains(i);
                    _transform.GetChild(i).gameObject.SetActive(!stageInfo.innerCircle_blockToBeClosedIndexes.Contains(i));
                }

                // This call decides visibility. Only shown slices wait 1/48 s, so with indices 3
                // and 4 closed there are 34 waits, about 0.71 s.
                _transform.GetChild(i).gameObject.SetActive(isInnerCircleActive);
                if(isInnerCircleActive)
                {
                    yield return  new WaitForSeconds(FANNING_ONE_PART_COMPLETE_SECONDS);
                }

                // Checked after the final wait, so rotation resumes and the state changes just
                // after the last slice appears.
                if (i == 360 / oneSliceDegree - 1)
                {
                    continueRotation();
                    if (GameManager.instance.currentStage == 0 && GameManager.instance.gameMode == GameMode.NORMAL_MODE)
                    {
                        GameManager.instance.gameState = GameState.READY_FOR_SHOOT;
                    }
                    else
                    {
                        GameManager.instance.gameState = GameState.INGAME;
                    }
                }
             }
          }
          else
          {
              for (int i = (int) (360 / oneSliceDegree) - 1; i >= 0; i--){

                bool isInnerCircleActive = true;

                if(stageInfo != null)
                { 
                    isInnerCircleActive = !stageInfo.innerCircle_blockToBeClosedIndexes.Contains(i);
                     _transform.GetChild(i).gameObject.SetActive(!stageInfo.innerCircle_blockToBeClosedIndexes.Contains(i));
                }

                _transform.GetChild(i).gameObject.SetActive(isInnerCircleActive);
                if(isInnerCircleActive){
                    yield return  new WaitForSeconds(FANNING_ONE_PART_COMPLETE_SECONDS);
                }

                // Same end-of-reveal step for the reverse order, where index 0 comes last.
                if (i == 0)
                {
                    continueRotation(); 
                    if (GameManager.instance.currentStage == 0 && GameManager.instance.gameMode == GameMode.NORMAL_MODE)
                    {
                        GameManager.instance.gameState = GameState.READY_FOR_SHOOT;
                    }
                    else
                    {
                        GameManager.instance.gameState = GameState.INGAME;
                    }
                }
            }
          }
      }
   }
}
