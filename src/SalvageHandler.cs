/*
 * Rewards a fleet with respawn points when one of its ships dies near this ship. On the server, a
 * coroutine rescans the controlling player's fleet every second and subscribes to the death of new
 * ships. A death in range sends an RPC that adds points on the server and shows the salvage effect
 * to the owning local player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class SalvageHandler : NetworkBehaviour {
	const float UPDATE_FREQ = 1f;

	List<Ship> watchedShips = new List<Ship> ();
	Ship ship;

	#region Start
	void Start () {
		ship = GetComponent<Ship> ();
		if (isServer) {
			StartCoroutine (WatchSalvage ());
		}
	}

	IEnumerator WatchSalvage () {
		while (true) {
			for (int i = 0; i < ship.controllingPlayer.fleet.ships.Count; i++) {
				// Skips ships already in watchedShips, zero-cost ships and this ship, so each
				// handler is subscribed at most once.
				if (!watchedShips.Contains(ship.controllingPlayer.fleet.ships [i]) && ship.controllingPlayer.fleet.ships [i].fleetCost > 0 && ship.controllingPlayer.fleet.ships [i] != ship) {
					watchedShips.Add (ship.controllingPlayer.fleet.ships [i]);
					ship.controllingPlayer.fleet.ships [i].deathCallbacks += HandleShipDeath;
				}
			}
			yield return new WaitForSeconds (UPDATE_FREQ);
		}
	}

	void HandleShipDeath (Ship targetShip) {
		if (ship == null || targetShip == null) {
			return;
		}

		watchedShips.Remove (targetShip);

		//Ensure the ship is close to our ship before awarding fleet points
		Vector3 shipPoint = ship.GetComponent<Collider2D> ().bounds.ClosestPoint (targetShip.transform.position);
		// Gap is measured between the nearest points of both colliders' bounds, so large hulls
		// count from their edges.
		Vector3 targetPoint = targetShip.GetComponent<Collider2D> ().bounds.ClosestPoint (ship.transform.position);
		if (Vector3.Distance (shipPoint, targetPoint) < PowerConfig.instance.salvageRange * ShipConfig.instance.globalRangeMod) {
			RpcAddFleetPoints (targetShip.fleetCost, targetShip.transform.position);
		}
	}

	[ClientRpc]
	void RpcAddFleetPoints (int pointCost, Vector3 position) {
		// The RPC runs on every client, including the host, so only the server adds points.
		if (isServer) {
			ship.controllingPlayer.fleet.AddRespawnPoints (pointCost * PowerConfig.instance.salvageRatio);
		}
		if (ship.controllingPlayer == PlayerManager.instance.controllingPlayer) {
			Debug.Log ("salvaged ship");
			GameConfig.instance.ShowSalvaged (position);
		}
	}
	#endregion
}
