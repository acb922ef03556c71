/*
 * Keeps one race's credits and per-turn income. UpdateIncome sums the income and research of owned
 * nodes, subtracts fleet upkeep and stores the results. Credits change only through ChangeCredits,
 * which AttemptBuy and CalculateIncome both use.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignRaceEconomy
{
	public CampaignRace race;
	public int credits;
	public int income;
	public int researchIncome;

	/// <summary>
	/// UpdateIncome reads race.raceAi, so the race's AI must already be set when this runs.
	/// </summary>
	public CampaignRaceEconomy(CampaignRace race, int startingCredits)
	{
		this.race = race;
		this.credits = startingCredits;
		UpdateIncome();
	}

	/// <summary>
	/// Example: a base cost of 150 with a modifier of 0.9 gives 135.
	/// </summary>
	public int DetermineCost(MapNode.Type type, int rank)
	{
		return Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].buildCost[rank] * race.research.GetBuildingCostModifer());
	}

	public bool CanAfford(MapNode.Type type, int rank)
	{
		if(type == MapNode.Type.Empty)
		{
			return false;
		}
		return credits >= DetermineCost(type, rank);
	}

	public bool CanAfford(int cost)
	{
		return credits >= cost;
	}

	/// <summary>
	/// Credits are deducted only when they cover the full cost; otherwise nothing changes.
	/// </summary>
	public bool AttemptBuy(int cost)
	{
		if(!CanAfford(cost))
		{
			return false;
		}
		else
		{
			ChangeCredits(-cost);
			return true;
		}
	}

	public void ChangeCredits(int value)
	{
		credits += value;
	}

	/// <summary>
	/// The income multiplied by the modifier is truncated to an integer. Example: income 7 and
	/// modifier 0.5 add 3. A negative income lowers credits, and nothing stops them going below
	/// zero.
	/// </summary>
	public void CalculateIncome(float modifier = 1f)
	{
		UpdateIncome();
		ChangeCredits((int)(income * modifier));
	}

	public void UpdateIncome()
	{
		int total = 0;
		int researchTotal = 0;
		for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
		{
			if(CampaignMapManager.instance.mapNodes[i].owner == race.type)
			{
				total += CampaignMapManager.instance.mapNodes[i].GetIncome();
				researchTotal += CampaignMapManager.instance.mapNodes[i].GetResearch();
			}
		}

		List<CampaignFleet> fleets = race.raceAi.GetFleets();
		for(int i = 0; i < fleets.Count; i++)
		{
			total -= DetermineUpkeep(fleets[i]);
		}

		income = total;
		researchIncome = researchTotal;
	}

	/// <summary>
	/// Upkeep uses the rounded fleet strength. Example: strength 12.4 with upkeepPerFleetPoint 2
	/// costs 24.
	/// </summary>
	private int DetermineUpkeep(CampaignFleet fleet)
	{
		return CampaignConfig.instance.upkeepPerFleetPoint * Mathf.RoundToInt(fleet.strength);
	}
}
