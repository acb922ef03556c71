using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One faction in a campaign: its homeworld, research, AI, economy and fleets, and its own turn
/// start. The start-of-turn work runs once per turn, guarded by the saved handledStartPhase,
/// since a reloaded save fires the turn start again.
/// </summary>
[System.Serializable]
public class CampaignRace
{
	public Race.Type type;
	public MapNode homeworld;
	public CampaignRaceResearch research;
	public CampaignRaceAi raceAi;
	public CampaignRaceEconomy raceEconomy;
	public bool finishedOrders;
	public bool handledStartPhase;
	public bool lost { get; private set; }

	// Systems the player lost since their last turn, shown at its start
	List<MapNode> lostSystems = new List<MapNode>();

	/// <summary>
	/// Battle bonuses from the race's LaserBonus...HullBonus research.
	/// </summary>
	public DamageModifiers damageMods
	{
		get
		{
			DamageModifiers mods = new DamageModifiers();
			mods.hullMod = GetResearchFloat(ResearchPath.Type.HullBonus);
			mods.shieldMod = GetResearchFloat(ResearchPath.Type.ShieldBonus);
			mods.strikecraftMod = GetResearchInt(ResearchPath.Type.StrikecraftBonus);
			mods.laserMod = GetResearchFloat(ResearchPath.Type.LaserBonus);
			mods.massMod = GetResearchFloat(ResearchPath.Type.MassBonus);
			mods.rocketMod = GetResearchFloat(ResearchPath.Type.MissileBonus);
			mods.healMod = GetResearchFloat(ResearchPath.Type.HealBonus);
			return mods;
		}
	}

	/// <summary>
	/// A new race on a new map. The economy comes last, because its first income update reads the
	/// research and the AI's fleets.
	/// </summary>
	public CampaignRace(Race.Type type)
	{
		this.type = type;
		research = new CampaignRaceResearch(this);
		raceAi = new CampaignRaceAi(this);
		raceEconomy = new CampaignRaceEconomy(this, CampaignConfig.instance.startingCredits);
		CampaignMapManager.OnFinishMapSetup += SetupStartingFleets;
		Subscribe();
	}

	/// <summary>
	/// A race restored from a save; its map nodes must already be in mapNodeDict. Fleets are
	/// restored afterwards through LoadFleet.
	/// </summary>
	public CampaignRace(CampaignRaceSaveData saveData)
	{
		type = (Race.Type)saveData.race;
		research = new CampaignRaceResearch(this, saveData);
		raceAi = new CampaignRaceAi(this);
		raceEconomy = new CampaignRaceEconomy(this, saveData.credits);
		if (CampaignMapManager.instance.mapNodeDict.ContainsKey(saveData.homeworldId))
			homeworld = CampaignMapManager.instance.mapNodeDict[saveData.homeworldId];
		lost = saveData.lost;
		handledStartPhase = saveData.handledStartPhase;
		Subscribe();
	}

	void Subscribe()
	{
		CampaignTurnManager.OnStartOrderPhase += HandleStartOrderPhase;
		CampaignTurnManager.OnFinishOrderPhase += HandleFinishOrderPhase;
	}

	public void Cleanup()
	{
		CampaignTurnManager.OnStartOrderPhase -= HandleStartOrderPhase;
		CampaignTurnManager.OnFinishOrderPhase -= HandleFinishOrderPhase;
		CampaignMapManager.OnFinishMapSetup -= SetupStartingFleets;
	}

	bool IsPlayer()
	{
		return type == CampaignPlayerManager.instance.playerRace;
	}

	/// <summary>
	/// AI races start with a free fleet at their homeworld; the player starts with none.
	/// </summary>
	void SetupStartingFleets()
	{
		CampaignMapManager.OnFinishMapSetup -= SetupStartingFleets;
		if (!IsPlayer() && !lost)
			raceAi.SetupStartingFleets();
	}

	/// <summary>
	/// Takes the node nearest the position as the race's homeworld. It keeps or gets terrain (the
	/// victory count ignores empty terrain) and loses any distress signal.
	/// </summary>
	public void SetupHomeworld(List<MapNode> mapNodes, Vector3 position)
	{
		MapNode nearest = null;
		float nearestDistance = float.MaxValue;
		for (int i = 0; i < mapNodes.Count; i++)
		{
			if (mapNodes[i] == null || mapNodes[i].type == MapNode.Type.Homeworld)
				continue;
			float distance = Vector3.Distance(mapNodes[i].position, position);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = mapNodes[i];
			}
		}
		if (nearest == null)
		{
			Debug.LogError("No node left for the homeworld of " + type);
			return;
		}

