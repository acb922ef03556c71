/*
 * Runs one race's computer-controlled turn. SetupTurn sorts map nodes into owned, neutral and
 * enemy lists, starts research if none is running, resets the construction candidates and gives
 * every fleet a target. HandleTurn and HandleBuild are then called repeatedly: each call advances
 * one fleet or makes one purchase decision, and its result tells whether anything was done. The
 * fleet list is shared with CampaignRaceEconomy for upkeep and with CampaignRaceSaveData for
 * saving. The node lists are rebuilt on each SetupTurn, and attemptingBuildNodes shrinks as nodes
 * are ruled out.
 */
using System.Collections.Generic;
using System.Linq;
using RAIN.Action;
using UnityEngine;

public class CampaignRaceAi
{
	private CampaignRace campaignRace;
	/// <summary>
	/// Loops over this list skip null entries instead of removing them.
	/// </summary>
	private List<CampaignFleet> fleets = new List<CampaignFleet>();
	private List<MapNode> enemyNodes = new List<MapNode>();
	private List<MapNode> neutralNodes = new List<MapNode>();
	private List<MapNode> ownedNodes = new List<MapNode>();
	/// <summary>
	/// Owned nodes still considered for construction this turn. SetupTurn refills it from
	/// ownedNodes, and BuildAvailableStructures removes nodes from it.
	/// </summary>
	private List<MapNode> attemptingBuildNodes = new List<MapNode>();

	public CampaignRaceAi(CampaignRace campaignRace)
	{
		this.campaignRace = campaignRace;
	}

	/// <summary>
	/// Income is recomputed only for the player's race, because each fleet's upkeep is subtracted
	/// from income.
	/// </summary>
	public void RegisterFleet(CampaignFleet fleet)
	{
		fleets.Add(fleet);
		if(fleet.race == CampaignPlayerManager.instance.playerRace)
		{
			//Update income for the player
			campaignRace.raceEconomy.UpdateIncome();
		}
	}

	public void UnregisterFleet(CampaignFleet fleet)
	{
		fleets.Remove(fleet);
		//Update income for the player
		if(CampaignPlayerManager.instance != null && fleet.race == CampaignPlayerManager.instance.playerRace)
		{
			campaignRace.raceEconomy.UpdateIncome();
		}
	}

	/// <summary>
	/// HandleBuild reads the lists filled here, so this must run at the start of each turn, before
	/// HandleBuild.
	/// </summary>
	public void SetupTurn()
	{
		enemyNodes.Clear();
		neutralNodes.Clear();
		ownedNodes.Clear();
		attemptingBuildNodes.Clear();
		
		//Configure the race's world view
		for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
		{
			if(CampaignMapManager.instance.mapNodes[i] == null)
			{
				continue;
			}
			// Nodes owned by this race are owned, nodes with owner None are neutral, and nodes of
			// any other race are enemy.
			if(CampaignMapManager.instance.mapNodes[i].owner == campaignRace.type)
			{
				ownedNodes.Add(CampaignMapManager.instance.mapNodes[i]);
			}
			else if(CampaignMapManager.instance.mapNodes[i].owner == Race.Type.None)
			{
				neutralNodes.Add(CampaignMapManager.instance.mapNodes[i]);
			}
			else
			{
				enemyNodes.Add(CampaignMapManager.instance.mapNodes[i]);
			}
		}

		//Choose new research
		if(!campaignRace.research.currentlyResearching && !campaignRace.research.AllFinished())
		{
			ChooseBestResearch();
		}

		//Reset the building nodes
		attemptingBuildNodes = new List<MapNode>(ownedNodes);

		// This runs after ownedNodes is filled, because retreat targets are chosen from it.
		AssignAttackFleets();
	}

