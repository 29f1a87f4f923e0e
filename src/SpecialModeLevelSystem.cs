/*
 * Editor-creatable asset that holds a list of LevelInfo entries.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Level", menuName = "MyObjects/SpecialModeLevelSystem")]
public class SpecialModeLevelSystem : ScriptableObject {

	public List<LevelInfo> levelList;

}
