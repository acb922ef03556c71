using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of custom ships of one race. Its cost and size are both the ships' summed fleet
/// points, so a campaign fleet's strength matches its custom fleet while they agree.
/// </summary>
[System.Serializable]
public class CustomFleet
{
	const int GENERATION_ATTEMPTS = 15;

	public List<CustomShip> customShips;
	public string fleetName;
	public int raceId;

	public int cost
	{
		get
		{
			int total = 0;
			for (int i = 0; i < customShips.Count; i++)
				total += customShips[i].GetShip().fleetCost;
			return total;
		}
	}

	public int size
	{
		get { return cost; }
	}

	public int cruisers
	{
		get { return CountClass(Ship.Class.Cruiser); }
	}

	public int battleships
	{
		get { return CountClass(Ship.Class.Battleship); }
	}

	public CustomFleet(int raceId, string fleetName, List<CustomShip> customShips)
	{
		this.raceId = raceId;
		this.fleetName = fleetName;
		this.customShips = customShips ?? new List<CustomShip>();
	}

	int CountClass(Ship.Class shipClass)
	{
		int count = 0;
		for (int i = 0; i < customShips.Count; i++)
		{
			if (customShips[i].GetShip().shipClass == shipClass)
				count++;
		}
		return count;
	}

	public List<CustomShip> GetShips()
	{
		return new List<CustomShip>(customShips);
	}

	public void UpdateFleet(string newName, List<CustomShip> newShips)
	{
		fleetName = newName;
		customShips = new List<CustomShip>(newShips);
	}

	public void SetMinExperience(int minExperience)
	{
		for (int i = 0; i < customShips.Count; i++)
			customShips[i].experience = Mathf.Max(customShips[i].experience, minExperience);
	}

	/// <summary>
	/// The experience is split evenly between the ships, then each share is divided by the ship's
	/// fleet cost (integer division), as CampaignFleetGrid shows it.
	/// </summary>
	public void ApplyExperience(int experience)
	{
		if (customShips.Count == 0 || experience <= 0)
			return;
		int perShip = experience / customShips.Count;
		for (int i = 0; i < customShips.Count; i++)
		{
			int shipCost = Mathf.Max(1, customShips[i].GetShip().fleetCost);
			customShips[i].experience += perShip / shipCost;
		}
	}

	/// <summary>
	/// Destroys ships worth about the damage and returns the fleet points actually removed.
	/// </summary>
	public float DetermineDamage(float damage)
	{
		return DestroyShips(DamageFleet(this, damage, false));
	}

	/// <summary>
	/// Removes the given ships and returns the fleet points they were worth.
	/// </summary>
	public float DestroyShips(List<CustomShip> destroyed)
	{
		float removed = 0f;
		if (destroyed == null)
			return removed;
		for (int i = 0; i < destroyed.Count; i++)
		{
			if (customShips.Remove(destroyed[i]))
				removed += destroyed[i].GetShip().fleetCost;
		}
		return removed;
	}

	public static bool CanUseShipClass(Ship.Class shipClass, bool canUseCruisers, bool canUseCapital)
	{
		if (shipClass == Ship.Class.Cruiser)
			return canUseCruisers;
		if (shipClass == Ship.Class.Battleship)
			return canUseCapital;
		return true;
	}

