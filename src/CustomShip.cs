using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ship of a custom fleet: which prefab (by shipId within its race), its saved weapons,
/// experience and control group.
/// </summary>
[System.Serializable]
public class CustomShip
{
	public string shipId;
	public int raceId;
	public int experience;
	public int controlGroup;
	public List<CustomShipWeapon> weapons;

	[System.NonSerialized]
	Ship ship;

	public CustomShip(string shipId, int raceId, List<CustomShipWeapon> weapons, int experience, int controlGroup)
	{
		this.shipId = shipId;
		this.raceId = raceId;
		this.weapons = weapons ?? new List<CustomShipWeapon>();
		this.experience = experience;
		this.controlGroup = controlGroup;
	}

	public CustomShip(Ship ship, int raceId, List<CustomShipWeapon> weapons, int experience, int controlGroup)
		: this(ship.shipId, raceId, weapons, experience, controlGroup)
	{
		this.ship = ship;
	}

	/// <summary>
	/// The prefab's Ship component (not a spawned ship), found by shipId among the race's available
	/// ships, then among every race's.
	/// </summary>
	public Ship GetShip()
	{
		if (ship != null)
			return ship;
		List<Race> races = RaceConfig.instance.races;
		if (raceId >= 0 && raceId < races.Count)
			ship = FindShip(races[raceId]);
		for (int i = 0; ship == null && i < races.Count; i++)
			ship = FindShip(races[i]);
		if (ship == null)
			Debug.LogError("No ship prefab with id " + shipId);
		return ship;
	}

	Ship FindShip(Race race)
	{
		if (race == null || race.availableShips == null)
			return null;
		for (int i = 0; i < race.availableShips.Length; i++)
		{
			if (race.availableShips[i] == null)
				continue;
			Ship prefabShip = race.availableShips[i].GetComponent<Ship>();
			if (prefabShip != null && prefabShip.shipId == shipId)
				return prefabShip;
		}
		return null;
	}

	/// <summary>
	/// The weapon saved for the component's slot, or the component's own weapon when none is saved.
	/// </summary>
	public CustomShipWeapon GetSavedWeapon(WeaponComponent weaponComponent)
	{
		for (int i = 0; i < weapons.Count; i++)
		{
			if (weapons[i].weaponIndex == weaponComponent.weaponSlot.index && weapons[i].weaponDirection != (int)WeaponComponent.Direction.Carrier)
				return weapons[i];
		}
		return CustomShipWeapon.GetCustomShipWeapon(weaponComponent);
	}

	/// <summary>
	/// As GetSavedWeapon for any saveable component; a carrier bay matches the saved Carrier entry.
	/// </summary>
	public CustomShipWeapon GetSavedComponent(Component component)
	{
		WeaponComponent weaponComponent = component as WeaponComponent;
		if (weaponComponent != null)
			return GetSavedWeapon(weaponComponent);
		if (component is CarrierBayHandler)
		{
			for (int i = 0; i < weapons.Count; i++)
			{
				if (weapons[i].weaponDirection == (int)WeaponComponent.Direction.Carrier)
					return weapons[i];
			}
		}
		return CustomShipWeapon.GetSavedComponent(component);
	}
}
