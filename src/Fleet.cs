using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue of ship prefabs a player can field. Ships travel over the network as indices into
/// shipPrefabs, so every peer must hold the same list in the same order.
/// </summary>
public class Fleet : ScriptableObject {
	public List<GameObject> shipPrefabs = new List<GameObject>();

	/// <summary>
	/// The prefab's Ship at that index, or null outside the list.
	/// </summary>
	public Ship GetShipFromIndex(int index) {
		if (index < 0 || index >= shipPrefabs.Count || shipPrefabs[index] == null) {
			return null;
		}
		return shipPrefabs[index].GetComponent<Ship>();
	}

	/// <summary>
	/// Finds the prefab a ship in play was made from by its shipId; -1 when none matches.
	/// </summary>
	public int GetIndexOfShip(Ship ship) {
		if (ship == null) {
			return -1;
		}
		int index = shipPrefabs.IndexOf(ship.gameObject);
		if (index != -1) {
			return index;
		}
		for (int i = 0; i < shipPrefabs.Count; i++) {
			Ship prefab = GetShipFromIndex(i);
			if (prefab != null && prefab.shipId == ship.shipId) {
				return i;
			}
		}
		return -1;
	}
}
