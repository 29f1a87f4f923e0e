/*
 * Drops a group of obstacle slices under physics. startDropping moves this object, reparents the
 * slices under it and pushes its Rigidbody. releaseChildren later resets and hides every slice
 * found beneath it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerfectModeGravityDropper : MonoBehaviour {

	public void releaseChildren(){
		foreach(DroppingObstacleSlice item in transform.GetComponentsInChildren<DroppingObstacleSlice>()){
			if(item!=null){
				item.resetToOriginalPosition();
				item.gameObject.SetActive(false);
			}
		}
	}

	public void startDropping(Vector3 newPos,List<DroppingObstacleSlice> children){
		transform.position=newPos;
		float totalRot=0;
		foreach(DroppingObstacleSlice item in children){
			totalRot+=item.transform.eulerAngles.z;
			item.transform.parent=transform;
		}
		totalRot=totalRot/children.Count;
		GetComponent<Rigidbody>().useGravity=true;

		// Average z rotation picks the sideways push: above 180 degrees pushes toward +x,
		// otherwise toward -x. An empty list gives 0/0 = NaN, which takes the -x branch.
		if(totalRot>180)	
		GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(50,80),UnityEngine.Random.Range(100,150),0));
		else
		GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(50,80)*-1,UnityEngine.Random.Range(100,150),0));

	}


}
