/*
 * Sets up every WeaponComponent below a ship and keeps their gun rotations in step across the
 * network. The server initializes the weapons with control, records each gun's rotation in the
 * synced list, and republishes a value only when the gun has moved more than MIN_CHANGE degrees.
 * Clients ease their guns toward those values. Init also caches the longest front and broadside
 * ranges, which the range and direction queries use to tell the ship's movement where its guns can
 * reach. Init must run first; until then, FixedUpdate does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Linq;

[NetworkSettings (channel = 2, sendInterval = 0.2f)]
[RequireComponent(typeof(Ship))]
public class WeaponComponentHandler : NetworkBehaviour
{

	const float MIN_CHANGE = 2;
	const float ROT_SPEED = 2;

	public WeaponComponent.Direction preferredDirection;

	public bool targetsEnemies{ get; private set; }
	public bool targetsFriendlies{ get; private set; }

	public bool inUse;

	Ship ship;
	List<WeaponComponent> weapons;

	float maxRangeFront;
	float maxRangeSide;
	float maxRange;

	/// <summary>
	/// Indexed in the same order as weapons, since the server fills it from that list in Init.
	/// </summary>
	public SyncListFloat rot = new SyncListFloat();

	public void Init(Ship ship)
	{
		this.ship = ship;
		weapons = GetComponentsInChildren<WeaponComponent>().ToList<WeaponComponent>();

		targetsEnemies = false;
		targetsFriendlies = false;
		foreach(WeaponComponent weapon in weapons)
		{
			// Reloads each weapon from the config by its own id, so the settings come from
			// WeaponConfig rather than from the prefab.
			weapon.SetWeapon(GetWeaponId(weapon));
			// The bonus passed on adds the ship's experience bonus to its damage bonus for this
			// weapon type; only the server gets control, so only it targets and fires.
			weapon.Init(ship.faction, ship.playerNum, isServer, ship.experienceBonus + ship.damageMods.GetBonusDamage(weapon.weapon.weaponType));
			if(weapon.targetsEnemy)
				targetsEnemies = true;
			else
				targetsFriendlies = true;
		}

		if(GetComponent<CarrierBayHandler>() != null)
			GetComponent<CarrierBayHandler>().weapon = WeaponConfig.instance.GetWeapon(GetCarrierId(GetComponent<CarrierBayHandler>()));

		GetComponent<TargetingHandler>().SetTargetsEnemies(targetsEnemies);

		if(isServer)
		{
			// Init rotations
			foreach(WeaponComponent weapon in weapons)
				rot.Add(weapon.GetRotation()); // Starting rot
		}
		FindMaxRange();
	}

	string GetWeaponId(WeaponComponent weapon)
	{
		return weapon.weapon.weaponId;
	}
	string GetCarrierId(CarrierBayHandler bay)
	{
		return bay.weapon.weaponId;
	}

	void FixedUpdate()
	{
		if(isServer)
		{
			// Update rotations
			SetRotation();

			// Update InUse
			inUse = CheckInUse();
		}
		else
			UpdateRotation();
	}

	void SetRotation()
	{
		if(weapons == null) return;

		for(int i = 0; i < weapons.Count; i++)
		{
			// Since we add the sync list values in the server, we don't need
			// to worry about ArgumentOutOfRangeExceptions
			if(Mathf.Abs(rot[i] - weapons[i].GetRotation()) > MIN_CHANGE)
			{
				rot[i] = weapons[i].GetRotation(); ;
			}
		}
	}
	void UpdateRotation()
	{
		if(weapons == null || rot == null) return;

		// Uses the shorter of the two lists, because the synced values may not have arrived on a
		// client yet.
		for(int i = 0; i < Mathf.Min(weapons.Count, rot.Count); i++)
		{
			// Moves a fraction of ROT_SPEED times deltaTime toward the synced angle each step, so
			// clients approach it smoothly instead of snapping.
			weapons[i].SetRotation(Mathf.LerpAngle(weapons[i].GetRotation(), rot[i], ROT_SPEED * Time.deltaTime));
		}
	}

	bool CheckInUse()
	{
		if(weapons == null || weapons.Count == 0) return false;

		for(int i = 0; i < weapons.Count; i++)
		{
			if(weapons[i].InUse())
				return true;
		}
		return false;
	}

	public string GetInGameWeaponDescription()
	{
		string broadsideWeapons = string.Empty;
		string frontWeapons = string.Empty;
		string displayText = string.Empty;

		List<int> broadsideSlotIndices = new List<int>();
		List<int> frontSlotIndices = new List<int>();
		for(int i = 0; i < weapons.Count; i++)
		{
			if(weapons[i].direction == WeaponComponent.Direction.Broadside)
			{
				// Weapons that share a slot index in the same direction are listed once. Anything
				// that is not Broadside, Carrier included, goes under the prow heading.
				if(broadsideSlotIndices.Contains(weapons[i].weaponSlot.index))
					continue;
				broadsideSlotIndices.Add(weapons[i].weaponSlot.index);
				broadsideWeapons += (weapons[i].weapon.weaponName + "\n");
			}
				
			else
			{
				if(frontSlotIndices.Contains(weapons[i].weaponSlot.index))
					continue;
				frontSlotIndices.Add(weapons[i].weaponSlot.index);
				frontWeapons += (weapons[i].weapon.weaponName + "\n");
			}
		}

		if(frontWeapons.Length > 0)
		{
			displayText += "<i><size=33>Prow Weapons</size></i>\n";
			displayText += frontWeapons +"\n";
		}
		if(broadsideWeapons.Length > 0)
		{
			displayText += "<i><size=33>Broadside Weapons</size></i>\n";
			displayText += broadsideWeapons;
		}
		
		return displayText;
	}

	void FindMaxRange()
	{
		// A direction with no counted weapons keeps float.MinValue, so WithinRange never succeeds
		// for it. Carrier weapons count toward neither range.
		maxRangeFront = float.MinValue;
		maxRangeSide = float.MinValue;
		foreach(WeaponComponent weapon in weapons)
		{
			if(!weapon.usedForRangeCalc)
				continue;
			
			if(weapon.direction == WeaponComponent.Direction.Broadside)
			{
				if(weapon.range > maxRangeSide)
					maxRangeSide = weapon.range;
			}
			else if(weapon.direction == WeaponComponent.Direction.Front)
			{
				if(weapon.range > maxRangeFront)
					maxRangeFront = weapon.range;
			}
		}
		maxRange = Mathf.Max(maxRangeSide, maxRangeFront);
	}

	public bool WithinRange(Vector3 targetPos, WeaponComponent.Direction direction)
	{
		if(direction == WeaponComponent.Direction.Broadside)
			return Vector3.Distance(targetPos, transform.position) * 1.1f < maxRangeSide;
		else
			return Vector3.Distance(targetPos, transform.position) * 1.1f < maxRangeFront;
	}

	public float GetMaxRange()
	{
		return maxRange;
	}

	public WeaponComponent.Direction GetBestDirectionInRange(float range)
	{
		if(preferredDirection == WeaponComponent.Direction.Broadside)
			return maxRangeSide >= range || range > maxRangeFront ? WeaponComponent.Direction.Broadside : WeaponComponent.Direction.Front;
		else
			return maxRangeFront >= range || range > maxRangeSide ? WeaponComponent.Direction.Front : WeaponComponent.Direction.Broadside;
	}

	public float GetOptimalRange()
	{
		// A carrier with bombers uses the bay's range; otherwise the result is 80% of the
		// preferred side's longest range.
		if(GetComponent<CarrierBayHandler>() != null && GetComponent<CarrierBayHandler>().maxBombers > 0)
			return GetComponent<CarrierBayHandler>().maxRange;

		if(preferredDirection == WeaponComponent.Direction.Broadside)
			return maxRangeSide * 0.8f;
		else
			return maxRangeFront * 0.8f;
	}

	public List<WeaponComponent> GetWeapons()
	{
		return weapons;
	}
}
