/*
 * ShowFleet fills the name, strength, race icon and tint and the ship grid from the fleet's
 * CustomFleet, then shows the panel. Close only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one campaign fleet: its name, strength, race and ships with their experience.
/// </summary>
public class ViewFleetPanel : MonoBehaviour
{
	public Text fleetNameText;
	public Text strengthText;
	public Image raceIcon;
	public CampaignFleetGrid fleetGrid;

	public void ShowFleet(CampaignFleet fleet)
	{
		// A null fleet returns before the panel is activated, leaving it as it was.
		if (fleet == null)
			return;

		gameObject.SetActive(true);
		CustomFleet customFleet = fleet.GetCustomFleet();

		fleetNameText.text = customFleet.fleetName;
		strengthText.text = fleet.strength.ToString();
		raceIcon.sprite = RaceConfig.instance.GetRace(fleet.race).icon;
		raceIcon.color = RaceConfig.instance.GetRaceColor(fleet.race);

		fleetGrid.ShowFleet(fleet.race, customFleet);
		CampaignUIManager.instance.ReleaseSelection(false);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
