/*
 * Declaration order matters, because WorldMapNodeMission scans these values from last to first.
 */
using UnityEngine;

public enum Difficulty 
{
    Normal,
    Hard,
    RedWedding
}
