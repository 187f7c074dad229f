/*
 * Three enum values naming the source of a hit.
 */
using UnityEngine;

public enum HitSource
{
    Army,
    Archer,
    Warrya
}
