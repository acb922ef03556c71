using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Launches one kind of strikecraft from its ship, one every launchDelay seconds up to its count.
/// Lost craft are replaced; craft out of fuel land here and are relaunched after refuelTime.
/// Craft follow the bay's flight path, at first from the carrier to the enemy's homeworld, and die with their carrier.
/// </summary>
public class CarrierBay : MonoBehaviour {

	public enum Type {
		Strikecraft,
		Bomber
	}

	public Type type;
	public GameObject prefab;
	public float launchDelay = 1f;
	public float refuelTime = 3f;

	public Ship ship { get; private set; }

	private int maxCraft;
	private int refuelling;
	private List<Strikecraft> crafts = new List<Strikecraft>();

	public void Init(Ship ship, int maxCraft) {
		this.ship = ship;
		this.maxCraft = maxCraft;
		if (ship.isServer && maxCraft > 0 && prefab != null) {
			ship.deathCallbacks += CarrierDied;
			SetFlightPath(new[] { ship.transform.position, EnemyHomeworld() });
			StartCoroutine(LaunchCraft());
		}
	}

	/// <summary>
	/// The enemy's mothership, or its spawn point when it has none.
	/// </summary>
	Vector3 EnemyHomeworld() {
		Player enemy = PlayerManager.instance.GetOpposingPlayer(ship.controllingPlayer);
		if (enemy.fleet.mothership != null) {
			return enemy.fleet.mothership.transform.position;
		}
		return MapController.instance.GetSpawnPoint(enemy.playerNum).transform.position;
	}

	void CarrierDied(Ship carrier) {
		foreach (Strikecraft craft in crafts.ToArray()) {
			if (craft != null) {
				craft.Die();
			}
		}
	}

	IEnumerator LaunchCraft() {
		while (true) {
			yield return new WaitForSeconds(launchDelay);
			crafts.RemoveAll(craft => craft == null);
			if (crafts.Count + refuelling < maxCraft) {
				Launch();
			}
		}
	}

	void Launch() {
		GameObject go = Instantiate(prefab, transform.position, transform.rotation);
		NetworkServer.Spawn(go);
		Strikecraft craft = go.GetComponent<Strikecraft>();
		craft.SetFaction(ship.faction);
		craft.SetCarrier(this);
		AISteering_Path path = GetComponent<AISteering_Path>();
		if (path != null && go.GetComponent<AISteering_PathFollow>() != null) {
			go.GetComponent<AISteering_PathFollow>().SetNewPath(path);
		}
		crafts.Add(craft);
	}

	/// <summary>
	/// Called every frame while a returning craft is in pickup range; the craft lands at once.
	/// </summary>
	public void StartRefuel(Strikecraft craft) {
		if (!crafts.Contains(craft)) {
			return;
		}
		crafts.Remove(craft);
		Destroy(craft.gameObject);
		StartCoroutine(Refuel());
	}

	IEnumerator Refuel() {
		refuelling++;
		yield return new WaitForSeconds(refuelTime);
		refuelling--;
	}

	public void RemoveCraft(Strikecraft craft) {
		crafts.Remove(craft);
	}

	public void SetFlightPath(Vector3[] path) {
		FlightPath flightPath = GetComponent<FlightPath>();
		if (flightPath != null) {
			flightPath.SetPath(path);
		}
		else if (GetComponent<AISteering_Path>() != null) {
			GetComponent<AISteering_Path>().pathNodes = path;
		}
		crafts.RemoveAll(craft => craft == null);
		for (int i = 0; i < crafts.Count; i++) {
			crafts[i].pathfinder.ResetPath();
		}
	}
}
