/*
 * Once per update period, applies the Focused status to this ship while any terrain collider lies
 * within scavengeRange of it.
 */
using UnityEngine;
using System.Collections;

public class ScavengerHandler : MonoBehaviour {
	const float UPDATE_RATE = 1f;

	Ship ship;
	Status.Type[] statuses = new Status.Type[] { Status.Type.Focused };

	void Awake () {
		ship = GetComponent<Ship> ();
	}

	void Start () {
		StartCoroutine (WatchForScavenge ());
	}

	IEnumerator WatchForScavenge () {
		while (true) {
			// A random start of up to 0.01 seconds staggers the checks of different ships.
			float timePassed = Random.value * 0.01f;
			while (timePassed < UPDATE_RATE) {
				timePassed += Time.deltaTime;
				yield return null;
			}
			CheckScavenging ();
		}
	}

	void CheckScavenging () {
		if (ship != null) {
			Collider2D col = Physics2D.OverlapCircle (transform.position, ShipConfig.instance.scavengeRange, LayerConfig.instance.terrainLayers);
			if (col != null) {
				ship.ApplyStatuses (statuses);
			}
		}
	}
}
