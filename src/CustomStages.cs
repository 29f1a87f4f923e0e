/*
 * Asset holding an ordered list of stages, created from the editor's MyObjects menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CustomStages", menuName = "MyObjects/CustomStages")]
public class CustomStages : ScriptableObject
{
    public List<StageInfo> stages;
}
