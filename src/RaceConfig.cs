using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every race in Race.Type order (None and All included) and the experience rank rules.
/// </summary>
public class RaceConfig : MonoBehaviour
{
	public static RaceConfig instance;

	public List<Race> races = new List<Race>();

	// Experience
	public int experiencePerFleetPoint = 1;
	// Experience needed for rank 1, 2, ... in rising order; below the first is rank 0.
	public int[] rankExperience;
	// Stats grow by this fraction per rank, so rank 0 is always x1.
	public float bonusPerRank = 0.1f;

	public Color noRaceColor = Color.white;

	void Awake()
	{
		instance = this;
	}

	public Race GetRace(Race.Type type)
	{
		int index = (int)type;
		if (index >= 0 && index < races.Count && races[index] != null && races[index].type == type)
			return races[index];
		for (int i = 0; i < races.Count; i++)
		{
			if (races[i] != null && races[i].type == type)
				return races[i];
		}
		return null;
	}

	public Color GetRaceColor(Race.Type type)
	{
		Race race = GetRace(type);
		if (race == null)
			return noRaceColor;
		return race.color;
	}

	/// <summary>
	/// Steps from the current race by direction, wrapping at both ends and skipping None and All.
	/// </summary>
	public Race GetNextRace(int direction, Race current)
	{
		int index = races.IndexOf(current);
		if (index < 0)
			index = 0;
		int step = direction < 0 ? -1 : 1;
		for (int i = 0; i < races.Count; i++)
		{
			index = (index + step + races.Count) % races.Count;
			if (races[index].type != Race.Type.None && races[index].type != Race.Type.All)
				return races[index];
		}
		return current;
	}

	public int DetermineExperienceFromKills(List<CustomShip> destroyed)
	{
		int experience = 0;
		if (destroyed == null)
			return experience;
		for (int i = 0; i < destroyed.Count; i++)
			experience += experiencePerFleetPoint * destroyed[i].GetShip().fleetCost;
		return experience;
	}

	public int DetermineRank(int experience)
	{
		int rank = 0;
		if (rankExperience == null)
			return rank;
		for (int i = 0; i < rankExperience.Length; i++)
		{
			if (experience >= rankExperience[i])
				rank = i + 1;
			else
				break;
		}
		return rank;
	}

	public float GetBonusFromRank(int rank)
	{
		return 1f + bonusPerRank * Mathf.Max(0, rank);
	}
}
