/*
 * Holds per-sequence level and endless road objects set in the Inspector and, outside
 * developmentMode, hides every endless road at Start, leaving the level roads as they are.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RoadSequences{
	public List<GameObject> roadsForLevels;
	public List<GameObject> roadsForEndless;
}


public class RoadControlForControl : MonoBehaviour {
	
	public List<RoadSequences> roadsSequences;
	public bool developmentMode;
	private void Start () {
		if(!developmentMode){
			for(int i=0;i<roadsSequences.Count;i++){
				for(int j=0;j<roadsSequences[i].roadsForEndless.Count;j++){
					roadsSequences[i].roadsForEndless[j].SetActive(false);
				}
			}
		}
	}
}
