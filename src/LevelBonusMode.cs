/*
 * An editor-created asset listing bonus stages, each giving diamond indexes, a ball count, a
 * movement speed and a movement type.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelBonusMode", menuName = "MyObjects/LevelBonusMode")]
public class LevelBonusMode : ScriptableObject
{
    public List<BonusStageInfo> levels;
}

[System.Serializable]
public class BonusStageInfo
{
    public List<int> diamondIndexes;
    public int ballCount, movementSpeed;
    public MovementType movementType;
}
