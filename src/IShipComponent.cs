/*
 * Contract for ship components initialised with faction, player number and control.
 */
using UnityEngine;

public interface IShipComponent
{
    void Init(int faction, int playerNum, bool hasControl);
}
