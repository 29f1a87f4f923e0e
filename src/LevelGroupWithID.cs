/*
 * Editor-creatable asset that stores an ordered list of levels.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Level", menuName = "MyObjects/CustomLevelGroup")]
public class LevelGroupWithID : ScriptableObject
{
    public List<LevelInfoWithID> levels;
}
