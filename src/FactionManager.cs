/*
 * Tracks factions and their live ships through one static instance set in Awake. Awake creates an
 * empty ship list for each id from 0 to numFactions - 1. RegisterShip and UnregisterShip edit
 * those lists by the ship's faction, and GetFactionShips returns the same list object, so an id
 * outside that range throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Master management class for factions.
/// </summary>
public class FactionManager : MonoBehaviour {
	public static FactionManager instance;

	public Color[] factionColors;
	public int numFactions = 4;
	public List<int> factions = new List<int>();
	public Dictionary<int, List<GameObject>> shipDict = new Dictionary<int, List<GameObject>>();

	private void Awake() {
		instance = this;
		factions = new List<int>();
		for (int i = 0; i < numFactions; i++) {
			shipDict.Add(i, new List<GameObject>());
		}
	}

	/// <summary>
	/// Any faction other than 0, 1 or 2 falls to the last branch and is treated as faction 3;
	/// faction 1, for example, gets Ship0, Ship2 and Ship3.
	/// </summary>
	public LayerMask GetEnemyShipLayers(int faction) {
		if (faction == 0) {
			return LayerMask.GetMask("Ship1", "Ship2", "Ship3");
		}
		else if (faction == 1) {
			return LayerMask.GetMask("Ship0", "Ship2", "Ship3");
		}
		else if (faction == 2) {
			return LayerMask.GetMask("Ship0", "Ship1", "Ship3");
		}
		else {
			return LayerMask.GetMask("Ship0", "Ship1", "Ship2");
		}
	}

	public LayerMask GetFriendlyShipLayers(int faction) {
		if (faction == 0) {
			return LayerMask.GetMask("Ship0");
		}
		else if (faction == 1) {
			return LayerMask.GetMask("Ship1");
		}
		else if (faction == 2) {
			return LayerMask.GetMask("Ship2");
		}
		else {
			return LayerMask.GetMask("Ship3");
		}
	}

	public Color GetFactionColor(int faction) {
		if (faction == -1) {
			return Color.white;
		}
		return factionColors[faction];
	}

	public void AddPlayer(Player player) {
		if (!factions.Contains(player.faction)) {
			factions.Add(player.faction);
		}
	}

	public List<GameObject> GetFactionShips(int faction) {
		return shipDict[faction];
	}
	
	public void RegisterShip(Ship ship) {
		shipDict[ship.faction].Add(ship.gameObject);
	}

	public void UnregisterShip(Ship ship) {
		shipDict[ship.faction].Remove(ship.gameObject);
	}
}
