/*
 * Places a glass-break effect at a block, tints one of two pre-built broken pieces with a material
 * chosen by game mode, shows it, and triggers a sound and a vibration. startBreaking records both
 * pieces' local positions before showing one. reset puts those positions back, re-enables every
 * child and hides both pieces, so it relies on a prior startBreaking; before any call, the stored
 * positions are still Vector3.zero.
 */
using UnityEngine;

public class GlassBreaker : MonoBehaviour
{
    public GameObject part1;

    public GameObject part2;

    private Vector3 initialPos1, initialPos2;

    public void startBreaking(Blocks blocks)
    {
        if (blocks != null)
        {
            // The effect sits at the block's x and y, with z 0.5 beyond the explosion position.
            // When blocks is null, the position is left unchanged.
            transform.position = new Vector3(blocks.transform.position.x,
                                            blocks.transform.position.y,
                                            (blocks.blockController.explosionPosition.position.z + 0.4f + 0.1f));
        }

        //reset rotation
        transform.localEulerAngles = Vector3.zero;

        // The positions are captured on every call, so whatever the pieces' positions are at this
        // moment become what reset restores.
        initialPos1 = part1.transform.localPosition;
        initialPos2 = part2.transform.localPosition;

        Material sharedMat = null;

        // Bonus mode reads the shared material of the first child of the current controller's
        // bonus circle. Map mode uses the controller's map material. In either mode, sharedMat
        // stays null when there is no current controller.
        if (GameManager.instance.isInBonusMode())
        {
            if (GameManager.instance.getCurrentBlockController() != null)
            {
                sharedMat = GameManager.instance.getCurrentBlockController().bonusCircle.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;
            }
        }
        else if (GameManager.instance.isInMapMode())
        {
            if (GameManager.instance.getCurrentBlockController() != null)
                sharedMat = GameManager.instance.getCurrentBlockController().mapLevelMaterial;
        }
        else
        {
            // The material alternates by parity: lastChildIndex when it is 0 or more, otherwise
            // remainingLife. For example, lastChildIndex 3 is odd and gives the Ic2 material, and
            // remainingLife 4 gives the Ic material.
            if (blocks.lastChildIndex > -1)
                sharedMat = blocks.lastChildIndex % 2 == 0 ? ColorManager.instance.getIcMaterial() : ColorManager.instance.getIc2Material();
            else
                sharedMat = blocks.remainingLife % 2 == 0 ? ColorManager.instance.getIcMaterial() : ColorManager.instance.getIc2Material();
        }

        // Both pieces are hidden first so that only the one picked below becomes visible.
        part1.SetActive(false);
        part2.SetActive(false);

        //randomly choose the breaking part
        int i = Random.Range(1, 3);
        // Random.Range with integers excludes the upper bound, so i is 1 or 2 and exactly one
        // piece is shown.
        if (i == 1)
        {
            foreach (Transform child in part1.transform)
            {
                // Each child is switched back on so that none left inactive from an earlier use
                // stays hidden.
                child.gameObject.SetActive(true);

                child.GetComponent<MeshRenderer>().material = sharedMat;
            }

            part1.SetActive(true);
        }
        else if (i == 2)
        {
            foreach (Transform child in part2.transform)
            {
                child.gameObject.SetActive(true);

                child.GetComponent<MeshRenderer>().material = sharedMat;
            }

            part2.SetActive(true);
        }

        SoundManager.instance.playSound();

        VibrationManager.instance.doVibrate();
    }

    /// <summary>
    /// Restores the start state so the next startBreaking begins from the recorded positions with
    /// both pieces hidden.
    /// </summary>
    public void reset()
    {
        part1.transform.localPosition = initialPos1;
        part2.transform.localPosition = initialPos2;

        foreach (Transform child in part1.transform)
        {
            child.gameObject.SetActive(true);
        }
        foreach (Transform child in part2.transform)
        {
            child.gameObject.SetActive(true);
        }
        part1.SetActive(false);
        part2.SetActive(false);
    }
}