	/// <summary>
	/// Returns true while work may remain. It waits while the order manager is processing;
	/// otherwise it runs the logic of the first fleet that has a CampaignFleetAi and has not acted,
	/// so one call advances at most one fleet. It returns false once every such fleet has acted.
	/// The same fleet is picked again until its logic sets hasActed.
	/// </summary>
	public bool HandleTurn()
	{
		//If the order manager is processing, leave until it's done
		if(CampaignOrderManager.instance.processing)
		{
			return true;
		}
		//Try each fleet
		for(int i = 0; i < fleets.Count; i++)
		{
			if(fleets[i] == null)
			{
				continue;
			}
			if(fleets[i].GetComponent<CampaignFleetAi>()!=null && fleets[i].hasActed == false)
			{
				fleets[i].GetComponent<CampaignFleetAi>().HandleLogic();
				return true;
			}
			else
			{
				continue;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false when the status and canBuild combination allows nothing, or when the roll for
	/// short money fails. It returns true when an attempt was made, even if the purchase inside it
	/// fails. Example: status AbleTo with canBuild true and buildFleetChance 0.3: a roll of 0.2
	/// builds a fleet, a roll of 0.5 builds structures.
	/// </summary>
	public bool HandleBuild()
	{
		bool canBuild = CheckCanBuild();
		FleetBuildStatus fleetStatus = CheckCanConstructFleet();
		if(fleetStatus == FleetBuildStatus.InsufficientIncome && canBuild)
		{
			BuildAvailableStructures();
		}
		else if(fleetStatus == FleetBuildStatus.NoLocation && canBuild)
		{
			BuildAvailableStructures();
		}
		else if(fleetStatus == FleetBuildStatus.InsufficentMoney)
		{
			// When credits are short for a fleet, structures are tried only if the race already
			// has fleets and the roll passes; canBuild is not checked in this branch.
			if(fleets.Count > 0 && Random.value <= CampaignAiConfig.instance.buildBuildingsWhenFleetUnavailableChance)
			{
				BuildAvailableStructures();
			}
			else
			{
				return false;
			}
		}
		else if(fleetStatus == FleetBuildStatus.AbleTo && canBuild)
		{
			if(Random.value < CampaignAiConfig.instance.buildFleetChance)
			{
				BuildFleet();
			}
			else
			{
				BuildAvailableStructures();
			}
		}
		else if(fleetStatus == FleetBuildStatus.AbleTo)
		{
			BuildFleet();
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each call buys at most one structure and drops the returned nodes from the candidates.
	/// Repeated calls therefore shrink attemptingBuildNodes until CheckCanBuild finds nothing.
	/// </summary>
	private void BuildAvailableStructures()
	{
		List<MapNode> fullyConstructed = ConstructStructure(attemptingBuildNodes);
		for(int i = 0; i < fullyConstructed.Count; i++)
		{
			attemptingBuildNodes.Remove(fullyConstructed[i]);
		}
	}

	/// <summary>
	/// A fleet whose strength is below retreatPercent of the maximum fleet size retreats to an
	/// owned node; every other fleet gets an attack target. Example: strength 30, maximum 100,
	/// retreatPercent 0.4 gives 0.3, so the fleet retreats. Every non-null fleet is expected to
	/// carry a CampaignFleetAi.
	/// </summary>
	private void AssignAttackFleets()
	{
		for(int i = 0; i < fleets.Count; i++)
		{
			if(fleets[i] == null)
			{
				continue;
			}
			if((fleets[i].strength / campaignRace.research.GetMaxFleetSize()) < CampaignAiConfig.instance.retreatPercent)
			{
				fleets[i].GetComponent<CampaignFleetAi>().SetTarget(CampaignPathfinding.FindIdealRetreatLocation(fleets[i], ownedNodes));
			}
			else
			{
				fleets[i].GetComponent<CampaignFleetAi>().SetTarget(CampaignPathfinding.FindIdealAttackLocation(fleets[i], fleets));
			}
		}
	}

	/// <summary>
	/// The price is costPerFleetPoint times the maximum fleet size (for example 5 × 20 = 100). If
	/// AttemptBuy fails, nothing is created. A new fleet always starts at full maximum size with
	/// the Conquer purpose.
	/// </summary>
	private void CreateFleet(MapNode startNode, bool haveToPay = true)
	{
		if(haveToPay)
		{
			if(!campaignRace.raceEconomy.AttemptBuy(CampaignConfig.instance.costPerFleetPoint*campaignRace.research.GetMaxFleetSize()))
			{
				return;
			}
		}

		CampaignFleet newFleet = campaignRace.CreateFleet(false, startNode, null, campaignRace.research.GetMaxFleetSize(), true, true, -1);
		newFleet.SetCustomFleet(CustomFleet.GenerateCustomFleet(RaceConfig.instance.GetRace(campaignRace.type), campaignRace.research.GetMaxFleetSize(), campaignRace.research.CanUseCruisers(), campaignRace.research.CanUseCapital()));
		newFleet.GetComponent<CampaignFleetAi>().SetPurpose(CampaignFleetAi.Purpose.Conquer);
		newFleet.gameObject.name = "Attack Fleet";
	}


	/// <summary>
	/// The starting fleet is placed on the homeworld without charging credits.
	/// </summary>
	public void SetupStartingFleets()
	{
		CreateFleet(campaignRace.homeworld, false);
	}

	/// <summary>
	/// Returns the live list, so callers see later registrations and removals.
	/// </summary>
	public List<CampaignFleet> GetFleets()
	{
		return fleets;
	}

	private float EvaluateFleetStrength()
	{
		float totalFleetStrength = 0f;
		for(int i = 0; i < fleets.Count; i++)
		{
			if(fleets[i] == null)
			{
				continue;
			}
			// Null fleets add nothing, and each fleet adds its strength scaled by fleetScoreMod.
			totalFleetStrength += fleets[i].strength * CampaignAiConfig.instance.fleetScoreMod;
		}
		return totalFleetStrength;
	}

	private float EvaluateInfrastructure()
	{
		float infrastructureScore = 0f;
		for(int i = 0; i < ownedNodes.Count; i++)
		{
			// scoreForStructure is indexed by the integer value of each owned node's type.
			infrastructureScore += CampaignAiConfig.instance.scoreForStructure[(int)ownedNodes[i].type];
		}
		return infrastructureScore;
	}

	/// <summary>
	/// True as soon as one candidate passes the building order's legality check and has not acted.
	/// Cost is checked later, in ConstructStructure.
	/// </summary>
	private bool CheckCanBuild()
	{
		CampaignOrder constructionOrder = CampaignConfig.instance.GetOrder("purchase_building");
		for(int i = 0; i < attemptingBuildNodes.Count; i++)
		{
			if(!constructionOrder.IsLegal(attemptingBuildNodes[i], campaignRace.type) || attemptingBuildNodes[i].hasActed)
			{
				continue;
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The checks run in order: credits first, then income against upkeep, then location. Example:
	/// maximum size 20, costPerFleetPoint 5 and upkeepPerFleetPoint 2 need 100 credits and income
	/// of at least 40. Locations come from attemptingBuildNodes, while BuildFleet searches
	/// ownedNodes.
	/// </summary>
	private FleetBuildStatus CheckCanConstructFleet()
	{
		CampaignOrder createFleetOrder = CampaignConfig.instance.GetOrder("purchase_ships");
		int maxFleetSize = campaignRace.research.GetMaxFleetSize();
		if((maxFleetSize * CampaignConfig.instance.costPerFleetPoint) > campaignRace.raceEconomy.credits)
		{
			return FleetBuildStatus.InsufficentMoney;
		}
		if((maxFleetSize * CampaignConfig.instance.upkeepPerFleetPoint) > campaignRace.raceEconomy.income)
		{
			return FleetBuildStatus.InsufficientIncome;
		}
		for(int i = 0; i < attemptingBuildNodes.Count; i++)
		{
			if(!createFleetOrder.IsLegal(attemptingBuildNodes[i], campaignRace.type) || attemptingBuildNodes[i].hasActed)
			{
				continue;
			}
			else
			{
				return FleetBuildStatus.AbleTo;
			}
		}
		return FleetBuildStatus.NoLocation;
	}

	private enum FleetBuildStatus
	{
		InsufficentMoney = 0, InsufficientIncome = 1, NoLocation = 2, AbleTo = 3
	}

	//Returns the nodes that should no longer be tried for building
	private List<MapNode> ConstructStructure(List<MapNode> candidates)
	{
		// Picks the legal, unacted and affordable candidate with the highest build score. A
		// candidate that fails to beat the running best is ruled out, but one that was best and is
		// later overtaken is not. Example: scores 3, 5, 4 build on the second, rule out the third
		// and keep the first for the next call.
		List<MapNode> ruledOut = new List<MapNode>();

		CampaignOrder constructionOrder = CampaignConfig.instance.GetOrder("purchase_building");
		MapNode toBuild = null;
		float bestScoreFound = float.MinValue;
		for(int i = 0; i < candidates.Count; i++)
		{
			//First check if the hex can build
			if(constructionOrder.IsLegal(candidates[i], campaignRace.type) && !candidates[i].hasActed && CanAfford(candidates[i]))
			{
				float buildValue = CampaignAiConfig.instance.CheckMaxBuildScore(candidates[i], campaignRace);
				if(buildValue > bestScoreFound)
				{
					bestScoreFound = buildValue;
					toBuild = candidates[i];
				}
				else
				{
					ruledOut.Add(candidates[i]);
				}
			}
			else
			{
				ruledOut.Add(candidates[i]);
			}
		}

		if(toBuild!=null)
		{
			MapNode.Type bestType = CampaignAiConfig.instance.DetermineBestConstructionType(toBuild, campaignRace);
			// If the best type is Empty or the purchase fails, toBuild is not ruled out and will
			// be tried again on the next call.
			if(bestType!= MapNode.Type.Empty)
			{
				// Cost is for the next rank up of the same type, or rank 0 of a new type, scaled by the
				// race's building cost modifier and rounded.
				if(campaignRace.raceEconomy.AttemptBuy(Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)bestType].buildCost[toBuild.type == bestType ? toBuild.rank+1 : 0] * campaignRace.research.GetBuildingCostModifer())))
				{
					CampaignOrderManager.instance.ChangeNodeType(toBuild, bestType);
					ruledOut.Add(toBuild);
				}
			}
		}
		else
		{
			// When no candidate qualifies, all of them are dropped, which ends construction
			// attempts for this turn.
			ruledOut.AddRange(candidates);
		}
		return ruledOut;
	}

	/// <summary>
	/// Prices the next rank when the best type matches the node's current type, or rank 0 of a new
	/// type. Type Empty is never affordable.
	/// </summary>
	private bool CanAfford(MapNode mapNode)
	{
		MapNode.Type bestType = CampaignAiConfig.instance.DetermineBestConstructionType(mapNode, campaignRace);
		return campaignRace.raceEconomy.CanAfford(bestType, mapNode.type == bestType ? mapNode.rank+1 : 0);
	}

	/// <summary>
	/// The shuffle reorders ownedNodes in place, so the fleet appears on a random legal, unacted
	/// node. That node's hasActed is set whether or not CreateFleet's purchase succeeded, and at
	/// most one fleet is attempted per call.
	/// </summary>
	private void BuildFleet()
	{
		//Shuffle the owned nodes
		ownedNodes.Shuffle(new System.Random());
		CampaignOrder constructionOrder = CampaignConfig.instance.GetOrder("purchase_ships");
		for(int i = 0; i < ownedNodes.Count; i++)
		{
			if(!constructionOrder.IsLegal(ownedNodes[i], campaignRace.type) || ownedNodes[i].hasActed)
			{
				continue;
			}
			CreateFleet(ownedNodes[i], true);
			ownedNodes[i].hasActed = true;
			return;
		}
	}

	/// <summary>
	/// Each choice is weighted by the rank of its next level divided by the total. Example: ranks
	/// 2, 4 and 6 total 12, giving weights 0.17, 0.33 and 0.5 and an average threshold of 4; choice
	/// 0 with rank 2 is at or below 4, so it is taken. Otherwise an offered ShipUnlocks path at or
	/// below average wins. After that, choices 1 onward are rolled in order, and the fallback is a
	/// uniform random pick.
	/// </summary>
	public void ChooseBestResearch()
	{
		//Start by getting all the research types the player can choose from
		List<ResearchEntry> choices = campaignRace.research.GetAvailableChoices();
		if(choices.Count == 0)
		{
			return;
		}

		//Determine each type's weight
		float[] finalWeights = new float[choices.Count];
		float rankTotal = 0f;
		for(int i = 0; i < choices.Count; i++)
		{
			rankTotal += choices[i].researchPath.researchRank[choices[i].currentUnlockLevel+1];
		}
		
		for(int i = 0; i < finalWeights.Length; i++)
		{
			finalWeights[i] = (choices[i].researchPath.researchRank[choices[i].currentUnlockLevel+1] / rankTotal);
		}

		//Determine the average cost and roll again for the cheapest type
		float threshold = rankTotal / finalWeights.Length;
		// The first choice is taken when its next rank is at or below average; index 0 holds FleetSize
		// whenever that path is unfinished.
		if(choices[0].researchPath.researchRank[choices[0].currentUnlockLevel+1] <= threshold  || finalWeights.Length == 1)
		{
			campaignRace.research.StartResearch(choices[0].researchPath.type);
			return;
		}

		ResearchEntry fleetProgress = campaignRace.research.GetResearchEntry(ResearchPath.Type.ShipUnlocks);
		if(fleetProgress != null)
		{
			if (choices.Contains(fleetProgress)
				&& fleetProgress.researchPath.researchRank[fleetProgress.currentUnlockLevel+1] <= threshold)
			{
				campaignRace.research.StartResearch(fleetProgress.researchPath.type);
				return;
			}
		}
		
		// Index 0 is skipped because it was already declined above. Each choice's chance grows
		// with its rank, so later choices are rolled only if the earlier rolls fail.
		for(int i = 1; i < finalWeights.Length; i++)
		{
			if(Random.value <= finalWeights[i])
			{
				campaignRace.research.StartResearch(choices[i].researchPath.type);
				return;
			}
		}

		campaignRace.research.StartResearch(choices[Random.Range(0,choices.Count)].researchPath.type);
		return;
	}
}
