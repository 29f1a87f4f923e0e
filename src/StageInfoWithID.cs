/*
 * Serializable stage settings: group, index, two outer-circle movement types and debug text.
 */
using UnityEngine;

[System.Serializable]
public class StageInfoWithID
{
    public GroupName groupID;
    public int index;
    public MovementType outerCircleMovementType;
    public MovementType outerCircle2MovementType;
    public string debugText;
}
