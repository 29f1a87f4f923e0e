/*
 * Implements IPerfectMode for a mode that halts the current block's outer rings, ends the player's
 * running shot, and sends the frozen particle effect from the player to the ring before handing
 * the block to PerfectManager's gravity effect. Shooting is blocked only while that 0.4 second
 * tween runs, and the player can't be killed in this mode. When there is no current block,
 * doPerfect does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

class DestroyObstacleMode:IPerfectMode{
	
	bool playerCanShoot=true;
	
	public void doPerfect(){
		BlockController bc=GameManager.instance.getCurrentBlockController();
		if(bc!=null){
			bc.outerCircle.StopRotation();
			if(Values.CiftEngelActiveStatus)
				bc.outerCircleType1.StopRotation();
			
			Player.instance.doPerfectShootClicked();
			// Cleared until the tween below completes, and canPlayerShoot reports this flag to
			// MyUpdate's gate.
			playerCanShoot=false;
			PerfectManager.instance.frozenParticleSystem.transform.position=Player.instance.transform.position;
			PerfectManager.instance.frozenParticleSystem.gameObject.SetActive(true);
			PerfectManager.instance.frozenParticleSystem.Play();
			PerfectManager.instance.frozenParticleSystem.transform.DOMove(new Vector3(0,Player.instance.transform.position.y-0.2f,bc.halka.transform.position.z),0.4f).OnComplete(()=>{
				playerCanShoot=true;
				PerfectManager.instance.frozenParticleSystem.gameObject.SetActive(false);
				PerfectManager.instance.doGravityEffect(bc.transform.position,PerfectManager.instance.getGroupListForBlockController(bc));
			});
		}

	}
	
	public void stopPerfect(){
		
	}

	public void afterStopPerfect () {
		
	}

	public bool canPlayerShoot (){
		return playerCanShoot;
	}
	
	public bool canPlayerBeKilled(){
		return false;
	}
	
}
