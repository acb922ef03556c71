/*
 * Tracks registered ships and each frame keeps a blip over every ship whose sightState is InRadar.
 * The blip is created the first time and hidden otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks enemy ships that the local player has only on radar with a blip at their position.
/// </summary>
public class RadarManager : MonoBehaviour {
	public static RadarManager instance;

	public GameObject radarBlipPrefab;

	private List<Ship> ships = new List<Ship>();
	private Dictionary<Ship, GameObject> blips = new Dictionary<Ship, GameObject>();

	void Awake() {
		instance = this;
	}

	public void RegisterShip(Ship ship) {
		if (ship != null && !ships.Contains(ship)) {
			ships.Add(ship);
		}
	}

	void Update() {
		// Walks backwards so that RemoveAt does not skip the next ship.
		for (int i = ships.Count - 1; i >= 0; i--) {
			Ship ship = ships[i];
			GameObject blip;
			blips.TryGetValue(ship, out blip);
			// Unity reports a destroyed ship as null here, and its blip and entries are then
			// dropped.
			if (ship == null) {
				if (blip != null) {
					Destroy(blip);
				}
				blips.Remove(ship);
				ships.RemoveAt(i);
				continue;
			}
			bool onRadar = ship.sightState == SightInfo.State.InRadar;
			if (onRadar && blip == null && radarBlipPrefab != null) {
				blip = Instantiate(radarBlipPrefab, ship.transform.position, Quaternion.identity);
				blips[ship] = blip;
			}
			if (blip != null) {
				blip.SetActive(onRadar);
				blip.transform.position = ship.transform.position;
			}
		}
	}
}
