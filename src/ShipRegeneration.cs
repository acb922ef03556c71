/*
 * On the server each frame, a positive healthRegenPercent heals the ship by that fraction of max
 * health per second until full; otherwise the same product goes to ChangeHealthFromStatus as
 * Infected.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 2, sendInterval = 0.2f)]
public class ShipRegeneration : NetworkBehaviour {

	public float healthRegenPercent;

	private Ship ship;

	private void Awake() {
		ship = GetComponent<Ship> ();
	}

	private void Update() {
		if (isServer) {
			if (healthRegenPercent > 0) {
				if (ship.currentHealth < ship.health)
					ship.HealDamage (ship.health * healthRegenPercent * Time.deltaTime);
			} else
				ship.ChangeHealthFromStatus (ship.health * healthRegenPercent * Time.deltaTime, 0, Status.Type.Infected);
		}
	}
}
