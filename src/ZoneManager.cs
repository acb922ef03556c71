using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the map's capture points and the standings they give.
/// </summary>
public class ZoneManager : MonoBehaviour {
	public static ZoneManager instance;

	private List<CaptureZone> captureZones = new List<CaptureZone>();

	/// <summary>
	/// Zones change hands, and fleets rebuild, only while a match is in progress.
	/// </summary>
	public bool watching {
		get { return GameStateManager.instance != null && GameStateManager.instance.gameInProgress; }
	}

	/// <summary>
	/// One faction holds every zone.
	/// </summary>
	public bool capturedAll {
		get {
			if (captureZones.Count == 0) {
				return false;
			}
			int owner = captureZones[0].controllingFaction;
			if (owner == -1) {
				return false;
			}
			for (int i = 1; i < captureZones.Count; i++) {
				if (captureZones[i].controllingFaction != owner) {
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// The faction holding the most zones; -1 when none holds any or the lead is shared.
	/// </summary>
	public int winningFaction {
		get {
			List<int> ordered = GetHighestFactions();
			if (ordered.Count == 0 || GetZonesOwned(ordered[0]) == 0) {
				return -1;
			}
			if (ordered.Count > 1 && GetZonesOwned(ordered[1]) == GetZonesOwned(ordered[0])) {
				return -1;
			}
			return ordered[0];
		}
	}

	void Awake() {
		instance = this;
		GameStateManager.OnGameStartServer += SetupZones;
	}

	void OnDestroy() {
		GameStateManager.OnGameStartServer -= SetupZones;
	}

	public void RegisterZone(CaptureZone zone) {
		if (!captureZones.Contains(zone)) {
			captureZones.Add(zone);
		}
	}

	public void UnregisterZone(CaptureZone zone) {
		captureZones.Remove(zone);
	}

	public List<CaptureZone> GetCaptureZones() {
		return captureZones;
	}

	public int GetZonesOwned(int faction) {
		int owned = 0;
		for (int i = 0; i < captureZones.Count; i++) {
			if (captureZones[i].controllingFaction == faction) {
				owned++;
			}
		}
		return owned;
	}

	/// <summary>
	/// A new list of the players' factions and any other zone owners, most zones first; equal
	/// holdings keep player order.
	/// </summary>
	public List<int> GetHighestFactions() {
		List<int> factions = new List<int>();
		if (PlayerManager.instance != null) {
			for (int i = 0; i < PlayerManager.instance.players.Count; i++) {
				if (!factions.Contains(PlayerManager.instance.players[i].faction)) {
					factions.Add(PlayerManager.instance.players[i].faction);
				}
			}
		}
		for (int i = 0; i < captureZones.Count; i++) {
			if (captureZones[i].controllingFaction != -1 && !factions.Contains(captureZones[i].controllingFaction)) {
				factions.Add(captureZones[i].controllingFaction);
			}
		}

		List<int> ordered = new List<int>();
		for (int i = 0; i < factions.Count; i++) {
			int owned = GetZonesOwned(factions[i]);
			int index = 0;
			while (index < ordered.Count && GetZonesOwned(ordered[index]) >= owned) {
				index++;
			}
			ordered.Insert(index, factions[i]);
		}
		return ordered;
	}

	/// <summary>
	/// At match start each zone goes to the game mode's default owner, who gets its turrets.
	/// </summary>
	void SetupZones() {
		int owner = GameStateManager.instance.gameMode.GetDefaultTurretController();
		for (int i = 0; i < captureZones.Count; i++) {
			captureZones[i].SetDefaultOwner(owner);
		}
	}
}
