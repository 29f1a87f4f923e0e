/*
 * Runs the fever mode, chosen at startup from a remote setting. In near-miss mode, near misses
 * fill a counter until a button can trigger the mode. In the other mode, shooting charges a timer
 * that fades in a road and triggers after two seconds. Level load, stage end, game over and second
 * chance reset or restore this state and its UI. Once triggered, the IPerfectMode runs the effect
 * and decides whether the player may shoot or die, while this class drives animations, particles
 * and gravity droppers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class PerfectManager : MonoBehaviour {

    public GameObject nearMissPanel;
    public Image nearMissFillImage;
    public Animation nearMissButtonAnimation;
    public Button nearMissButton;
    public Text nearMissCurrentCountText;
    /// <summary>
    /// Near-miss progress, capped at FeverModeNearMissRequiredValue; it carries over between levels
    /// and is zeroed only by gameOver, resetNearMissCount or perfectFinished.
    /// </summary>
    int current_near_miss_count = 0;
    /// <summary>
    /// Snapshot restored by secondChanceUsed; gameOver zeroes the current count but leaves this, so
    /// a revived run gets its progress back.
    /// </summary>
    int previous_near_miss_count = 0;

    public Transform nearMissTtextImageOriginalPositionTransform;
    Vector3 nearMissTextImageOriginalPosition;
    public Transform nearMissTextImageOriginalStartTransformPositionReference;
    public Transform nearMissTextImageOriginalEndTransformPositionReference;
    public Transform nearMissTextImageAboveTransformPositionReference;

    public List<Image> nearMissTextImageList;

    /// <summary>
    /// Grows without bound and is taken modulo the list size, so the text images are reused
    /// round-robin.
    /// </summary>
    int nearMissImageUseIndex = 0;

    public PerfectModeGravityDropper perfectModeGravityDropperPrefab;
    List<PerfectModeGravityDropper> perfectModeGravityDropperList;

    public GameObject perfectRoad;
    public Material perfectRoadMaterial;

    public bool isInPerfecMode;

    /// <summary>
    /// Seconds of net shooting needed to enter the timer-driven mode; also the divisor that maps
    /// the timer to road opacity.
    /// </summary>
    private const float PERFECT_TIME = 2f;
    private PerfectType perfectType;

    public bool isShooting;
    public float perfectTimer;
    public static PerfectManager instance;

    public ParticleSystem frozenParticleSystem;

    IPerfectMode perfectMode;

    /// <summary>
    /// Divides the player's ball interval, so SendParticle spawns particles bolen times as often as
    /// balls.
    /// </summary>
    public float bolen = 1.89f;
    /// <summary>
    /// dur is each particle's flight time; dis_Z is how far behind the player, along z, each
    /// particle starts.
    /// </summary>
    public float dur = 0.4f;
    public float dis_Z = 0.25f;

    public List<GameObject> particlePrefabs;
    public List<GameObject> explosionParticlePrefabs;
    public float explosionParticleLifeTime = 0.4f;

    public GameObject v3GameObject;

    public GameObject magicChargeBlueGo;
    public float cameraShakeAndMagicChargeLifeTime = 1f;


    void Awake() {
        instance = this;
        isInPerfecMode = false;
        // Must run before the Debug.Log below, which calls GetType on perfectMode and would throw
        // if it were unset.
        updatePlayerChoiceForPerfectMode();
        perfectModeGravityDropperList = new List<PerfectModeGravityDropper>();
        Debug.Log("perfectMode : " + perfectMode.GetType());
        // Cached once so animation type 0 can put a reused text image back where it started.
        nearMissTextImageOriginalPosition = nearMissTtextImageOriginalPositionTransform.localPosition;
        perfectTimer = 0f;
        perfectRoadMaterial.SetFloat("_OpacityLevel", 0f);
    }

    public void updatePlayerChoiceForPerfectMode() {
        // Id 1 picks DestroyObstacleMode; 2 and any other value fall back to NearMissMode.
        if (FirebaseController.FeverModeId == 1) {
            perfectMode = new DestroyObstacleMode();
        } else if (FirebaseController.FeverModeId == 2) {
            perfectMode = new NearMissMode();
        } else {
            perfectMode = new NearMissMode();
        }
    }

    public void aNearMissDone() {
        if (!FirebaseController.isFeverModeEnabledFromRemote() || GameManager.instance.gameState != GameState.INGAME) {
            return;
        }

        // True when the chosen mode is a NearMissMode; the same test splits near-miss and timer
        // behaviour throughout this class.
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            var nearMissText = nearMissTextImageList[nearMissImageUseIndex % nearMissTextImageList.Count];
            nearMissImageUseIndex++;

            // At the cap this block is skipped, but the text below still animates.
            if (current_near_miss_count < FirebaseController.FeverModeNearMissRequiredValue) {
                current_near_miss_count++;

                previous_near_miss_count = current_near_miss_count;

                current_near_miss_count = Math.Min(current_near_miss_count, FirebaseController.FeverModeNearMissRequiredValue);
                nearMissCurrentCountText.text = "" + current_near_miss_count;
                // Example: with 5 required, the third near miss shows 3 and fills 3 / 5 = 0.6 of
                // the bar.
                nearMissFillImage.fillAmount = (current_near_miss_count * 1f) / FirebaseController.FeverModeNearMissRequiredValue;

                // Vibration and the button pulse fire once, on the near miss that reaches the cap,
                // since later ones skip this block.
                if (current_near_miss_count >= FirebaseController.FeverModeNearMissRequiredValue) {
                    VibrationManager.instance.doVibrateForPerfectIsReady();
                    nearMissButtonAnimation.Play();
                }
            }

            
            // Type 0 rises 125 units from the cached position while growing, then shrinks to
            // nothing while flying into the button, then hides and resets.
            if (FirebaseController.FeverModeNearMissTextAnimationTypeValue == 0) {
                nearMissText.transform.localPosition = nearMissTextImageOriginalPosition;
                nearMissText.transform.localScale = Vector3.one;
                nearMissText.gameObject.SetActive(true);
                nearMissText.transform.DOScale(1.15f, 0.4f);
                nearMissText.transform.DOLocalMoveY(nearMissText.transform.localPosition.y + 125f, 0.4f).OnComplete(() => {
                    nearMissText.transform.DOScale(Vector3.zero, 0.5f);
                    nearMissText.transform.DOLocalMove(nearMissButton.transform.localPosition, 0.35f).OnComplete(() => {
                        nearMissText.gameObject.SetActive(false);
                        nearMissText.transform.localPosition = nearMissTextImageOriginalPosition;
                    });
                });
            } else if (FirebaseController.FeverModeNearMissTextAnimationTypeValue == 2) {
                // Stops tweens still running on this image from an earlier use, so their callbacks
                // cannot move or hide it mid-animation.
                nearMissText.transform.DOKill();
                nearMissText.transform.localPosition = nearMissTextImageOriginalStartTransformPositionReference.localPosition;
                var startScale = .3f;
                nearMissText.transform.localScale = new Vector3(startScale, startScale, startScale);
                nearMissText.gameObject.SetActive(true);
                nearMissText.transform.DOScale(1.15f, 0.4f);
                // Type 2 flies to the above reference and drifts 20 units higher, then hides
                // without shrinking; the next use resets its scale.
                nearMissText.transform.DOLocalMove(nearMissTextImageAboveTransformPositionReference.localPosition, 0.4f).OnComplete(() => {
                    nearMissText.transform.DOLocalMoveY(nearMissText.transform.localPosition.y + 20f, 0.5f).OnComplete(() => {
                        nearMissText.gameObject.SetActive(false);
                        nearMissText.transform.localPosition = nearMissTextImageOriginalStartTransformPositionReference.localPosition;
                    });
                });
            } else {
                // Any other type flies from the start reference to the end reference, then shrinks
                // into the button as type 0 does.
                nearMissText.transform.localPosition = nearMissTextImageOriginalStartTransformPositionReference.localPosition;
                var startScale = .3f;
                nearMissText.transform.localScale = new Vector3(startScale, startScale, startScale);
                nearMissText.gameObject.SetActive(true);
                nearMissText.transform.DOScale(1.15f, 0.4f);
                nearMissText.transform.DOLocalMove(nearMissTextImageOriginalEndTransformPositionReference.localPosition, 0.4f).OnComplete(() => {
                    nearMissText.transform.DOScale(Vector3.zero, 0.5f);
                    nearMissText.transform.DOLocalMove(nearMissButton.transform.localPosition, 0.35f).OnComplete(() => {
                        nearMissText.gameObject.SetActive(false);
                        nearMissText.transform.localPosition = nearMissTextImageOriginalStartTransformPositionReference.localPosition;
                    });
                });
            }
        }
    }

    public void secondChanceUsed() {
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            // Example: with count 3 and snapshot 3, game over sets the count to 0. A second chance
            // then restores 3 and clears the snapshot, so a second revive before another near miss
            // or level load restores 0.
            current_near_miss_count = previous_near_miss_count;
            previous_near_miss_count = 0;
            nearMissCurrentCountText.text = "" + current_near_miss_count;
            nearMissFillImage.fillAmount = (current_near_miss_count * 1f) / FirebaseController.FeverModeNearMissRequiredValue;
            // Only the pulse is replayed here; the vibration belongs to reaching the cap in
            // aNearMissDone.
            if (current_near_miss_count >= FirebaseController.FeverModeNearMissRequiredValue) {
                nearMissButtonAnimation.Play();
            }
        }
    }

    public void resetNearMissCount() {
        // Clears the second-chance snapshot as well, so a later secondChanceUsed restores 0.
        current_near_miss_count = 0;
        previous_near_miss_count = 0;
        nearMissCurrentCountText.text = "" + current_near_miss_count;
        nearMissFillImage.fillAmount = (current_near_miss_count * 1f) / FirebaseController.FeverModeNearMissRequiredValue;
    }

    public bool isPerfectButtonClickable() {

        // Blocked outside play, in bonus mode and while the player moves over a cylinder, even
        // with a full counter.
        if (!FirebaseController.isFeverModeEnabledFromRemote() || GameManager.instance.isInBonusMode() || Player.instance.isMovingOverCyclinder || GameManager.instance.gameState != GameState.INGAME) {
            return false;
        }
        // Only near-miss mode uses the button; the timer mode starts from Update instead.
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode)) && current_near_miss_count >= FirebaseController.FeverModeNearMissRequiredValue) {
            return true;
        }

        return false;
    }

    public void usePerfectButtonClicked() {
        if (isPerfectButtonClickable()) {
            isShooting = false;
            // Set before doPerfect, so canPlayerShoot and canPlayerBeKilled already defer to the
            // mode while its animation plays.
            isInPerfecMode = true;
            // The button stays hidden until perfectFinished, loadLevel or gameOver shows it again.
            nearMissButton.gameObject.SetActive(false);
            nearMissButton.transform.localScale = Vector3.one;
            VibrationManager.instance.doVibrateForPerfectUsed();
            perfectMode.doPerfect();
        }
    }

    public void perfectFinished() {

        if (!FirebaseController.isFeverModeEnabledFromRemote()) {
            return;
        }
        // With the flag already cleared, a repeated or late call returns without effect.
        if (isInPerfecMode) {
            isShooting = false;
            isInPerfecMode = false;
            perfectTimer = 0f;
            // Finishing near-miss mode spends the whole counter, snapshot included, so a second
            // chance cannot restore it.
            if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
                v3GameObject.SetActive(false);
                current_near_miss_count = 0;
                previous_near_miss_count = 0;
                nearMissFillImage.fillAmount = 0f;
                nearMissCurrentCountText.text = "" + current_near_miss_count;
                nearMissButton.gameObject.SetActive(!GameManager.instance.isInBonusMode());
                nearMissButton.transform.localScale = Vector3.one;
                nearMissButtonAnimation.Stop();
            } else {
                perfectRoad.SetActive(false);
                perfectRoadMaterial.SetFloat("_OpacityLevel", 0f);
                // Timer mode runs its own afterStopPerfect once the road is hidden.
                perfectMode.afterStopPerfect();
            }
        }
    }

    public void updatePerfectRoadPosition() {
        if (!FirebaseController.isFeverModeEnabledFromRemote()) {
            return;
        }
        if (!perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            // Keeps the road 1.5 units ahead of the player on z; near-miss mode has no road to
            // move.
            perfectRoad.transform.position = new Vector3(perfectRoad.transform.position.x, perfectRoad.transform.position.y, Player.instance.transform.position.z + 1.5f);
        }
    }


    public void stageCompleted() {
        if (!FirebaseController.isFeverModeEnabledFromRemote()) {
            return;
        }
        // releaseChildren runs before Destroy for each dropper, and the list is then cleared so
        // destroyed droppers are not visited again.
        foreach (PerfectModeGravityDropper pmgd in perfectModeGravityDropperList) {
            pmgd.releaseChildren();
            Destroy(pmgd.gameObject);
        }
        perfectModeGravityDropperList.Clear();
        // For near-miss mode only the droppers are cleared here; its mode flag is left for
        // perfectFinished.
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            return;
        }
        if (isInPerfecMode) {
            perfectMode.stopPerfect();
            isInPerfecMode = false;
            perfectTimer = 0f;
            perfectRoad.SetActive(false);
            perfectRoadMaterial.SetFloat("_OpacityLevel", 0f);
            updatePerfectRoadPosition();
        }
    }

    public void loadLevel() {
        // With the feature off, both visuals are hidden and nothing else is reset.
        if (!FirebaseController.isFeverModeEnabledFromRemote()) {
            perfectRoad.SetActive(false);
            nearMissPanel.SetActive(false);
            return;
        }
        isShooting = false;
        isInPerfecMode = false;

        foreach (PerfectModeGravityDropper pmgd in perfectModeGravityDropperList) {
            pmgd.releaseChildren();
            Destroy(pmgd.gameObject);
        }
        perfectModeGravityDropperList.Clear();

        // The counter display is rebuilt from the carried-over count, and the snapshot is taken
        // here so a second chance restores the latest count.
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            nearMissButton.gameObject.SetActive(!GameManager.instance.isInBonusMode());
            nearMissButton.transform.localScale = Vector3.one;
            perfectRoad.SetActive(false);
            nearMissPanel.SetActive(true);
            nearMissCurrentCountText.text = "" + current_near_miss_count;
            previous_near_miss_count = current_near_miss_count;
            nearMissFillImage.fillAmount = (current_near_miss_count * 1f) / FirebaseController.FeverModeNearMissRequiredValue;
            if (current_near_miss_count >= FirebaseController.FeverModeNearMissRequiredValue) {
                nearMissButtonAnimation.Play();
            }
        } else {
            nearMissPanel.SetActive(false);
            if (GameManager.instance.isInBonusMode()) {
                perfectRoad.SetActive(false);
            }
        }
        updatePerfectRoadPosition();
    }

    public void gameOver() {

        // In bonus mode a game over leaves all of this state untouched, the counter included.
        if (!FirebaseController.isFeverModeEnabledFromRemote() || GameManager.instance.isInBonusMode()) {
            return;
        }
        isShooting = false;
        if (isInPerfecMode) {
            perfectMode.stopPerfect();
        }
        isInPerfecMode = false;
        // Near-miss mode keeps the button and the snapshot and zeroes only the count; the timer
        // mode also resets the timer and road and destroys the droppers.
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            nearMissButton.gameObject.SetActive(!GameManager.instance.isInBonusMode());
            nearMissButton.transform.localScale = Vector3.one;
            current_near_miss_count = 0;
            perfectRoad.SetActive(false);
        } else {
            nearMissButton.gameObject.SetActive(false);
            nearMissButton.transform.localScale = Vector3.one;
            perfectTimer = 0f;
            perfectRoad.SetActive(false);
            perfectRoadMaterial.SetFloat("_OpacityLevel", 0f);
            updatePerfectRoadPosition();
            foreach (PerfectModeGravityDropper pmgd in perfectModeGravityDropperList) {
                pmgd.releaseChildren();
                Destroy(pmgd.gameObject);
            }
            perfectModeGravityDropperList.Clear();
        }
    }

    public void ShootStarted() {
        isShooting = true;
    }

    public void ShootFinished() {
        isShooting = false;
    }

    private void Update() {
        // Pressing P fills the near-miss counter to the cap and pulses the button, without the
        // vibration.
        if (Input.GetKeyDown(KeyCode.P)) {
            if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
                current_near_miss_count = FirebaseController.FeverModeNearMissRequiredValue;
                previous_near_miss_count = current_near_miss_count;
                nearMissCurrentCountText.text = "" + current_near_miss_count;
                nearMissFillImage.fillAmount = (current_near_miss_count * 1f) / FirebaseController.FeverModeNearMissRequiredValue;
                nearMissButtonAnimation.Play();
            }
        }
        // The timer logic below runs only for the non near-miss mode in normal game mode.
        if (!FirebaseController.isFeverModeEnabledFromRemote() || GameManager.instance.isInBonusMode() || perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode)) || GameManager.instance.gameMode != GameMode.NORMAL_MODE) {
            return;
        }
        if (!isInPerfecMode && GameManager.instance.gameState == GameState.INGAME) {
            if (isShooting) {
                // Example: the timer gains 1 per second of shooting and loses 0.5 per second
                // otherwise, so 1.5 s of firing then 1 s idle leaves 1.0, drawn at opacity 0.5.
                perfectTimer += Time.deltaTime;
            } else {
                perfectTimer -= 0.5f * Time.deltaTime;
            }
            perfectTimer = Mathf.Max(perfectTimer, 0f);
            float opacity = perfectTimer / PERFECT_TIME;
            perfectRoadMaterial.SetFloat("_OpacityLevel", opacity);
            // The road is shown only while some charge remains.
            perfectRoad.SetActive(opacity > 0f);

            // Entering the mode hides the road but does not reset perfectTimer; perfectFinished,
            // stageCompleted or gameOver zeroes it later.
            if (perfectTimer >= PERFECT_TIME) {
                isInPerfecMode = true;
                perfectRoad.SetActive(false);
                perfectRoadMaterial.SetFloat("_OpacityLevel", 0f);
                perfectMode.doPerfect();
            }
        }
    }

    /// <summary>
    /// Outside the mode, shooting is always allowed; inside it, the active mode decides.
    /// </summary>
    public bool canPlayerShoot() {
        if (!isInPerfecMode) {
            return true;
        }
        return perfectMode.canPlayerShoot();
    }

    public bool canPlayerBeKilled() {
        if (!isInPerfecMode) {
            return true;
        }
        return perfectMode.canPlayerBeKilled();
    }

    public void perfectModeStopThread(float time) {
        // The coroutine is started by name, so renaming invokeStopPerfectMode breaks this call.
        StartCoroutine("invokeStopPerfectMode", time);
    }
    IEnumerator invokeStopPerfectMode(float time) {
        yield return new WaitForSeconds(time);

        perfectMode.stopPerfect();
    }

    public void perfectFinishedDelayly(float amount) {
        // Invoke finds the method by name after amount seconds, so renaming perfectFinished breaks
        // this call.
        Invoke("perfectFinished", amount);
    }

    public void doGravityEffect(Vector3 pos, List<List<DroppingObstacleSlice>> groupList) {

        foreach (List<DroppingObstacleSlice> dosList in groupList) {
            // One dropper is made per group, so joined slices fall together, and each dropper is
            // kept in the list for later cleanup.
            PerfectModeGravityDropper pmgd = Instantiate(perfectModeGravityDropperPrefab);
            pmgd.gameObject.SetActive(true);
            pmgd.startDropping(pos, dosList);

            perfectModeGravityDropperList.Add(pmgd);
        }
    }

    public void SendParticleForPerfectMode(float endPositionZ) {

        StartCoroutine(SendParticle(endPositionZ));
    }

    IEnumerator SendParticle(float endPositionZ) {
        int prefabIndex = 0;
        // Read once, so every explosion is placed at the block that was current when the coroutine
        // started; if it is null, explosions keep their prefab position.
        BlockController bc = GameManager.instance.getCurrentBlockController();

        for (int i = 0; i < 35; ++i) {
            // Example: a ball interval of 0.1 s divided by bolen 1.89 spaces particles about 0.053
            // s apart, so 35 of them take about 1.85 s.
            yield return new WaitForSeconds(Player.instance.TIME_INTERVAL_BETWEEN_TWO_BALL / bolen);
            // The particle and its explosion take the same index, each within its own list.
            GameObject _ballGo = Instantiate(particlePrefabs[prefabIndex % particlePrefabs.Count]);
            GameObject explosionParticleGo = Instantiate(explosionParticlePrefabs[prefabIndex++ % explosionParticlePrefabs.Count]);
            _ballGo.transform.position = Player.instance.transform.position - new Vector3(0, 0, dis_Z);
            if (bc != null) {
                explosionParticleGo.transform.position = new Vector3(0, 0.85f, bc.transform.position.z - 0.45f);
            }
            _ballGo.SetActive(true);

            // Each particle flies for dur seconds to endPositionZ, 0.2 below the player's height.
            // Its explosion is then shown and destroyed explosionParticleLifeTime later.
            _ballGo.transform.DOMove(new Vector3(0, Player.instance.transform.position.y - 0.2f, endPositionZ), dur).OnComplete(() => {
                Destroy(_ballGo);
                explosionParticleGo.SetActive(true);
                StartCoroutine("destroyExplosionParticle", explosionParticleGo);
            });
        }
    }
    IEnumerator destroyExplosionParticle(GameObject explosionParticleGo) {
        yield return new WaitForSeconds(explosionParticleLifeTime);
        Destroy(explosionParticleGo);
    }




    public List<List<DroppingObstacleSlice>> getGroupListForBlockController(BlockController bc) {
        List<Transform> slices = new List<Transform>();
        // Only active children that carry DroppingObstacleSlice count; the second ring is included
        // only when Values.CiftEngelActiveStatus is set.
        foreach (Transform slice in bc.outerCircle.transform) {
            DroppingObstacleSlice dos = slice.gameObject.GetComponent<DroppingObstacleSlice>();
            if (slice.gameObject.activeInHierarchy && dos != null) {
                slices.Add(slice);
            }
        }
        if (Values.CiftEngelActiveStatus) {
            foreach (Transform slice in bc.outerCircleType1.transform) {
                DroppingObstacleSlice dos = slice.gameObject.GetComponent<DroppingObstacleSlice>();
                if (slice.gameObject.activeInHierarchy && dos != null) {
                    slices.Add(slice);
                }
            }
        }
        List<List<DroppingObstacleSlice>> groupList = new List<List<DroppingObstacleSlice>>();
        // Type 1 groups slices with consecutive sibling indices; any other value gives each slice
        // its own group.
        bool joinNeighbouringSlices = FirebaseController.FeverModeObstacleDestructionTypeValue == 1;
        if (joinNeighbouringSlices) {
            foreach (var slice in slices) {
                var dos = slice.gameObject.GetComponent<DroppingObstacleSlice>();
                if (dos == null) {
                    continue;
                }
                if (groupList.Count == 0) {
                    groupList.Add(new List<DroppingObstacleSlice>());
                    groupList[groupList.Count - 1].Add(dos);
                } else {
                    var lastAddedGroup = groupList[groupList.Count - 1];
                    // Example: indices 0, 1, 5, 6, 35 give [0,1] and [5,6]. Index 35 does not
                    // follow 6, but the first group starts at 0, so it is added there: [0,1,35],
                    // [5,6].
                    if (slice.GetSiblingIndex() - lastAddedGroup[lastAddedGroup.Count - 1].transform.GetSiblingIndex() == 1) {
                        // Example: indices 0, 1, 34, 35 give [0,1] and [34]. Index 35 follows 34
                        // and the first group starts at 0, so that group is merged in:
                        // [34,0,1,35].
                        if (slice.GetSiblingIndex() == 35 && groupList.Count > 0 && groupList[0].Count > 0 && groupList[0][0].transform.GetSiblingIndex() == 0 && lastAddedGroup != groupList[0]) {
                            lastAddedGroup.AddRange(groupList[0]);
                            groupList.RemoveAt(0);
                        }
                        lastAddedGroup.Add(dos);
                    } else if (slice.GetSiblingIndex() == 35) {
                        if (groupList.Count > 0 && groupList[0].Count > 0 && groupList[0][0].transform.GetSiblingIndex() == 0) {
                            groupList[0].Add(dos);
                        } else {
                            groupList.Add(new List<DroppingObstacleSlice>());
                            groupList[groupList.Count - 1].Add(dos);
                        }
                    } else {
                        groupList.Add(new List<DroppingObstacleSlice>());
                        groupList[groupList.Count - 1].Add(dos);
                    }
                }
            }
        } else {
            foreach (var slice in slices) {
                var dos = slice.gameObject.GetComponent<DroppingObstacleSlice>();
                if (dos != null) {
                    groupList.Add(new List<DroppingObstacleSlice>());
                    groupList[groupList.Count - 1].Add(dos);
                }
            }
        }
        return groupList;
    }

    public bool mustDoShootingAnimationInPerfectMode() {
        if (!isInPerfecMode) {
            return false;
        }
        // Only near-miss mode asks for the shooting animation while the mode is active.
        if (perfectMode.GetType().IsAssignableFrom(typeof(NearMissMode))) {
            return true;
        }
        return false;
    }

    public void doNearMissPerfectAnimation() {
        StartCoroutine("doNearMissPerfectAnimationThread");
    }

    IEnumerator doNearMissPerfectAnimationThread() {
        BlockController bc = GameManager.instance.getCurrentBlockController();
        // The charge effect sits 0.15 behind the player and is shown for as long as the camera
        // shakes.
        magicChargeBlueGo.transform.position = Player.instance.transform.position - new Vector3(0, 0, 0.15f);
        magicChargeBlueGo.SetActive(true);
        Camera.main.DOShakeRotation(cameraShakeAndMagicChargeLifeTime, new Vector3(0.7f, 0.7f, 0f), 15, 30f, false);

        yield return new WaitForSeconds(cameraShakeAndMagicChargeLifeTime);

        magicChargeBlueGo.SetActive(false);
        // The camera jumps back 0.3 and then tweens forward 0.3 over 0.2 s, a recoil that ends
        // where it started.
        Camera.main.transform.position -= new Vector3(0, 0, 0.3f);

        var pos = Camera.main.transform.position.z + 0.3f;
        Camera.main.transform.DOMoveZ(pos, 0.2f);
        Player.instance.playFireAnim();
        Player.instance.doShootingAnimation();

        frozenParticleSystem.transform.position = Player.instance.transform.position;
        frozenParticleSystem.gameObject.SetActive(true);
        frozenParticleSystem.Play();

        // The frozen particle reaches the z of halka in 0.3 s; only then are the slices grouped
        // and dropped and the block painted.
        frozenParticleSystem.transform.DOMove(new Vector3(0, Player.instance.transform.position.y - 0.2f, bc.halka.transform.position.z), 0.3f).OnComplete(() => {
            frozenParticleSystem.gameObject.SetActive(false);
            if (bc != null) {
                doGravityEffect(bc.transform.position, getGroupListForBlockController(bc));
                bc.paintAll();
            }
        });

        if (bc != null) {
            // The particle stream starts together with the frozen particle, not after it.
            SendParticleForPerfectMode(bc.halka.transform.position.z);
        }
    }
}
