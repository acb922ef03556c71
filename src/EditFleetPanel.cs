/*
 * A fleet editor shared by skirmish and campaign play. CreateNewFleet and EditExistingFleet fill
 * in the name, set up the selection panel with the race and the allowed ship classes, and set up
 * the choice panel with the point target and the UpdatePoints callback. SaveFleet picks the mode
 * by whether GameStateManager.instance exists. Skirmish saves go through FleetManager and push the
 * ship choices to the player's fleet. Otherwise the fleet is stored on the campaignFleet set by
 * EditCampaignFleet. A null customFleet marks a new fleet, and Cancel or a finished campaign save
 * clears the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditFleetPanel : MonoBehaviour
{
	public InputField nameInput;

	public FleetShipSelectionPanel selectionPanel;

	public FleetShipChoicePanel choicePanel;

	public Button[] finishButtons;

	Race chosenRace;

	CustomFleet customFleet;

	Player player;

	CampaignFleet campaignFleet;

	/// <summary>
	/// Only picks which alert text FinishCampaignChoice shows.
	/// </summary>
	bool editing;

	/// <summary>
	/// These fields are set only by EditCampaignFleet and read by RandomizeCampaignFleet.
	/// CreateNewFleet and EditExistingFleet use their own parameters instead.
	/// </summary>
	bool canUseCruisers = true;

	bool canUseCapital = true;

	public void CreateNewFleet(Race newRace, int target, bool canUseCruisers = true, bool canUseCapital = true)
	{
		nameInput.text = newRace.fleetNameRandomizer.GetRandomName();

		chosenRace = newRace;

		gameObject.SetActive(true);
		
		selectionPanel.Init(chosenRace, canUseCruisers, canUseCapital);
		
		choicePanel.Init(target, UpdatePoints);

		// Null tells the save methods to create a fleet rather than update one.
		customFleet = null;
    }

	void UpdatePoints()
	{
		selectionPanel.UpdatePoints();

		for (int i = 0; i < finishButtons.Length; i++)
		{
			// The finish buttons enable only when the points exactly equal the maximum. For
			// example, 95 of 100 keeps them disabled.
			finishButtons[i].interactable = choicePanel.currentPoints == choicePanel.maxPoints;
		}
	}

	public void SaveFleet()
	{
		if (GameStateManager.instance != null)
		{
			SaveSkirmishFleet();
		}
		else
		{
			SaveCampaignFleet();
		}
	}

	public void SaveSkirmishFleet()
	{
		if (customFleet == null)
		{
			// The returned fleet is kept, so a later save on this panel updates it instead of
			// adding another.
			customFleet = FleetManager.instance.AddCustomFleet(nameInput.text, chosenRace.raceId, choicePanel.GetChoices());
		}
		else
		{
			customFleet.UpdateFleet(nameInput.text, choicePanel.GetChoices());
			
			// The existing fleet is changed in place, and then the race's stored fleets are saved.
			FleetManager.instance.SaveChoices(chosenRace.raceId);
		}
		
		FinishSkirmishFleetChoice();
	}

	public void SaveCampaignFleet()
	{
		if (campaignFleet != null)
		{
			if (customFleet == null)
			{
				CustomFleet newFleet = new CustomFleet(chosenRace.raceId, nameInput.text, choicePanel.GetChoices());

				campaignFleet.SetCustomFleet(newFleet);
			}
			else
			{
				customFleet.UpdateFleet(nameInput.text, choicePanel.GetChoices());

                // Reapplies the fleet's current experience modifier after its contents have
                // changed.
                campaignFleet.SetExperienceModifier(campaignFleet.experienceModifier);
			}
		}
		
		FinishCampaignChoice();
	}

    public void RandomizeCampaignFleet()
    {
        // Needs campaignFleet to be set. It builds a random fleet from the race and strength,
        // using the class limits stored by EditCampaignFleet.
        campaignFleet.SetCustomFleet(CustomFleet.GenerateCustomFleet(RaceConfig.instance.GetRace(campaignFleet.race), campaignFleet.strength, canUseCruisers, canUseCapital));

        FinishCampaignChoice();
    }

	void FinishSkirmishFleetChoice()
	{
        // The same ship indexes, experience info and control groups are applied to the local fleet
        // and also sent through the command. The player then idles until the fleet is set.
        player.fleet.SetClientFleetChoices(player.fleet.GetShipIndexes(customFleet.customShips), player.fleet.GetExperienceInfo(customFleet.customShips), player.fleet.GetControlGroups(customFleet.customShips));

        player.fleet.CmdSetFleetChoices(player.fleet.GetShipIndexes(customFleet.customShips),  player.fleet.GetExperienceInfo(customFleet.customShips),  player.fleet.GetControlGroups(customFleet.customShips));
		
		player.IdleUntilFleetSet();

		gameObject.SetActive(false);
	}

	void FinishCampaignChoice()
	{
		if (campaignFleet != null)
		{
			if (editing)
			{
				CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.buildFleetAlertPrefab, campaignFleet.currentNode, "Fleet Updated");
			}
			else
			{
				CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.buildFleetAlertPrefab, campaignFleet.currentNode, "Fleet Built");
			}
			
			SoundConfig.instance.PlayUiSound(SoundConfig.Type.CampaignFleetComplete);
			
			campaignFleet.SetActionAvailable(false);
			
			campaignFleet.view.UpdateSprite(campaignFleet.customFleet);
			
			CampaignUIManager.instance.ReleaseSelection(false);
			
			// Clearing campaignFleet means a later save without a new EditCampaignFleet call does
			// not touch this fleet.
			campaignFleet = null;
		}

		gameObject.SetActive(false);
	}

	public void SetPlayer(Player player)
	{
		this.player = player;
	}

	public void EditCampaignFleet(CampaignFleet campaignFleet, bool editing = true, bool canUseCruisers = true, bool canUseCapital = true)
	{
		this.campaignFleet = campaignFleet;

		// The field is still overwritten with null before returning, and the panel is not opened.
		if (campaignFleet == null)
		{
			return;
		}

		this.editing = editing;

		this.canUseCruisers = canUseCruisers;

		this.canUseCapital = canUseCapital;

        customFleet = campaignFleet.customFleet;

		if (customFleet == null)
		{
			// Strength is cast to int and loses any fraction, so a strength of 12.7 gives a target
			// of 12.
			CreateNewFleet(RaceConfig.instance.GetRace(campaignFleet.race), (int)campaignFleet.strength, canUseCruisers, canUseCapital);
		}
		else
		{
			EditExistingFleet(RaceConfig.instance.GetRace(campaignFleet.race), customFleet, (int)campaignFleet.strength, canUseCruisers, canUseCapital);
		}
	}

	public void EditExistingFleet(Race newRace, CustomFleet customFleet, int target, bool canUseCruisers = true, bool canUseCapital = true)
	{
		this.customFleet = customFleet;

		nameInput.text = customFleet.fleetName;

		chosenRace = newRace;
		
		gameObject.SetActive(true);
		
		selectionPanel.Init(chosenRace, canUseCruisers, canUseCapital);

		// The fleet's existing ships are preloaded into the choice panel.
		choicePanel.Init(target, UpdatePoints, customFleet.GetShips());
	}

	/// <summary>
	/// Hides the panel without saving and drops both fleet references.
	/// </summary>
	public void Cancel()
	{
		gameObject.SetActive(false);

		customFleet = null;

		campaignFleet = null;
	}
}
