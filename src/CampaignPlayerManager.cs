using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;



public class CampaignPlayerManager : MonoBehaviour {
	// Instance
	public static CampaignPlayerManager instance;
	public Race.Type playerRace;
	public int startingStrength;
	public CampaignFleetMovePanel movePanel;
	public BuildCampaignFleetPanel buildFleetPanel;

	// Actions
	public ICampaignSelectable selected;
	public int aiCampaignDifficulty = 1;
	public int aiDifficulty = 2;
	public float difficultyEconomyModifier = 1f;

	// Fleet registration
	private Dictionary<int, CampaignFleet> fleets = new Dictionary<int, CampaignFleet>();
	public bool handlingFleetMoves { get; private set; }
	public int fleetCounter { get; private set; }


	private void Awake() {
		instance = this;
	}

	private void OnDestroy() {
		instance = null;
	}

	public int RegisterFleet(CampaignFleet fleet) {
		// Ids come from an increasing counter; Add throws if a restored fleet already took that
		// id.
		fleets.Add(fleetCounter, fleet);
		fleetCounter++;
		return fleetCounter - 1;
	}

	public void RegisterFleet(CampaignFleet fleet, int fleetId) {
		fleets.Add(fleetId, fleet);

		// Keeps the counter above every restored id, so later auto ids cannot collide with them.
		if (fleetId >= fleetCounter) {
			fleetCounter = fleetId + 1;
		}
	}

	public void UnregisterFleet(CampaignFleet fleet) {
		fleets.Remove(fleet.id);
	}

	public CampaignFleet GetFleetById(int id) {
		if (fleets.ContainsKey(id)) { return fleets[id]; }
		return null;
	}

	public List<CampaignFleet> GetAllFleets() {
		return fleets.Values.ToList();
	}

	public void HandleFleetLogic() {
		// Use a copy of the list, since AI fleets can destroy themselves resulting in an error
		List<CampaignFleet> tempFleets = fleets.Values.ToList();

		for (int i = 0; i < tempFleets.Count; i++) {
			if (tempFleets[i].GetComponent<CampaignFleetAi>() != null) {
				tempFleets[i].GetComponent<CampaignFleetAi>().HandleLogic();
			}
		}
	}

	public CampaignRace GetPlayerRace() {
		return CampaignMapManager.instance.GetCampaignRace(playerRace);
	}

	public void FinishTurn(bool overrideResearch = true) {
		// Ending a turn with no active research is stopped by a warning unless it is overridden or
		// all research is done; the default override skips the check.
		if (GetPlayerRace().research.currentlyResearching || GetPlayerRace().research.AllFinished() || overrideResearch) {
			if (GetPlayerRace().HasMovePlans()) {
				StartCoroutine(HandleFleetMovePlans(GetPlayerRace()));
			} else {
				SoundConfig.instance.PlayUiSound(SoundConfig.Type.CampaignEndTurn);
				GetPlayerRace().finishedOrders = true;
			}
		} else {
			CampaignUIManager.instance.noResearchWarningPanel.SetActive(true);
		}
	}

	public void HandleRaceAi(CampaignRace race) {
		StartCoroutine(HandleAi(race));
	}

	private IEnumerator HandleAi(CampaignRace race) {
		float startTime = Time.unscaledTime;
		while (!CampaignTurnManager.instance.finishedLoading) {
			yield return null; // ensure everything else is setup first
		}
		race.raceAi.SetupTurn();
		while (race.raceAi.HandleBuild()) {
			yield return null; // Wait for each build to finish processing
		}
		// Moves run one per frame, so each one's coroutine and animation can start before the
		// next.
		while (race.raceAi.HandleTurn()) {
			yield return null; // Wait for each move to finish processing
		}
		// The AI turn lasts at least one real second, whatever the time scale.
		while (Time.unscaledTime < startTime + 1f) {
			yield return null; // Ensure we wait a minimum amount of time so things are less "jumpy"
		}
		race.finishedOrders = true; // done at the end so if the ai attacks the player after, it hasn't decided to watch
	}

	public void SetFleetCounter(int newValue) {
		fleetCounter = newValue;
	}

	private IEnumerator HandleFleetMovePlans(CampaignRace campaignRace) {
		CampaignUIManager.instance.ReleaseSelection(false);	
		List<CampaignFleet> fleets = campaignRace.raceAi.GetFleets();
		bool finishedAll = true;
		handlingFleetMoves = true;
		for (int i = 0; i < fleets.Count; i++) {
			if (fleets[i].HasMovePlan()) {
				bool fought = fleets[i].AttemptMovePlan();
				// A fight halts the loop so its dialog can resolve; the turn then does not end,
				// and the remaining plans wait for the next FinishTurn.
				if (fought) {
					// Stop processing if something has to be handling before continuing with the next (dialog ui, animations, etc)
					finishedAll = false;
					break;
				} else {
					while (fleets[i].moving) {
						yield return null;
					}
				}
			}
		}
		handlingFleetMoves = false;
		if (finishedAll) {
			// Calling FinishTurn again ends the turn, since the plans are spent, and it skips the
			// research check by default.
			FinishTurn();
		}
	}
}
