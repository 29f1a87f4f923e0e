/*
 * Implements IPerfectMode as a freeze. doPerfect stops the current block's ring rotation, flies
 * the frozen particle effect from the player to the ring over 0.4 seconds, then starts a fill on
 * every obstacle under the ring and passes fillUpTime*3 (0.9 s) to
 * PerfectManager.perfectModeStopThread. stopPerfect runs the matching de-fill and passes
 * deFillTime to perfectFinishedDelayly. afterStopPerfect resumes rotation. The second ring,
 * outerCircleType1, is touched only when Values.CiftEngelActiveStatus is set.
 */
using DG.Tweening;
using UnityEngine;

class FreezePerfectMode:IPerfectMode{
	
	float fillUpTime=0.3f;
	float deFillTime=1f;
	float freezingTime=1f;
	
	public void doPerfect(){
		BlockController bc=GameManager.instance.getCurrentBlockController();
		if(bc!=null){
			bc.outerCircle.StopRotation();
			if(Values.CiftEngelActiveStatus)
				bc.outerCircleType1.StopRotation();

			PerfectManager.instance.frozenParticleSystem.transform.position=Player.instance.transform.position;
			PerfectManager.instance.frozenParticleSystem.gameObject.SetActive(true);
			PerfectManager.instance.frozenParticleSystem.Play();
			PerfectManager.instance.frozenParticleSystem.transform.DOMove(new Vector3(0,Player.instance.transform.position.y-0.2f,bc.halka.transform.position.z),0.4f).OnComplete(()=>{
				PerfectManager.instance.frozenParticleSystem.gameObject.SetActive(false);
				// Each direct child of the ring must carry TimeFillForOuterObstacles, or
				// GetComponent returns null and the call throws.
				foreach(Transform item in bc.outerCircle.transform){
					item.GetComponent<TimeFillForOuterObstacles>().StartFill(fillUpTime);
				}
				
				if(Values.CiftEngelActiveStatus)
				foreach(Transform item in bc.outerCircleType1.transform){
					item.GetComponent<TimeFillForOuterObstacles>().StartFill(fillUpTime);
				}
				
				PerfectManager.instance.perfectModeStopThread(fillUpTime*3);

			});
		}
	}
	
	public void stopPerfect(){
		BlockController bc=GameManager.instance.getCurrentBlockController();
		if(bc!=null && bc.outerCircle!=null){
			foreach(Transform item in bc.outerCircle.transform){
				item.GetComponent<TimeFillForOuterObstacles>().startDeFill(deFillTime);
			}
			
			if(Values.CiftEngelActiveStatus)
			foreach(Transform item in bc.outerCircleType1.transform){
				item.GetComponent<TimeFillForOuterObstacles>().startDeFill(deFillTime);
			}

			PerfectManager.instance.perfectFinishedDelayly(deFillTime);
		}   
	}

	public void afterStopPerfect () {
		BlockController bc=GameManager.instance.getCurrentBlockController();
		if(bc!=null){
			bc.outerCircle.continueRotation();
		}
		
		if(Values.CiftEngelActiveStatus && bc!=null)
			bc.outerCircleType1.continueRotation();
	}
	
	public bool canPlayerShoot (){
		return true;
	}
	
	public bool canPlayerBeKilled(){
		return false;
	}
	
}
