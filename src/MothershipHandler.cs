/*
 * Registers its game object as the mothership of the controlling player's fleet.
 */
using UnityEngine;

public class MothershipHandler : MonoBehaviour
{
  private Ship ship;

  public void Init(Ship ship)
	{
    this.ship = ship;
    ship.controllingPlayer.fleet.mothership = gameObject;
	}
}
