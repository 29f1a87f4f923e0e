/*
 * Starts the near-miss effect on the current block by stopping its rings, switching to one of two
 * textures and handing the visuals to PerfectManager. While this mode runs, the player cannot be
 * killed.
 */
using UnityEngine;
using System;

class NearMissMode : IPerfectMode {
    private bool playerCanShoot;

    public void doPerfect() {
        BlockController bc = GameManager.instance.getCurrentBlockController();
        if (bc != null) {
            bc.outerCircle.StopRotation();
            if (Values.CiftEngelActiveStatus) {
                bc.outerCircleType1.StopRotation();
            }
            // Integer Random.Range excludes its upper bound, so the index is 0 or 1.
            ColorManager.instance.updateGokkusagiTextureFromSettings(UnityEngine.Random.Range(0, 2));

            PerfectManager.instance.doNearMissPerfectAnimation();
        }
    }

    public void stopPerfect() {
    }

    public void afterStopPerfect() {

    }

    public bool canPlayerShoot() {
        return playerCanShoot;
    }

    public bool canPlayerBeKilled() {
        return false;
    }
}
