/*
 * A ScriptableObject asset that defines one research path. Its arrays are indexed by unlock level,
 * and researchNames sets how many levels exist.
 */
using UnityEngine;

public class ResearchPath : ScriptableObject
{
	public enum Type
	{
		FleetMovement,
		SightRange,
		FleetSize,
		ShipUnlocks,
		MineImprovement,
		LabImprovement,
		PlanetImprovement,
		BaseImprovement,
		StructureDefense,
		
		LaserBonus,
		HealBonus,
		MissileBonus,
		MassBonus,
		StrikecraftBonus,
		ShieldBonus,
		HullBonus
	}

	public Type type;
	/// <summary>
	/// Indexed by the level being unlocked.
	/// </summary>
	public int[] researchCosts;
	/// <summary>
	/// Used to compare choices, where a higher rank counts as more advanced.
	/// </summary>
	public int[] researchRank;
	public string[] researchNames;
	public string[] researchDescriptions;
	public bool[] startingUnlocks;
	//Int Values used with queries
	public int[] intValues;
	//Float Values used with queries
	public float[] floatValues;
	/// <summary>
	/// Multiplies this path's chance of being offered in GenerateNewChoices.
	/// </summary>
	public float weight = 1.0f;

	public bool IsBuildingUpgrade()
	{
		// True only for the four building improvement paths.
		return type == Type.BaseImprovement || type == Type.LabImprovement || type == Type.MineImprovement || type == Type.PlanetImprovement;
	}
}
