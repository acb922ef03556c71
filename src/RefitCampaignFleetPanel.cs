using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Refits a campaign fleet: buys reinforcements up to the research fleet size (only where the
/// fleet can be repaired), then hands the fleet to the fleet editor to choose its ships, or fills
/// the new points with random ships. The fleet's action is used up.
/// </summary>
public class RefitCampaignFleetPanel : MonoBehaviour
{
	public Text strengthText;
	public Text sizeText;
	public Text costText;
	public Text maxText;
	public Button[] purchaseButtons;
	public GameObject cannotRepairObject;

	CampaignFleet fleet;
	CampaignRace race;
	int size;
	int maxSize;
	int cost;

	public void ShowRefitPanel(CampaignFleet fleet)
	{
		if (fleet == null)
			return;

		this.fleet = fleet;
		race = fleet.campaignRace;
		gameObject.SetActive(true);

		bool canRepair = CampaignOrder.CanRepair(fleet.currentNode);
		// Reinforcements fill the fleet up to the research limit, within what the credits buy.
		maxSize = canRepair ? Mathf.Max(0, race.research.GetMaxFleetSize() - (int)fleet.strength) : 0;
		size = Mathf.Min(maxSize, Mathf.FloorToInt(race.raceEconomy.credits / CampaignConfig.instance.costPerFleetPoint));
		if (cannotRepairObject != null)
			cannotRepairObject.SetActive(!canRepair);
		maxText.text = "Max: " + maxSize;
		UpdateCost();
		UpdateAppearance();
	}

	void UpdateCost()
	{
		cost = size * CampaignConfig.instance.costPerFleetPoint;
		for (int i = 0; i < purchaseButtons.Length; i++)
			purchaseButtons[i].interactable = cost <= race.raceEconomy.credits;
	}

	void UpdateAppearance()
	{
		strengthText.text = fleet.strength.ToString();
		sizeText.text = size.ToString();
		costText.text = cost.ToString();
		costText.color = cost > race.raceEconomy.credits ? Color.red : Color.white;
	}

	public void ChangeSize(int direction)
	{
		size = Mathf.Clamp(size + direction, 0, maxSize);
		UpdateCost();
		UpdateAppearance();
	}

	bool BuyReinforcements()
	{
		if (!race.raceEconomy.AttemptBuy(cost))
			return false;
		if (size > 0)
		{
			// The ships are kept while the strength grows, so the editor starts from them.
			CustomFleet customFleet = fleet.GetCustomFleet();
			fleet.IncreaseStrength(size);
			fleet.SetCustomFleet(customFleet);
		}
		gameObject.SetActive(false);
		return true;
	}

	/// <summary>
	/// Buys the reinforcements and opens the fleet editor on the fleet at its new strength.
	/// </summary>
	public void EditFleet()
	{
		if (!BuyReinforcements())
			return;
		CampaignUIManager.instance.editFleetPanel.EditCampaignFleet(fleet, true, race.research.CanUseCruisers(), race.research.CanUseCapital());
	}

	/// <summary>
	/// Buys the reinforcements and fills them with random ships, keeping the ships already there.
	/// </summary>
	public void RandomizeFleet()
	{
		CustomFleet customFleet = fleet.GetCustomFleet();
		int added = size;
		if (!BuyReinforcements())
			return;
		if (added > 0)
		{
			CustomFleet newShips = CustomFleet.GenerateCustomFleet(RaceConfig.instance.GetRace(fleet.race), added, race.research.CanUseCruisers(), race.research.CanUseCapital());
			List<CustomShip> ships = customFleet.GetShips();
			ships.AddRange(newShips.customShips);
			customFleet.UpdateFleet(customFleet.fleetName, ships);
			fleet.SetCustomFleet(customFleet);
			fleet.SetExperienceModifier(fleet.experienceModifier);
		}
		CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.buildFleetAlertPrefab, fleet.currentNode, "Fleet Updated");
		SoundConfig.instance.PlayUiSound(SoundConfig.Type.CampaignFleetComplete);
		fleet.SetActionAvailable(false);
		CampaignUIManager.instance.ReleaseSelection(false);
		CampaignMapManager.instance.UpdateFinances();
	}

	public void Cancel()
	{
		gameObject.SetActive(false);
		fleet = null;
	}
}
