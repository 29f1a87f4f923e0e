/*
 * ScriptableObject asset, created from the asset menu, that holds an ordered list of LevelInfo
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Level", menuName = "MyObjects/CustomLevel")]
public class CustomLevelSystem : ScriptableObject
{
    public List<LevelInfo> levelList;
}
