/*
 * Lets the player pick a race and then a fleet for a skirmish. SetPlayer must run first: it
 * restores the last race choice from PlayerPrefs, shows that race, hands the player to the fleet
 * editor and keeps the editor hidden. ChangeRace steps through the races, updates the player's
 * fleet and redraws the race display and fleet grid. Creating or editing a fleet hides this panel
 * and opens EditFleetPanel with the race and the player's max fleet size as the point target. Each
 * choice also sends an analytics event naming the race.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ChooseFleetPanel : MonoBehaviour
{
	/// <summary>
	/// ShowRace writes the current raceId under this PlayerPrefs key on every redraw, so SetPlayer
	/// can restore the choice in a later session.
	/// </summary>
	const string LAST_RACE_CHOICE_KEY = "last_race_choice_key";

	public Text raceText;

	public Text nextRaceText;

	public Text lastRaceText;

	public Image[] raceImages;

	public Text pointTotalText;

	public EditFleetPanel fleetPanel;

	public FleetSelectionGrid fleetSelectionGrid;
	
	/// <summary>
	/// This alpha replaces the race colour's own alpha on every race image.
	/// </summary>
	public float raceImageOpacity;

	public RaceInfoPanel raceInfoPanel;

	/// <summary>
	/// Stays null until SetPlayer runs, and ShowRace, AddNewFleet and the fleet grid all read it.
	/// </summary>
	Race currentRace;

	Player player;

	void OnEnable()
	{
		raceInfoPanel.gameObject.SetActive(false);

		fleetSelectionGrid.gameObject.SetActive(true);
	}

	void ShowRace()
	{
		PlayerPrefs.SetInt(LAST_RACE_CHOICE_KEY, currentRace.raceId);

		raceText.text = currentRace.raceName;

		for (int i = 0; i < raceImages.Length; i++)
		{
			raceImages[i].sprite = currentRace.icon;
		
			raceImages[i].color = ColorHelper.ChangeAlpha(currentRace.color, raceImageOpacity);
		}
		
		// Stepping +1 and -1 from the current race gives the names shown beside the race-change
		// controls.
		nextRaceText.text = RaceConfig.instance.GetNextRace(1, currentRace).raceName;

		lastRaceText.text = RaceConfig.instance.GetNextRace(-1, currentRace).raceName;

		UpdateFleetsShown();

		raceInfoPanel.UpdateRace(currentRace);
	}
	
	public void ChangeRace(int direction)
	{
		currentRace = RaceConfig.instance.GetNextRace(direction, currentRace);
		
		player.fleet.CmdSetRace(currentRace.raceId);

		ShowRace();

		Analytics.CustomEvent(
			"skirmish_race_changed",
			new Dictionary<string, object>
			{
				{"race_chosen", currentRace.ToString()}
			});
	}
	
	public void SetPlayer(Player player)
	{
		this.player = player;

		// When no choice is stored, race id 0 is used. The restored id then indexes
		// RaceConfig.races directly, so a stored id must still be a valid index.
		player.fleet.SetRaceLocal(PlayerPrefs.GetInt(LAST_RACE_CHOICE_KEY, 0));

		currentRace = RaceConfig.instance.races[player.fleet.raceId];

		ShowRace();

		fleetPanel.SetPlayer(player);
		
		// The fleet editor stays hidden until AddNewFleet or EditExistingFleet opens it.
		fleetPanel.gameObject.SetActive(false);
		
		gameObject.SetActive(true);
		
		pointTotalText.text = player.fleet.maxFleetSize.ToString();
	}
	
	public void AddNewFleet()
	{
		gameObject.SetActive(false);
		
		fleetPanel.CreateNewFleet(currentRace, player.fleet.maxFleetSize);

		Analytics.CustomEvent(
			"battle_fleet_created",
			new Dictionary<string, object>
			{
				{"race_chosen", currentRace.ToString()}
			});
	}

	public void UpdateFleetsShown()
	{
		// The grid lists fleets for the current race against the max fleet size and calls
		// EditExistingFleet when one is picked.
		fleetSelectionGrid.Init(currentRace, player.fleet.maxFleetSize, EditExistingFleet);
	}

	void EditExistingFleet(CustomFleet customFleet)
	{
		gameObject.SetActive(false);
		
		fleetPanel.EditExistingFleet(currentRace, customFleet, player.fleet.maxFleetSize);

		Analytics.CustomEvent(
			"battle_fleet_updated",
			new Dictionary<string, object>
			{
				{"race_chosen", currentRace.ToString()}
			});
	}
	
	public void ToggleShowRaceDescription()
	{
		// Flips both panels together. OnEnable shows the grid and hides the info panel, so after
		// that exactly one of them is visible.
		raceInfoPanel.gameObject.SetActive(!raceInfoPanel.gameObject.activeSelf);

		fleetSelectionGrid.gameObject.SetActive(!fleetSelectionGrid.gameObject.activeSelf);
	}
}
