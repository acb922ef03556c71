/*
 * Plain data snapshots of fleets and races for saving and loading. Each constructor copies a live
 * object, storing references to nodes and move plans as ids and enums as integers.
 * CampaignRaceResearch reads the race data back when loading.
 */
using System.Collections.Generic;

public class CampaignFleetSaveData
{
	public int nodeId;
	public int race;
	public float strength;
	public bool hasActed;
	public int id;
	public CustomFleetSaveData customFleetData;
	public int experienceModifier;
	public List<int> plannedMoves = new List<int>();

	public CampaignFleetSaveData() {}

	public CampaignFleetSaveData(CampaignFleet fleet)
	{
		// Nodes and move plans are saved as their ids, not as objects.
		this.nodeId = fleet.currentNode.id;
		this.race = (int)fleet.race;
		this.hasActed = fleet.hasActed;
		this.strength = fleet.strength;
		this.id = fleet.id;
		this.experienceModifier = fleet.experienceModifier;
		// A fleet without a custom fleet leaves customFleetData null, and GetCustomFleet then
		// generates one from strength.
		if(fleet.customFleet != null)
		{
			customFleetData = new CustomFleetSaveData(fleet.customFleet);
		}
		if(fleet.movePlans != null)
		{
			for(int i = 0; i < fleet.movePlans.Count; i++)
			{
				plannedMoves.Add(fleet.movePlans[i].id);
			}
		}
	}

	public CustomFleet GetCustomFleet(Race fleetRace, bool canUseCruiser, bool canUseCapital)
	{
		if(customFleetData == null)
		{
			return CustomFleet.GenerateCustomFleet(fleetRace, strength, canUseCruiser, canUseCapital);
		}
		else
		{
			CustomFleet savedFleet = customFleetData.GetCustomFleet();
			// A stored fleet of another race is regenerated from strength unless the saved race
			// is All.
			if(savedFleet.raceId != race && race != (int)Race.Type.All)
			{
				return CustomFleet.GenerateCustomFleet(fleetRace, strength, canUseCruiser, canUseCapital);
			}
			return customFleetData.GetCustomFleet();
		}
	}
}

public class CampaignRaceSaveData
{
	public int homeworldId;
	public int race;
	public int credits;
	public bool handledStartPhase;
	public int fleetSizeUnlock;
	public int fleetMoveUnlock;
	public int sightRangeUnlock;

	public bool currentlyResearching;
	public int currentResearchType;
	public int amountResearched;
	public List<int> currentResearchChoices = new List<int>();
	/// <summary>
	/// researchTypes and researchUnlock are index-aligned: entry i stores the level of path i.
	/// </summary>
	public List<int> researchTypes = new List<int>();
	public List<int> researchUnlock = new List<int>();

	public bool lost;

	public List<CampaignFleetSaveData> savedFleets = new List<CampaignFleetSaveData>();

	public CampaignRaceSaveData() {}

	public CampaignRaceSaveData(CampaignRace campaignRace)
	{
		this.homeworldId = campaignRace.homeworld.id;
		this.race = (int)campaignRace.type;
		this.handledStartPhase = campaignRace.handledStartPhase;
		this.credits = campaignRace.raceEconomy.credits;
		this.currentlyResearching = campaignRace.research.currentlyResearching;
		this.currentResearchType = (int)campaignRace.research.currentResearchType;
		this.amountResearched = campaignRace.research.amountResearched;
		this.lost = campaignRace.lost;
		// Reading the choices can regenerate them if the list is empty, so saving can fill it.
		List<ResearchEntry> choices = campaignRace.research.GetAvailableChoices();
		for(int i = 0; i < choices.Count; i++)
		{
			this.currentResearchChoices.Add((int)choices[i].researchPath.type);
		}
		List<CampaignFleet> fleets = campaignRace.raceAi.GetFleets();
		for(int i = 0; i < fleets.Count; i++)
		{
			this.savedFleets.Add(new CampaignFleetSaveData(fleets[i]));
		}

		//Handle research
		for(int i = 0; i < CampaignConfig.instance.researchPaths.Length; i++)
		{
			this.researchTypes.Add((int)CampaignConfig.instance.researchPaths[i].type);
			this.researchUnlock.Add(campaignRace.research.GetEntry(CampaignConfig.instance.researchPaths[i].type).currentUnlockLevel);
		}
	}
}