	/// <summary>
	/// Random ships of the race, of the allowed classes, whose fleet costs add up to the points
	/// (rounded). Like FleetAiHandler.ConstructRandomFleet it draws until the points are spent, but
	/// it stops when nothing affordable is left and keeps the closest of several tries.
	/// </summary>
	public static CustomFleet GenerateCustomFleet(Race race, float points, bool canUseCruisers = true, bool canUseCapital = true)
	{
		int target = Mathf.RoundToInt(points);
		List<Ship> candidates = new List<Ship>();
		if (race.availableShips != null)
		{
			for (int i = 0; i < race.availableShips.Length; i++)
			{
				Ship ship = race.availableShips[i] != null ? race.availableShips[i].GetComponent<Ship>() : null;
				if (ship != null && ship.fleetCost > 0 && CanUseShipClass(ship.shipClass, canUseCruisers, canUseCapital))
					candidates.Add(ship);
			}
		}

		List<Ship> best = new List<Ship>();
		int bestCost = 0;
		for (int attempt = 0; attempt < GENERATION_ATTEMPTS && bestCost < target; attempt++)
		{
			List<Ship> picked = new List<Ship>();
			int remaining = target;
			while (remaining > 0)
			{
				List<Ship> affordable = candidates.FindAll(s => s.fleetCost <= remaining);
				if (affordable.Count == 0)
					break;
				Ship choice = affordable[Random.Range(0, affordable.Count)];
				picked.Add(choice);
				remaining -= choice.fleetCost;
			}
			if (target - remaining > bestCost || attempt == 0)
			{
				best = picked;
				bestCost = target - remaining;
			}
		}

		List<CustomShip> ships = new List<CustomShip>();
		for (int i = 0; i < best.Count; i++)
			ships.Add(new CustomShip(best[i], race.raceId, new List<CustomShipWeapon>(), 0, 0));

		string name = race.fleetNameRandomizer != null ? race.fleetNameRandomizer.GetRandomName() : race.raceName + " Fleet";
		return new CustomFleet(race.raceId, name, ships);
	}

	/// <summary>
	/// Picks the ships lost to an amount of damage in fleet points, without removing them: random
	/// ships are taken while they fit in the damage left; a remainder of at least
	/// cutoffForDestruction of the cheapest survivor's cost takes that ship too. A side that lost
	/// gives every ship; one that did not keeps at least one ship.
	/// </summary>
	public static List<CustomShip> DamageFleet(CustomFleet fleet, float damage, bool lost)
	{
		if (fleet != null && lost)
			return fleet.GetShips();
		List<CustomShip> destroyed = new List<CustomShip>();
		if (fleet == null || damage <= 0f)
			return destroyed;

		List<CustomShip> candidates = new List<CustomShip>(fleet.customShips);
		candidates.Shuffle(new System.Random(Random.Range(0, int.MaxValue)));
		float remaining = damage;
		for (int i = 0; i < candidates.Count; i++)
		{
			int shipCost = candidates[i].GetShip().fleetCost;
			if (shipCost <= remaining)
			{
				destroyed.Add(candidates[i]);
				remaining -= shipCost;
			}
		}

		if (remaining > 0f)
		{
			CustomShip cheapest = null;
			for (int i = 0; i < candidates.Count; i++)
			{
				if (destroyed.Contains(candidates[i]))
					continue;
				if (cheapest == null || candidates[i].GetShip().fleetCost < cheapest.GetShip().fleetCost)
					cheapest = candidates[i];
			}
			if (cheapest != null && remaining / Mathf.Max(1, cheapest.GetShip().fleetCost) >= GetDestructionCutoff())
				destroyed.Add(cheapest);
		}

		KeepSurvivor(fleet, destroyed);
		return destroyed;
	}

	/// <summary>
	/// Picks the ships lost in a fought battle, without removing them: damageSpread is index-aligned
	/// with customShips, and a ship is lost when its damage reaches cutoffForDestruction of its
	/// fleet cost. A side that lost gives every ship; one that did not keeps at least one ship.
	/// </summary>
	public static List<CustomShip> DamageFleet(CustomFleet fleet, float[] damageSpread, bool lost)
	{
		if (fleet != null && lost)
			return fleet.GetShips();
		List<CustomShip> destroyed = new List<CustomShip>();
		if (fleet == null || damageSpread == null)
			return destroyed;

		float cutoff = GetDestructionCutoff();
		for (int i = 0; i < fleet.customShips.Count && i < damageSpread.Length; i++)
		{
			if (damageSpread[i] > 0f && damageSpread[i] >= fleet.customShips[i].GetShip().fleetCost * cutoff)
				destroyed.Add(fleet.customShips[i]);
		}

		KeepSurvivor(fleet, destroyed);
		return destroyed;
	}

	static float GetDestructionCutoff()
	{
		if (CampaignConfig.instance != null && CampaignConfig.instance.cutoffForDestruction > 0f)
			return CampaignConfig.instance.cutoffForDestruction;
		return 1f;
	}

	static void KeepSurvivor(CustomFleet fleet, List<CustomShip> destroyed)
	{
		if (destroyed.Count > 0 && destroyed.Count >= fleet.customShips.Count)
			destroyed.RemoveAt(destroyed.Count - 1);
	}
}