		homeworld = nearest;
		// The owner is set first, so the defence bonus of the race's research applies.
		homeworld.owner = type;
		if (homeworld.terrain == MapNode.TerrainType.Empty)
			homeworld.terrain = MapNode.TerrainType.Planetary;
		homeworld.hasDistressSignal = false;
		homeworld.isAmbush = false;
		homeworld.SetType(MapNode.Type.Homeworld);
	}

	/// <summary>
	/// Restores saved fleets at their nodes, with their acted state, experience, ships and plans.
	/// AI races' fleets get their AI again.
	/// </summary>
	public void LoadFleet(List<CampaignFleetSaveData> savedFleets)
	{
		if (savedFleets == null)
			return;
		for (int i = 0; i < savedFleets.Count; i++)
		{
			CampaignFleetSaveData saveData = savedFleets[i];
			if (!CampaignMapManager.instance.mapNodeDict.ContainsKey(saveData.nodeId))
			{
				Debug.LogError("Saved fleet " + saveData.id + " is on an unknown node " + saveData.nodeId);
				continue;
			}
			MapNode node = CampaignMapManager.instance.mapNodeDict[saveData.nodeId];
			CreateFleet(saveData.hasActed, node, saveData, Mathf.RoundToInt(saveData.strength), !IsPlayer(), false, saveData.id);
		}
	}

	/// <summary>
	/// A new fleet of the player's, built at a node.
	/// </summary>
	public CampaignFleet CreateFleet(MapNode startNode, int size)
	{
		return CreateFleet(false, startNode, null, size, !IsPlayer(), true, -1);
	}

	/// <summary>
	/// Builds a fleet at startNode with the given strength. saveData, when given, restores its
	/// experience, custom fleet and planned moves; useAi gives it a CampaignFleetAi; determineSight
	/// recomputes sight with the new fleet. An id of -1 takes a new id.
	/// </summary>
	public CampaignFleet CreateFleet(bool hasActed, MapNode startNode, CampaignFleetSaveData saveData, int strength, bool useAi, bool determineSight, int id)
	{
		GameObject fleetObject = Object.Instantiate(CampaignConfig.instance.campaignFleetPrefab);
		CampaignFleet fleet = fleetObject.GetComponent<CampaignFleet>();
		fleet.Init(this, strength, id);
		fleet.SetStartNode(startNode);

		if (saveData != null)
		{
			fleet.strength = saveData.strength;
			fleet.SetExperienceModifier(saveData.experienceModifier);
			fleet.SetCustomFleet(saveData.GetCustomFleet(RaceConfig.instance.GetRace(type), research.CanUseCruisers(), research.CanUseCapital()));
			if (saveData.plannedMoves != null && saveData.plannedMoves.Count > 0)
			{
				List<MapNode> plans = new List<MapNode>();
				for (int i = 0; i < saveData.plannedMoves.Count; i++)
				{
					if (CampaignMapManager.instance.mapNodeDict.ContainsKey(saveData.plannedMoves[i]))
						plans.Add(CampaignMapManager.instance.mapNodeDict[saveData.plannedMoves[i]]);
				}
				fleet.SetPlannedMoves(plans);
			}
		}

		fleet.SetActionAvailable(!hasActed);

		if (useAi)
			fleetObject.AddComponent<CampaignFleetAi>().Init(fleet);

		if (determineSight)
			CampaignSightManager.instance.CheckDetermineSight(type);

		return fleet;
	}

	public bool HasMovePlans()
	{
		List<CampaignFleet> fleets = raceAi.GetFleets();
		for (int i = 0; i < fleets.Count; i++)
		{
			if (fleets[i] != null && fleets[i].HasMovePlan())
				return true;
		}
		return false;
	}

	public void AddLostSystem(MapNode mapNode)
	{
		if (!lostSystems.Contains(mapNode))
			lostSystems.Add(mapNode);
	}

	public void SetLost(bool newState)
	{
		lost = newState;
	}

	void HandleStartOrderPhase(Race.Type turn)
	{
		if (turn != type)
			return;

		finishedOrders = false;
		if (!handledStartPhase)
		{
			StartTurn();
			handledStartPhase = true;
		}

		if (!IsPlayer())
			CampaignPlayerManager.instance.HandleRaceAi(this);
	}

	void HandleFinishOrderPhase(Race.Type turn)
	{
		if (turn == type)
			handledStartPhase = false;
	}

	/// <summary>
	/// Refreshes the race's nodes and fleets, pays its income (AI income scaled by the campaign
	/// difficulty) and research, and gives the player the start-of-turn hints.
	/// </summary>
	void StartTurn()
	{
		List<MapNode> mapNodes = CampaignMapManager.instance.mapNodes;
		for (int i = 0; i < mapNodes.Count; i++)
		{
			if (mapNodes[i] != null && mapNodes[i].owner == type)
				mapNodes[i].StartTurn();
		}

		List<CampaignFleet> fleets = raceAi.GetFleets();
		for (int i = 0; i < fleets.Count; i++)
		{
			if (fleets[i] != null)
				fleets[i].SetActionAvailable(true);
		}

		bool player = IsPlayer();
		raceEconomy.CalculateIncome(player ? 1f : CampaignPlayerManager.instance.difficultyEconomyModifier);
		bool finishedResearch = research.ApplyResearch(raceEconomy.researchIncome);
		if (finishedResearch && research.GetCurrentResearch().researchPath.type == ResearchPath.Type.SightRange)
			CampaignSightManager.instance.DetermineCurrentSight();

		if (player)
		{
			if (finishedResearch)
				CampaignEventPopupManager.instance.ShowFinishedResearch();
			CampaignEventPopupManager.instance.HandleStartTurn();
			CampaignEventPopupManager.instance.ShowIncome(raceEconomy.income);
			if (lostSystems.Count > 0)
			{
				CampaignEventPopupManager.instance.HandleLostSystems(new List<MapNode>(lostSystems));
				lostSystems.Clear();
			}
		}
	}

	float GetResearchFloat(ResearchPath.Type pathType)
	{
		ResearchEntry entry = research.GetResearchEntry(pathType);
		return entry != null ? entry.GetFloatValue() : 0f;
	}

	int GetResearchInt(ResearchPath.Type pathType)
	{
		ResearchEntry entry = research.GetResearchEntry(pathType);
		return entry != null ? entry.GetIntValue() : 0;
	}
}
