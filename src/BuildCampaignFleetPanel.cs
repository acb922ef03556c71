/*
 * Runs the screen where a race buys a new fleet, either at a map node or from an existing fleet.
 * Both ShowBuildPanel overloads set the size limit and a starting size the race can afford, then
 * UpdateCost and UpdateAppearance refresh the buttons and labels. ChangeSize moves the size by one
 * step and refreshes again. CreateFleet and RandomizeFleet both go through GenerateFleet, which
 * charges the cost, spends the action of the source node or fleet, spawns the fleet and closes the
 * panel. CreateFleet then opens the fleet editor, while RandomizeFleet fills in a generated
 * composition.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildCampaignFleetPanel : MonoBehaviour 
{
	public Text sizeText;
	public Text costText;
	public Text maxText;
	public Text upkeepText;
	public Button[] purchaseButtons;
	public EditFleetPanel editFleetPanel;
	public GameObject maxSizeReached;
    public GameObject insufficientCredits;

	int cost;
	int size;
	int maxSize;
	CampaignRace race;
	MapNode mapNode;
	CampaignFleet constructingFleet;
	bool refitting;


	public void ShowBuildPanel(MapNode mapNode, CampaignRace race)
	{
		maxSizeReached.gameObject.SetActive(false);
		constructingFleet = null;
		gameObject.SetActive(true);
		this.mapNode = mapNode;
		this.race = race;
		maxSize = race.research.GetMaxFleetSize();
        // The starting size is the largest number of points the credits can buy, capped at
        // maxSize. For example, 250 credits at 30 per point gives 8, and with maxSize 5 the result
        // is 5.
        size = Mathf.Min(maxSize, Mathf.FloorToInt(race.raceEconomy.credits / CampaignConfig.instance.costPerFleetPoint));
        maxText.text = "Max: " + maxSize;
        UpdateCost();
		UpdateAppearance();
        CampaignEventPopupManager.instance.ShowOpenedBuildFleetScreen();
	}

	public void ShowBuildPanel(CampaignFleet fleet, CampaignRace race)
	{
		constructingFleet = fleet;
		gameObject.SetActive(true);
		mapNode = constructingFleet.currentNode;
		this.race = race;
		// The limit is the lower of the research cap and the existing fleet's strength, and the
		// cast truncates. A research cap of 12 and a strength of 7.6 give 7.
		maxSize = Mathf.Min(race.research.GetMaxFleetSize(), (int)constructingFleet.strength);
        size = Mathf.Min(maxSize, Mathf.FloorToInt(race.raceEconomy.credits / CampaignConfig.instance.costPerFleetPoint));
        maxText.text = "Max: " + maxSize;
        UpdateCost();
		UpdateAppearance();
	}

	void UpdateCost()
	{
		cost = size * CampaignConfig.instance.costPerFleetPoint;
		for(int i = 0; i < purchaseButtons.Length; i++)
		{
			// A size of 0 costs nothing but still disables purchasing. A cost above the current
			// credits also disables it.
			purchaseButtons[i].interactable = cost <= race.raceEconomy.credits && size != 0;
		}
	}

	void UpdateAppearance()
	{
        sizeText.text = size.ToString();
		costText.text = cost.ToString();
		// Upkeep is only displayed here as size times the per-point upkeep; nothing is charged.
		upkeepText.text = (size * CampaignConfig.instance.upkeepPerFleetPoint).ToString();
		if(cost > race.raceEconomy.credits)
		{
			costText.color = Color.red;
		}
		else
		{
			costText.color = Color.white;
		}

        insufficientCredits.SetActive(cost > race.raceEconomy.credits);
	}

    public void ChangeSize(int direction)
    {
        // The unclamped request is kept so that a step past maxSize can trigger the warning. A
        // step below 0 clamps silently. Credits do not limit the size here; an unaffordable size
        // only turns the cost red and disables the buttons.
        int requestedSize = size + direction;
        size = Mathf.Clamp(size + direction, 0, maxSize);
        if(requestedSize > size)
        {
            maxSizeReached.SetActive(true);
            // The fade component is added the first time and reused after that. Init(1, 0, 2)
            // restarts the fade each time the limit is hit.
            if(maxSizeReached.GetComponent<FadeGraphicEffect>() == null)
            {
                maxSizeReached.AddComponent<FadeGraphicEffect>().Init(1f, 0f, 2f);
            }
            else
            {
                maxSizeReached.GetComponent<FadeGraphicEffect>().Init(1f, 0f, 2f);
            }
        }
        UpdateCost();
        UpdateAppearance();
    }

	CampaignFleet GenerateFleet()
	{
		// Everything below depends on the purchase succeeding. If it fails, null is returned and
		// the panel stays open.
		if(race.raceEconomy.AttemptBuy(cost))
		{
			// A fleet built from a node spends that node's action. A fleet built from an existing
			// fleet spends that fleet's action instead. Each view is refreshed so its action
			// marker updates.
			if(constructingFleet == null)
			{
				mapNode.hasActed = true;
				mapNode.mapNodeObject.UpdateAppearance();
			}
			else
			{
				constructingFleet.SetActionAvailable(false);
				constructingFleet.view.UpdateAppearance();
			}
			CampaignFleet newFleet = race.CreateFleet(mapNode, size);
			gameObject.SetActive(false);
			CameraRig.instance.SnapToTargetIfOutsideViewingBox(mapNode.position);
			CampaignEventPopupManager.instance.HandleBuildFleet(mapNode, newFleet);
			CampaignUIManager.instance.ReleaseSelection(false);
			return newFleet;
		}
		return null;
	}

	public void CreateFleet()
	{
		CampaignFleet newFleet = GenerateFleet();
		// The editor only offers the ship classes that the race's research currently unlocks.
		bool useCruisers = race.research.CanUseCruisers();
		bool useCapital = race.research.CanUseCapital();
		CampaignUIManager.instance.editFleetPanel.EditCampaignFleet(newFleet, false, useCruisers, useCapital);
	}

	public void RandomizeFleet()
	{
		CampaignFleet newFleet = GenerateFleet();
		bool useCruisers = race.research.CanUseCruisers();
		bool useCapital = race.research.CanUseCapital();
		if(newFleet != null)
		{
			// The composition is generated for exactly the chosen number of points, from the
			// player race's configuration.
			newFleet.SetCustomFleet(CustomFleet.GenerateCustomFleet(RaceConfig.instance.GetRace(CampaignPlayerManager.instance.playerRace), size, useCruisers, useCapital));
			CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.buildFleetAlertPrefab, newFleet.currentNode, "Fleet Built", null);
			SoundConfig.instance.PlayUiSound(SoundConfig.Type.CampaignFleetComplete);
		}
	}
}
