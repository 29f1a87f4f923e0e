/*
 * Serializable level entry holding the list of stages that make it up.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelInfoWithID
{
    public List<StageInfoWithID> stages;
}
