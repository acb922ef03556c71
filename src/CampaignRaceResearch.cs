/*
 * Holds one race's level on every research path and its current project. Entries are keyed by path
 * type from CampaignConfig. availableResearch is the offered subset: it is regenerated when empty
 * and after each completed level. A project runs StartResearch to reset progress, then
 * ApplyResearch to add points, and CheckFinishedResearch unlocks the next level and offers new
 * choices. CampaignSightInfo, also here, keeps one visibility status per race.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CampaignRaceResearch
{
	private CampaignRace race;
	/// <summary>
	/// Holds one entry per configured path; a duplicate type in the config makes Dictionary.Add
	/// throw.
	/// </summary>
	private Dictionary<ResearchPath.Type, ResearchEntry> research = new Dictionary<ResearchPath.Type, ResearchEntry>();
	private List<ResearchEntry> availableResearch = new List<ResearchEntry>();

	public bool currentlyResearching
	{
		get;
		private set;
	}

	public ResearchPath.Type currentResearchType
	{
		get;
		private set;
	}

	public int amountResearched
	{
		get;
		private set;
	}

	public CampaignRaceResearch(CampaignRace race)
	{
		this.race = race;
		for(int i = 0; i < CampaignConfig.instance.researchPaths.Length; i++)
		{
			research.Add(CampaignConfig.instance.researchPaths[i].type, new ResearchEntry(CampaignConfig.instance.researchPaths[i]));

		}

		GenerateNewChoices();
	}

	/// <summary>
	/// Entries start from the config's starting unlocks and are then overwritten by saved levels.
	/// The saved researchTypes and researchUnlock lists are read as index-aligned pairs. The
	/// offered choices are restored as saved, without being regenerated.
	/// </summary>
	public CampaignRaceResearch(CampaignRace race, CampaignRaceSaveData saveData)
	{
		this.race = race;
		for(int i = 0; i < CampaignConfig.instance.researchPaths.Length; i++)
		{
			research.Add(CampaignConfig.instance.researchPaths[i].type, new ResearchEntry(CampaignConfig.instance.researchPaths[i]));
		}

		for(int i = 0; i < saveData.researchTypes.Count; i++)
		{
			research[(ResearchPath.Type)saveData.researchTypes[i]].UnlockLevel(saveData.researchUnlock[i]);
		}

		currentlyResearching = saveData.currentlyResearching;
		currentResearchType = (ResearchPath.Type)saveData.currentResearchType;
		amountResearched = saveData.amountResearched;

		for(int i = 0; i < saveData.currentResearchChoices.Count; i++)
		{
			availableResearch.Add(research[(ResearchPath.Type)saveData.currentResearchChoices[i]]);
		}
	}

	public ResearchEntry GetResearchEntry(ResearchPath.Type type)
	{
		if(research.ContainsKey(type))
		{
			return research[type];
		}
		else
		{
			return null;
		}
	}

	public List<ResearchEntry> GetAllEntries()
	{
		return research.Values.ToList();
	}

	/// <summary>
	/// Regenerates choices only when the list is empty, and returns the live list.
	/// </summary>
	public List<ResearchEntry> GetAvailableChoices()
	{
		if(availableResearch.Count == 0)
		{
			GenerateNewChoices();
		}
		return availableResearch;
	}

	/// <summary>
	/// The rank is limited by the number of structure names (3 names allow ranks 0 to 2). The
	/// matching improvement path's current int value must then be at least the rank, and with no
	/// level unlocked that value is -1, so even rank 0 is refused. Types without a case are always
	/// allowed.
	/// </summary>
	public bool CanBuildType(MapNode.Type type, int rankToUse)
	{
		if(rankToUse > CampaignConfig.instance.typeInfo[(int)type].structureNames.Length - 1)
		{
			return false;
		}
		switch(type)
		{
			case MapNode.Type.Base:
				return research[ResearchPath.Type.BaseImprovement].CurrentIntValue() >= rankToUse;
			case MapNode.Type.Planet:
				return research[ResearchPath.Type.PlanetImprovement].CurrentIntValue() >= rankToUse;
			case MapNode.Type.Mine:
				return research[ResearchPath.Type.MineImprovement].CurrentIntValue() >= rankToUse;
			case MapNode.Type.Research:
				return research[ResearchPath.Type.LabImprovement].CurrentIntValue() >= rankToUse;
			default:
				return true;
		}
	}

	/// <summary>
	/// Completes a project immediately: if nothing is running it starts a random offered choice,
	/// then adds exactly the required amount so CheckFinishedResearch unlocks the level.
	/// currentResearchType still names the finished path afterwards, which the sight check relies
	/// on. With no choices it returns before any popup.
	/// </summary>
	public void FinishCurrent()
	{
		//If there was no research, just pick one
		if(!currentlyResearching)
		{
			List<ResearchEntry> choices = GetAvailableChoices();
			if(choices.Count == 0)
			{
				return;
			}
			StartResearch(choices[Random.Range(0, choices.Count)].researchPath.type);
		}
		ApplyResearch(GetAmountNeededForResearch());
		if(currentResearchType == ResearchPath.Type.SightRange)
		{
			CampaignSightManager.instance.DetermineCurrentSight();
		}
		CampaignEventPopupManager.instance.ShowFinishedResearch();
	}

	/// <summary>
	/// Can regenerate the choice list as a side effect before answering.
	/// </summary>
	public bool AllFinished()
	{
		if (availableResearch.Count > 0)
		{
			return false;
		}
		else
		{
			//Generate some more and check again
			GenerateNewChoices();
			return availableResearch.Count == 0;
		}
	}

	public ResearchEntry GetEntry(ResearchPath.Type type)
	{
		return research[type];
	}

	/// <summary>
	/// Indexes intValues by the current level without a -1 guard, so FleetSize needs level 0 or
	/// higher. GetSightRange and GetMoveRange make the same assumption.
	/// </summary>
	public int GetMaxFleetSize()
	{
		return research[ResearchPath.Type.FleetSize].researchPath.intValues[research[ResearchPath.Type.FleetSize].currentUnlockLevel];
	}

	/// <summary>
	/// Level 1 of ShipUnlocks enables cruisers, and level 2 enables cruisers and capital ships.
	/// </summary>
	public bool CanUseCruisers()
	{
		return research[ResearchPath.Type.ShipUnlocks].currentUnlockLevel >= 1;
	}

	public bool CanUseCapital()
	{
		return research[ResearchPath.Type.ShipUnlocks].currentUnlockLevel >= 2;
	}

	public float GetSightRange()
	{
		if(race.type == Race.Type.Insurgency)
		{
			return research[ResearchPath.Type.SightRange].researchPath.floatValues[research[ResearchPath.Type.SightRange].currentUnlockLevel] * CampaignConfig.instance.insurgencyBonusVision;
		}
		return research[ResearchPath.Type.SightRange].researchPath.floatValues[research[ResearchPath.Type.SightRange].currentUnlockLevel];
	}

	public void StartResearch(ResearchPath.Type type)
	{
		currentResearchType = type;
		currentlyResearching = true;
		amountResearched = 0;
	}

	public float GetMoveRange()
	{
		return research[ResearchPath.Type.FleetMovement].researchPath.floatValues[research[ResearchPath.Type.FleetMovement].currentUnlockLevel];
	}

	public float GetBuildingCostModifer()
	{
		return RaceConfig.instance.GetRace(race.type).buildingCostMod;
	}

	public int GetBuildingDefenseBonus()
	{
		int raceMod = RaceConfig.instance.GetRace(race.type).buildingDefenseMod;
		// The Max keeps an unresearched value of -1 from lowering the race bonus.
		int researchMod = Mathf.Max(0, research[ResearchPath.Type.StructureDefense].CurrentIntValue());
		return raceMod + researchMod;
	}

	//Returns true if the research is fully funded
	public bool ApplyResearch(int researchIncome)
	{
		// Returns false when no project is running, without recording the points.
		if(!currentlyResearching)
		{
			return false;
		}
		amountResearched += researchIncome;
		return CheckFinishedResearch();
	}

	private bool CheckFinishedResearch()
	{
		// Example: required 50, with 45 stored plus 10 added giving 55; the level unlocks and
		// progress resets to 0. Any surplus points are discarded.
		if(amountResearched >= research[currentResearchType].GetRequiredResearch(research[currentResearchType].currentUnlockLevel+1))
		{
			currentlyResearching = false;
			research[currentResearchType].UnlockLevel(research[currentResearchType].currentUnlockLevel+1);
			amountResearched = 0;
			GenerateNewChoices();
			return true;
		}
		return false;
	}

	public int GetAmountNeededForResearch()
	{
		if(!currentlyResearching)
		{
			return 0;
		}
		return research[currentResearchType].GetRequiredResearch(research[currentResearchType].currentUnlockLevel+1);
	}

	public void CancelCurrent()
	{
		currentlyResearching = false;
		amountResearched = 0;
	}

	public ResearchEntry GetCurrentResearch()
	{
		return research[currentResearchType];
	}

	//Called when all research has been unlocked, or at the start of a game
	private void GenerateNewChoices()
	{
		// FleetSize is always offered first while unfinished. The rest are drawn from the shuffled
		// candidates: each pass averages the next-level ranks, tests candidates in order with the
		// low or high chance times the path weight, and takes the first success. Example: ranks 1
		// and 3 average 2, so rank 1 uses lowRankResearchChance. A pass where every roll fails
		// adds nothing and the loop tries again.
		List<ResearchEntry> candidates = new List<ResearchEntry>();
		availableResearch.Clear();
		//Determine available research entries
		var unfinished = from researchEntry in research.Values
						where researchEntry.IsFinished() == false
					   select researchEntry;
		foreach(ResearchEntry entry in unfinished)
		{
			candidates.Add(entry);
		}

		//Handle the max fleet size
		if(candidates.Contains(research[ResearchPath.Type.FleetSize]))
		{
			candidates.Remove(research[ResearchPath.Type.FleetSize]);
			availableResearch.Add(research[ResearchPath.Type.FleetSize]);
		}

		//Add some choices
		candidates.Shuffle(new System.Random());
		while(availableResearch.Count < CampaignConfig.instance.maxResearchChoices && candidates.Count > 0)
		{
			float threshold = 0f;
			for(int i = 0; i < candidates.Count; i++)
			{
				threshold += candidates[i].researchPath.researchRank[candidates[i].currentUnlockLevel + 1];
			}
			threshold /= candidates.Count;
			for(int i = 0; i < candidates.Count; i++)
			{
				float testChance = (candidates[i].researchPath.researchRank[candidates[i].currentUnlockLevel + 1] <= threshold) ? CampaignConfig.instance.lowRankResearchChance : CampaignConfig.instance.highRankResearchChance;
				testChance *= candidates[i].researchPath.weight;
				if(Random.value < testChance)
				{
					availableResearch.Add(candidates[i]);
					// The break restarts the pass after removal, so indexes stay valid and the
					// average is recomputed without the chosen entry.
					candidates.RemoveAt(i);
					break;
				}
			}
		}
	}
}

/// <summary>
/// Has four slots indexed by the integer value of Race.Type, all starting Undiscovered.
/// </summary>
public class CampaignSightInfo
{
	public CampaignSightInfo.SightStatus[] factionStatuses;

	public CampaignSightInfo()
	{
		factionStatuses = new SightStatus[4];
		for(int i = 0; i < factionStatuses.Length; i++)
		{
			factionStatuses[i] = SightStatus.Undiscovered;
		}
	}

	public enum SightStatus
	{
		Visible = 0, Hidden = 1, Undiscovered = 2
	}

	/// <summary>
	/// From Undiscovered, only Visible is accepted, unless overrideUndiscovered allows any status;
	/// setting Hidden on an undiscovered slot is ignored. Once discovered, any status is stored,
	/// including Undiscovered.
	/// </summary>
	public void SetSightStatus(SightStatus newStatus, Race.Type race, bool overrideUndiscovered = false)
	{
		SightStatus status = factionStatuses[(int)race];
		if(status == SightStatus.Undiscovered)
		{
			if(newStatus == SightStatus.Visible || overrideUndiscovered)
			{
				factionStatuses[(int)race] = newStatus;
			}
		}
		else if(status != SightStatus.Undiscovered)
		{
			factionStatuses[(int)race] = newStatus;
		}
	}

	public SightStatus GetSightStatus(Race.Type race)
	{
		return factionStatuses[(int) race];
	}
}
