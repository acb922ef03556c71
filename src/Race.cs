using UnityEngine;

/// <summary>
/// One playable faction's data, held in RaceConfig.races at the index of its type.
/// </summary>
[System.Serializable]
public class Race
{
	// The four factions must stay 0-3: the campaign indexes its races, sight slots and random
	// picks by these values.
	public enum Type
	{
		Commonwealth,
		Deism,
		Drudge,
		Insurgency,
		None,
		All
	}

	public Type type;
	public int raceId;
	public string raceName;
	public string description;
	public string abilityDescription;
	public string playDescription;
	public Sprite icon;
	public Color color = Color.white;

	// Fleets
	public GameObject[] availableShips;
	public GameObject[] mothershipPrefabs;
	public GameObject[] turretPrefabs;
	public Power[] racialPowers;
	public NameRandomizer fleetNameRandomizer;
	public float battleConstructionMod = 1f;

	// Campaign bonuses; bonusLootMod is indexed by MapNode.Type
	public float[] bonusLootMod;
	public float buildingCostMod = 1f;
	public int buildingDefenseMod;

	public override string ToString()
	{
		return raceName;
	}
}
