/*
 * Serializable record of a weapon: ship index, weapon ID, direction type and weapon index.
 */
using UnityEngine;

[System.Serializable()]
public struct WeaponInfo
{
    public int shipIndex;
    public string weaponId;
    public int directionType;
    public int weaponIndex;
}
