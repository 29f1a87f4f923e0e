/*
 * Moves a bonus particle container between pairs of marker transforms chosen by the current level,
 * then flashes its images one at a time. Start schedules animate by name five seconds after the
 * component starts. animate tweens the container with DOTween and starts doFlashing by name, so
 * renaming either method breaks those string calls. activeParticleIndex persists between runs, so
 * each flash continues the image cycle where the last one stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class BonusParticleAnimator : MonoBehaviour
{

    public Transform bonusParticleContainer;
    public List<Image> particleImageList;

    public Transform BonusP0_0;
    public Transform BonusP0_1;
    public Transform BonusP1_0;
    public Transform BonusP1_1;
    public Transform BonusP2_0;
    public Transform BonusP2_1;
    public Transform BonusP3_0;
    public Transform BonusP3_1;


    public int activeParticleIndex = 0;
    public static BonusParticleAnimator instance = null;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Invoke("animate", 5.0f);
    }


    /// <summary>
    /// With Bonus3ActiveStatus set, the pair comes from level % 3: level 7 gives 1, which moves
    /// from P0_0 to P1_1, and a remainder of 0 moves nothing. Otherwise level % 5 picks the pair:
    /// level 7 gives 2, which moves from P1_0 to P1_1, and multiples of 5 move nothing. Flashing
    /// starts in every case.
    /// </summary>
    public void animate()
    {
        int level = GameManager.instance.LEVEL;


        if (Values.Bonus3ActiveStatus)
        {
            if (level % 3 == 1)
            {
                bonusParticleContainer.position = BonusP0_0.position;
                bonusParticleContainer.DOMove(BonusP1_1.position, 1.0f);
            }
            else if (level % 3 == 2)
            {
                bonusParticleContainer.position = BonusP2_0.position;
                bonusParticleContainer.DOMove(BonusP3_1.position, 1.0f);
            }
        }
        else if (level % 5 == 1)
        {
            bonusParticleContainer.position = BonusP0_0.position;
            bonusParticleContainer.DOMove(BonusP0_1.position, 1.0f);
        }
        else if (level % 5 == 2)
        {
            bonusParticleContainer.position = BonusP1_0.position;
            bonusParticleContainer.DOMove(BonusP1_1.position, 1.0f);
        }
        else if (level % 5 == 3)
        {
            bonusParticleContainer.position = BonusP2_0.position;
            bonusParticleContainer.DOMove(BonusP2_1.position, 1.0f);
        }
        else if (level % 5 == 4)
        {
            bonusParticleContainer.position = BonusP3_0.position;
            bonusParticleContainer.DOMove(BonusP3_1.position, 1.0f);
        }

        StartCoroutine("doFlashing");

    }

    /// <summary>
    /// Each frame hides the current image and shows the next for about 1.25 seconds of frame time,
    /// then hides the last one so every image ends hidden.
    /// </summary>
    IEnumerator doFlashing()
    {
        float timer = 1.25f;

        while (timer >= 0)
        {
            particleImageList[activeParticleIndex % particleImageList.Count].enabled = false;
            activeParticleIndex = (activeParticleIndex + 1) % particleImageList.Count;
            particleImageList[activeParticleIndex % particleImageList.Count].enabled = true;
            yield return new WaitForEndOfFrame();
            timer -= Time.deltaTime;
        }

        particleImageList[activeParticleIndex % particleImageList.Count].enabled = false;
    }




}
