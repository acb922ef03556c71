/*
 * Contract for components that can report their WeaponSlot.
 */
using UnityEngine;

public interface ISaveableComponent
{
    WeaponSlot GetWeaponSlot();
}
