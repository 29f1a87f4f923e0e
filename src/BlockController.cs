/*
 * Sets up and runs the rings of a stage: an inner circle of up to 36 breakable parts, one or two
 * outer obstacle rings, and a separate bonus circle. setInfo picks the outer ring variant, chooses
 * or instantiates the inner circle skin from the level number, and binds fill textures for map and
 * bonus levels. startFanningInnerCircle then calls arrangeBlocks, which reads the current
 * StageInfo or bonus info to open parts, count them, assign materials and set rotations, before
 * display settings are applied and fanning begins. paintAll runs a coroutine that repaints the
 * inner parts one by one and then reports the stage as completed. innerCircle and outerCircle are
 * shared references that setInfo swaps and the later calls read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BlockController : MonoBehaviour
{
    public GameObject halka;
    public GameObject halkaNewOn;
    public GameObject halkaNewArka;
    public Blocks innerCircle;
    /// <summary>
    /// Inner circle built for tempInnerCircleSkinIndex; setInfo reuses it while the level yields
    /// the same index and drops it when the index changes.
    /// </summary>
    Blocks tempInnerCircleSkin;
    /// <summary>
    /// Starting at -2, and being set back to -2 on bonus levels, makes the next setInfo see a
    /// changed index for any level of 0 or more, so the cached skin is dropped.
    /// </summary>
    private int tempInnerCircleSkinIndex = -2;
    public Blocks innerCircle_slice_mesh_normal;
    public Blocks innerCircle_slice_mesh_map;
    public List<GameObject> blockSkinsPrefabs;
    public Blocks outerCircle;
    public Blocks outerCircleType1;
    public Blocks outerCircleOld;
    public Blocks outerCircleNew;
    public Blocks bonusCircle;
    public Material bossMaterial;
    public MeshRenderer p1;
    public Material mapLevelMaterial;
    public Material mapLevelImitatorMaterial;
    float innerSpeed;
    float outerSpeed;
    [HideInInspector]
    public int currentStation;
    public bool isSecondCircleActive;
    /// <summary>
    /// Scales Player's interval between two balls to give the delay between repainted parts in
    /// PaintToRainbow.
    /// </summary>
    private float speedMultiplier = 0.52910054f;
    public Transform explosionPosition;
    private bool dondur;

    public void SetSecondHalka(bool isOpen)
    {
        halkaNewOn.SetActive(isOpen);
    }

    public void setInfo(int currentStation)
    {
        // Picks which ring object outerCircle refers to; arrangeBlocks, refreshMaterials and
        // startFanningInnerCircle act on whichever one is chosen here.
        if (Values.CiftEngelActiveStatus)
        {
            outerCircle.gameObject.SetActive(false);
            outerCircle = outerCircleNew;
            halka.SetActive(false);
            halkaNewOn.SetActive(true);
            halkaNewArka.SetActive(true);
        }
        else
        {
            outerCircleNew.gameObject.SetActive(false);
            outerCircle = outerCircleOld;
            halka.SetActive(true);
            halkaNewOn.SetActive(false);
            halkaNewArka.SetActive(false);
        }
        this.currentStation = currentStation;
        innerCircle.StopRotation();
        innerCircle_slice_mesh_normal.gameObject.SetActive(false);
        innerCircle_slice_mesh_map.gameObject.SetActive(false);
        // Ten levels share one skin index. With changeMeshTypes set and, say, three skin prefabs,
        // level 57 gives 57 / 10 = 5 and 5 % 4 = 1, the first prefab; index 0 selects the built-in
        // slice mesh, so the cycle has Count + 1 steps.
        int index = GameManager.instance.LEVEL / 10;
        if (GameManager.instance.changeMeshTypes)
        {
            index = index % (blockSkinsPrefabs.Count + 1);
        }
        else
        {
            index = 0;
        }
        // On a new index the cached skin is dropped and the current inner circle destroyed, unless
        // it is one of the two built-in slice meshes, which are only hidden above and kept for
        // reuse. Splash particles are reset just before the destroy.
        if (index != tempInnerCircleSkinIndex)
        {
            tempInnerCircleSkin = null;
            if (innerCircle != null && innerCircle != innerCircle_slice_mesh_map && innerCircle != innerCircle_slice_mesh_normal)
            {
                SplashParticleManager.instance.ResetSplashParticlesParentAsNull();
                Destroy(innerCircle.gameObject);
            }
        }
        if (GameManager.instance.isInMapMode())
        {
            if (index == 0)
            {
                innerCircle = innerCircle_slice_mesh_map;
            }
            else if (tempInnerCircleSkin == null)
            {
                // Prefabs are offset by one because index 0 is the slice mesh. innerCircle still
                // refers to the previous circle here, and Unity defers Destroy to the end of the
                // frame, so its grayscale fill map can still be copied.
                GameObject go = Instantiate(blockSkinsPrefabs[index - 1]);
                go.transform.SetParent(transform);
                go.transform.localEulerAngles = new Vector3(180f, 0f, -90f);
                Blocks block = go.GetComponent<Blocks>();
                block.fillAnimationTextureGrayScale = innerCircle.fillAnimationTextureGrayScale;
                innerCircle = block;
            }
            else
            {
                innerCircle = tempInnerCircleSkin;
            }
            // Caching the circle in use lets a later call with the same index reuse it instead of
            // instantiating again.
            tempInnerCircleSkin = innerCircle;
            tempInnerCircleSkinIndex = index;
            innerCircle.SetTransformPositionAndScaleAfterInstantiate(true, this);
        }
        else
        {
            if (index == 0)
            {
                innerCircle = innerCircle_slice_mesh_normal;
            }
            else if (tempInnerCircleSkin == null)
            {
                GameObject go = Instantiate(blockSkinsPrefabs[index - 1]);
                go.transform.SetParent(transform);
                go.transform.localEulerAngles = new Vector3(180f, 0f, -90f);
                Blocks block = go.GetComponent<Blocks>();
                block.fillAnimationTextureGrayScale = innerCircle.fillAnimationTextureGrayScale;
                innerCircle = block;
            }
            else
            {
                innerCircle = tempInnerCircleSkin;
            }
            tempInnerCircleSkin = innerCircle;
            tempInnerCircleSkinIndex = index;
            innerCircle.SetTransformPositionAndScaleAfterInstantiate(false, this);
        }
        // From station 2 on, the inner, outer, second outer and bonus circles start hidden;
        // startFanningInnerCircle later reactivates the inner and outer circles.
        if (currentStation >= 2)
        {
            innerCircle.gameObject.SetActive(false);
            outerCircle.gameObject.SetActive(false);
            bonusCircle.gameObject.SetActive(false);
            outerCircleType1.gameObject.SetActive(false);
        }
        if (GameManager.instance.isInBonusMode())
        {
            // Resetting the index here makes the next non-bonus setInfo drop and destroy whatever
            // skin is cached.
            tempInnerCircleSkinIndex = -2;
            bonusCircle.gameObject.SetActive(true);
            mapLevelMaterial.SetTexture("_FillTex", ColorManager.instance.getTextureOfBonusLevel() );
            mapLevelMaterial.SetTexture("_FillMap", bonusCircle.fillAnimationTextureGrayScale);
            mapLevelMaterial.SetTexture("_MainTex", ColorManager.instance.getGrayTextureOfBonusLevel() );
            mapLevelImitatorMaterial.mainTexture = mapLevelMaterial.GetTexture("_FillTex");
            foreach (Transform part in bonusCircle.transform)
            {
                // Assigning sharedMaterial makes every rendered part use the one mapLevelMaterial,
                // so the textures set above reach them all; in paint mode each such part also
                // needs a TimeFillTrigger, or GetComponent returns null.
                if (part.GetComponent<MeshRenderer>() != null)
                {
                    part.GetComponent<MeshRenderer>().sharedMaterial = mapLevelMaterial;
                    if (GameManager.PaintMode)
                        part.gameObject.GetComponent<TimeFillTrigger>().Reset();
                }
            }
        }
        else
        {
            bonusCircle.gameObject.SetActive(false);
            if (GameManager.instance.isInMapMode())
            {
                mapLevelMaterial.SetTexture("_FillTex", ColorManager.instance.getTextureOfMapLevel());
                mapLevelMaterial.SetTexture("_FillMap", innerCircle.fillAnimationTextureGrayScale);
                mapLevelMaterial.SetTexture("_MainTex", ColorManager.instance.greyTextureOfMapLevel);
                mapLevelImitatorMaterial.mainTexture = mapLevelMaterial.GetTexture("_FillTex");
                foreach (Transform part in innerCircle.transform)
                {
                    if (part.GetComponent<MeshRenderer>() != null)
                    {
                        part.GetComponent<MeshRenderer>().sharedMaterial = mapLevelMaterial;
                        if (GameManager.PaintMode)
                            part.gameObject.GetComponent<TimeFillTrigger>().Reset();
                    }
                }
            }
        }
    }

    void arrangeBlocks()
    {
        // halka is shown only when the single-ring layout is in use; the bonus branch below hides
        // it again.
        halka.SetActive(!Values.CiftEngelActiveStatus);
        foreach (Transform block in outerCircle.transform)
        {
            TimeFillForOuterObstacles tf = block.GetComponent<TimeFillForOuterObstacles>();
            // Outer parts without TimeFillForOuterObstacles are skipped; these resets run before
            // any ring is shown.
            if (tf != null)
            {
                tf.Reset();
            }
        }
        if (GameManager.instance.isInBonusMode())
        {
            halka.SetActive(false);
            halkaNewOn.SetActive(false);
            halkaNewArka.SetActive(false);
            outerCircle.gameObject.SetActive(false);
            innerCircle.gameObject.SetActive(false);
            outerCircleType1.gameObject.SetActive(false);
            innerCircle.remainingLife = 0;
            innerCircle.partCount = 0;
            // All bonus parts are hidden first, so any beyond the first 36 stay hidden below.
            for (int i = 0; i < bonusCircle.transform.childCount; i++)
            {
                bonusCircle.transform.GetChild(i).gameObject.SetActive(false);
            }
            bonusCircle.remainingLife = 0;
            bonusCircle.partCount = 0;
            bonusCircle.destroyedDiamondCount = 0;
            for (int i = 0; i < bonusCircle.transform.childCount; i++)
            {
                bonusCircle.transform.GetChild(i).gameObject.SetActive(false);
            }

            bonusCircle.setBonusStageInfo( GameManager.instance.getBonusStageInfo());
            // Only the first 36 children become parts; each adds one to both counters, so
            // remainingLife starts equal to partCount.
            for (int i = 0; i < bonusCircle.transform.childCount; i++)
            {
                if (i >= 36)
                    break;
                bonusCircle.transform.GetChild(i).gameObject.SetActive(true);
                bonusCircle.remainingLife++;
                bonusCircle.partCount++;
                if (bonusCircle.transform.GetChild(i).transform.childCount > 0)
                {
                    // A part's first child is shown only when its index is listed in
                    // diamondIndexes; parts with no children have nothing to toggle.
                    if (GameManager.instance.getBonusStageInfo().diamondIndexes.Contains(i))
                    {
                        bonusCircle.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        bonusCircle.transform.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    }
                }
            }
            for (int i = 0; i < outerCircle.transform.childCount; i++)
            {
                outerCircle.transform.GetChild(i).gameObject.SetActive(false);
            }
            bonusCircle.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
            // Random.Range with int bounds returns 0 or 1, so the direction is clockwise half the
            // time.
            bonusCircle.setCw((UnityEngine.Random.Range(0, 2) == 0));
            bonusCircle.StartRotation(100f, GameManager.instance.getBonusStageInfo().movementType, 0f);
            bonusCircle.StopRotation();
        }
        else
        {
            // stages is indexed from zero while currentStation counts from 1, so station 1 reads
            // stages[0].
            StageInfo currentStageInfo = GameManager.instance.getCurrentLevelInfo().stages[currentStation-1];
            outerCircle.gameObject.SetActive(false);
            // Each open part adds 15 to its ring's score and one to its count, so for the inner
            // circle score over count is 15 whenever any part is open, e.g. 450 / 30, and 0 is
            // passed when none is.
            int innerCircle_blockRemains = 0, outerCircle_blockRemains = 0;
            float innerCircle_blockRemainsScore = 0f, outerCircle_blockRemainsScore = 0f;
            innerCircle.remainingLife = 0;
            innerCircle.partCount = 0;
            innerCircle.setStageInfo(currentStageInfo);
            outerCircle.setStageInfo(currentStageInfo);
            for (int i = 0; i < innerCircle.transform.childCount; i++)
            {
                if (i >= 36)
                    break;
                // Closed parts are hidden and left out of remainingLife and partCount, which only
                // count open ones.
                bool isActive = !currentStageInfo.innerCircle_blockToBeClosedIndexes.Contains(i);
                innerCircle.transform.GetChild(i).gameObject.SetActive(isActive);
                if (isActive)
                {
                    innerCircle.remainingLife++;
                    innerCircle.partCount++;
                    innerCircle_blockRemainsScore += 15f;
                    innerCircle_blockRemains++;
                }
                if (!GameManager.instance.isInMapMode())
                {
                    // Outside map mode parts alternate between the two materials by index parity.
                    // After a bonus level, with the paint and single-colour conditions met, the
                    // override gives every part the same one: Ic2 when isCurrentBlockEvenOrNot is
                    // true, Ic otherwise.
                    if (i % 2 == 0)
                    {
                        innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getIcMaterial();
                        if (GameManager.instance.gameMode == GameMode.NORMAL_MODE &&
                            GameManager.PaintMode &&
                            FirebaseController.UseSingleColorAfterBonusLevel &&
                            GameManager.instance.isFirstLevelAfterBonus() &&
                            GameManager.instance.isCurrentBlockEvenOrNot())
                        {
                            innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getIc2Material();
                        }
                        if (GameManager.PaintMode)
                        {
                            // Reading renderer.material gives this part its own material instance,
                            // so the fill map set here affects only this part.
                            innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material.SetTexture("_FillMap", innerCircle.fillAnimationTextureGrayScale);
                            innerCircle.transform.GetChild(i).GetComponent<TimeFillTrigger>().Reset();
                        }
                    }
                    else
                    {
                        innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getIc2Material();
                        if (GameManager.instance.gameMode == GameMode.NORMAL_MODE &&
                            GameManager.PaintMode &&
                            FirebaseController.UseSingleColorAfterBonusLevel &&
                            GameManager.instance.isFirstLevelAfterBonus() &&
                            !GameManager.instance.isCurrentBlockEvenOrNot())
                        {
                            innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getIcMaterial();
                        }
                        if (GameManager.PaintMode)
                        {
                            innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material.SetTexture("_FillMap", innerCircle.fillAnimationTextureGrayScale);
                            innerCircle.transform.GetChild(i).GetComponent<TimeFillTrigger>().Reset();
                        }
                    }
                }
            }
            // Every outer part is hidden first and only the listed indexes are reopened with the
            // obstacle material.
            for (int i = 0; i < outerCircle.transform.childCount; i++)
            {
                outerCircle.transform.GetChild(i).gameObject.SetActive(false);
                if (currentStageInfo.outerCircle_blockToBeOpenedIndexes.Contains(i))
                {
                    outerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getDisMaterial();
                    outerCircle.transform.GetChild(i).gameObject.SetActive(true);
                    outerCircle_blockRemainsScore += 15f;
                    outerCircle_blockRemains++;
                }
            }
            // DOKill stops any DOTween tween still running on the inner circle before its rotation
            // is reset.
            innerCircle.transform.DOKill();
            innerCircle.transform.localEulerAngles = new Vector3(180f, 0f, -90f);
            innerCircle.setCw(true);
            // The inner circle only gets speed and movement settings in special mode with a
            // nonzero speed; setCw then receives true for a positive speed and false for a
            // negative one.
            if (currentStageInfo.innerCircleSpeed != 0f && GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
            {
                innerCircle.StartRotation(currentStageInfo.innerCircleSpeed, currentStageInfo.innerCircleMovementType, innerCircle_blockRemains == 0 ? innerCircle_blockRemains : innerCircle_blockRemainsScore / innerCircle_blockRemains);
                innerCircle.setCw((currentStageInfo.innerCircleSpeed > 0f));
            }
            else
            {
                innerCircle.doNotMove();
            }

            // StopRotation is called on both paths, so the inner circle is left stopped when
            // arrangeBlocks returns.
            innerCircle.StopRotation();


            outerCircle.setCw((currentStageInfo.outerCircleSpeed > 0f));
            // The duration-based rotation is used with the double-ring setting or in special mode;
            // otherwise a zero speed falls back to Random.Range(60, 80), an int from 60 to 79.
            if (Values.CiftEngelActiveStatus || GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
            {
                outerCircle.StartRotationForCiftEngel(currentStageInfo.outerCircleMovementType, currentStageInfo.outerCircleDuration);
            }
            else
            {
                outerCircle.StartRotation(currentStageInfo.outerCircleSpeed != 0f ? currentStageInfo.outerCircleSpeed : UnityEngine.Random.Range(60, 80), currentStageInfo.outerCircleMovementType, outerCircle_blockRemains == 0 ? innerCircle_blockRemains : outerCircle_blockRemainsScore / outerCircle_blockRemains);
            }
            // A second outer ring is used only when it has a positive duration and at least one
            // part to open; its open parts are added to the outer counters before its average is
            // computed.
            if (currentStageInfo.outerCircle2Duration > 0f && currentStageInfo.outerCircle2_blockToBeOpenedIndexes.Count > 0)
            {
                isSecondCircleActive = true;
                halkaNewOn.SetActive(true);
                for (int i = 0; i < outerCircleType1.transform.childCount; i++)
                {
                    outerCircleType1.transform.GetChild(i).gameObject.SetActive(false);
                    if (currentStageInfo.outerCircle2_blockToBeOpenedIndexes.Contains(i))
                    {
                        outerCircleType1.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getDisMaterialForCiftEngel();
                        outerCircleType1.transform.GetChild(i).gameObject.SetActive(true);
                        outerCircle_blockRemainsScore += 15f;
                        outerCircle_blockRemains++;
                    }
                }
                outerCircleType1.setCw((currentStageInfo.outerCircle2Speed > 0f));
                if (Values.CiftEngelActiveStatus || GameManager.instance.gameMode == GameMode.SPECIAL_MODE)
                {
                    outerCircleType1.StartRotationForCiftEngel(currentStageInfo.outerCircle2MovementType, currentStageInfo.outerCircle2Duration);
                }
                else
                {
                    // A zero second-ring speed falls back to the inner circle speed.
                    outerCircleType1.StartRotation(currentStageInfo.outerCircle2Speed != 0f ? currentStageInfo.outerCircle2Speed : currentStageInfo.innerCircleSpeed, currentStageInfo.outerCircle2MovementType, outerCircle_blockRemains == 0 ? innerCircle_blockRemains : outerCircle_blockRemainsScore / outerCircle_blockRemains);
                }
            }
            else
            {
                isSecondCircleActive = false;
                outerCircleType1.gameObject.SetActive(false);
                halkaNewOn.SetActive(false);
            }

        }
    }
    public void startFanningInnerCircle()
    {
        // arrangeBlocks runs first so parts, materials and rotations are set before the circles
        // are shown.
        arrangeBlocks();
        innerCircle.gameObject.SetActive(true);
        outerCircle.gameObject.SetActive(true);
        // Settings can hide the obstacles and the halka ring; with no SettingsManager both stay as
        // arranged.
        if (SettingsManager.instance != null)
        {
            if (!SettingsManager.instance.shouldDisplayObstacles())
            {
                outerCircle.gameObject.SetActive(false);
            }
            if (!Values.CiftEngelActiveStatus)
            {
                halka.SetActive(SettingsManager.instance.toggleForDisplayHalka.isOn);
            }
        }
        if (GameManager.instance.isInBonusMode())
        {
            halka.SetActive(false);
            innerCircle.gameObject.SetActive(false);
            bonusCircle.startFanning();
        }
        else
        {
            bonusCircle.gameObject.SetActive(false);
            innerCircle.startFanning();
        }
        // The whole object is disabled last, after setup, when the whole-cylinder display toggle
        // is off.
        if (SettingsManager.instance != null && !SettingsManager.instance.toggleForDisplayWholeCyclinder.isOn)
        {
            gameObject.SetActive(false);
        }
    }

    public void refreshMaterials()
    {
        // Reapplies the colour manager's materials: inner parts alternate by index parity over all
        // children, without the 36 cap or the single-colour override used in arrangeBlocks.
        for (int i = 0; i < innerCircle.transform.childCount; i++)
        {
            if (i % 2 == 0)
            {
                innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getIcMaterial();
            }
            else
            {
                innerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getIc2Material();
            }
        }
        for (int i = 0; i < outerCircle.transform.childCount; i++)
        {
            outerCircle.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getDisMaterial();
        }
        // The second outer ring's materials are refreshed only with the double-ring setting on.
        if (Values.CiftEngelActiveStatus)
        {
            for (int i = 0; i < outerCircleType1.transform.childCount; i++)
            {
                outerCircleType1.transform.GetChild(i).GetComponent<MeshRenderer>().material = ColorManager.instance.getDisMaterialForCiftEngel();
            }
        }
    }

    public void insertGolds(GameObject goldGo)
    {
        // Shows the first child of each of the first 36 bonus parts, and only when the bonus
        // circle has at least 36 parts; each of them needs a child or GetChild throws.
        if (bonusCircle != null && bonusCircle.transform.childCount >= 36)
        {
            for (int i = 0; i < 36; i++)
            {
                bonusCircle.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    public void paintAll()
    {
        Player.instance.playIdleAnim();
        // The coroutine is started by name, so renaming PaintToRainbow breaks this call with no
        // compile error.
        StartCoroutine("PaintToRainbow");
    }

    IEnumerator PaintToRainbow()
    {
        if (GameManager.instance.isInMapMode())
        {
            Transform tr = innerCircle.transform;
            // Fill amount is reset on the shared rainbow asset before it is assigned, so each
            // part's copy starts at zero.
            ColorManager.instance.mapliLevelRainbow.SetFloat("_FillAmount",0f);
            for (int j = 0; j < 36; j++)
            {
                Material partMaterial = tr.GetChild(j).GetComponent<MeshRenderer>().material;
                // Assigning and then reading renderer.material gives each part its own copy of the
                // rainbow material, so per-part textures and colours do not spread to the others.
                // The inner circle needs at least 36 children, or GetChild throws.
                tr.GetChild(j).GetComponent<MeshRenderer>().material = ColorManager.instance.mapliLevelRainbow;
                Material rainbowPartMaterial = tr.GetChild(j).GetComponent<MeshRenderer>().material;
                // Parts up to the number already destroyed keep their filled look: with
                // remainingLife 30, 36 - 30 = 6, so parts 0 through 6 copy their texture.
                if (36-innerCircle.remainingLife>=j)
                {
                    rainbowPartMaterial.SetTexture("_MainTex",partMaterial.mainTexture);
                }
            }
            // Starting at the first part not yet destroyed, the loop fills all 36 parts once,
            // wrapping with i % 36: remainingLife 30 visits parts 6 to 35, then 0 to 5.
            int startPoint = 36 - innerCircle.remainingLife;
            for (int i = startPoint; i < startPoint +36; i++)
            {
                tr.GetChild(i % 36).GetComponent<TimeFillTrigger>().StartFill();
                // remLife counts down as parts fill: i = 36 gives 0, and past that it wraps, so i
                // = 40 gives -4 + 36 = 32.
                int remLife = 36 - i;
                if (remLife < 0)
                    remLife += 36;
                innerCircle.RotateCircle(remLife);
                GameManager.instance.incrementScore(null, 0f);
                // Each step adds score, then waits before the sound and vibration; these play when
                // the near-miss vibration toggle is on or when there is no SettingsManager.
                yield return new WaitForSeconds(Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL* speedMultiplier);
                if (SettingsManager.instance != null)
                {
                    if (SettingsManager.instance.toggleVibrateOnFeverNearMiss.isOn)
                    {
                        SoundManager.instance.playSound();
                        VibrationManager.instance.doVibrate();
                    }
                }
                else
                {
                    SoundManager.instance.playSound();
                    VibrationManager.instance.doVibrate();
                }
            }
        }
        else
        {
            // Outside map mode the rainbow copies take the parts' fill and rim colours instead of
            // a texture, with the same per-part copying and threshold as the map branch.
            Transform tr = innerCircle.transform;
            ColorManager.instance.normalLevelRainbow.SetFloat("_FillAmount", 0f);
            for (int j = 0; j < 36; j++)
            {
                Material partMaterial = tr.GetChild(j).GetComponent<MeshRenderer>().material;
                tr.GetChild(j).GetComponent<MeshRenderer>().material = ColorManager.instance.normalLevelRainbow;
                Material rainbowPartMaterial = tr.GetChild(j).GetComponent<MeshRenderer>().material;
                if (36 - innerCircle.remainingLife >= j)
                {
                    rainbowPartMaterial.SetColor("_Color", partMaterial.GetColor("_FillColor"));
                    Color rimColor = partMaterial.GetColor("_FillRimColor");
                    // The rim colour keeps its RGB but takes alpha 128/255, about half opacity.
                    rimColor.a = (128f/255f);
                    rainbowPartMaterial.SetColor("_RimColor", rimColor);
                }
            }
            int startPoint = 36 - innerCircle.remainingLife;
            for (int i = startPoint; i < startPoint + 36; i++)
            {
                tr.GetChild(i % 36).GetComponent<TimeFillTrigger>().StartFill();
                int remLife = 36 - i;
                if (remLife < 0)
                    remLife += 36;
                innerCircle.RotateCircle(remLife);
                GameManager.instance.incrementScore(null, 0f);
                yield return new WaitForSeconds(Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL * speedMultiplier);
                if (SettingsManager.instance != null)
                {
                    if (SettingsManager.instance.toggleVibrateOnFeverNearMiss.isOn)
                    {
                        SoundManager.instance.playSound();
                        VibrationManager.instance.doVibrate();
                    }
                }
                else
                {
                    SoundManager.instance.playSound();
                    VibrationManager.instance.doVibrate();
                }
            }

        }
        // Both calls run only after all 36 parts have been filled and every wait has passed.
        PerfectManager.instance.perfectFinished();
        GameManager.instance.stageCompleted(true);
    }
}

/// <summary>
/// Serializable lets Unity save the two vectors and show them as fields in the inspector.
/// </summary>
[System.Serializable]
public class BlockStartTransformInfo
{
    public Vector3 startLocalPos;
    public Vector3 startLocalScale;
}
