/*
 * Tracks what a ship's faction can see. Init scales the range, takes the enemy ship layers and
 * starts two coroutines: one repeatedly scans the radar circle and reports each enemy ship to the
 * faction's SightBlackboard controller as InSight or InRadar, the other repeatedly copies the
 * faction's InSight list back into enemy, which GetClosestEnemy and GetPotentialTargets read. A
 * ship whose player can control it also gets a light sized to the vision radius;
 * RpcSetSightModifier resizes it and HandleDestruction shrinks it away.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class SightHandler : NetworkBehaviour {

	private const float SIGHT_FUDGE = 0.2f;

	public float sightRange;
	public float checkFrequency;
	public float updateFrequency;
	public LayerMask layersToSee;
	public GameObject lightObject { get; private set; }

	public float sightModifier { get; private set; }

	public List<GameObject> enemy = new List<GameObject>();

	private int faction;
	private Ship ship;

	public void Init(Ship ship) {
		sightModifier = 1;
		this.ship = ship;
		faction = ship.faction;
	
		// The multiplication is applied in place, so each further Init call compounds
		// globalSensorMod again.
		sightRange = sightRange * ShipConfig.instance.globalSensorMod;

		layersToSee = FactionManager.instance.GetEnemyShipLayers(faction);

		StartCoroutine (CheckSensors ());
		StartCoroutine (UpdateFromBlackboard ());

		// Other ships keep lightObject null, which RpcSetSightModifier and HandleDestruction
		// check.
		if (ship.controllingPlayer.canControl) {
			lightObject = Instantiate(ShipConfig.instance.shipLightPrefab, transform.position, Quaternion.identity);
			lightObject.AddComponent<SizeEffect> ().Init (2, sightRange*sightModifier - SIGHT_FUDGE);
			lightObject.transform.parent = transform;
		}
	}

	private IEnumerator CheckSensors() {
		while (true) {
			CheckSensorRange ();
			yield return new WaitForSeconds (checkFrequency);
		}
	}

	private IEnumerator UpdateFromBlackboard() {
		// Two frame waits delay the first blackboard read; until then enemy keeps its earlier
		// list.
		yield return null;
		yield return null;
		while (true) {
			// Reassigns enemy to the list the blackboard returns, so callers that kept a reference
			// from GetPotentialTargets still hold the earlier list object.
			enemy = SightBlackboard.instance.GetFactionTargets(faction, SightInfo.State.InSight);
			yield return new WaitForSeconds (updateFrequency);
		}
	}

	private void CheckSensorRange() {
		// The query covers the radar radius (sightRange × radarDistance × modifier); the tests
		// below split hits into InSight and InRadar.
		var targets = Physics2D.OverlapCircleAll (transform.position, sightRange * ShipConfig.instance.radarDistance * sightModifier, layersToSee);
		foreach (var target in targets) {
			if (target.gameObject == gameObject)
				continue;
			var targetShip = target.gameObject.GetComponent<Ship> ();
			if (targetShip != null) {
				// The sight radius adds a quarter of the collider's summed half-extents, e.g.
				// sightRange 10, modifier 1, extents 1 and 1 gives 10.5.
				bool inSight = Vector3.Distance (transform.position, target.transform.position) <= sightRange * sightModifier + (target.bounds.extents.x + target.bounds.extents.y)/4.0f;
				// False exactly for cloaked ships out of combat, so those are never reported on
				// radar, only when inside the sight test.
				bool radar = !(targetShip.cloaked && targetShip.pathfinder.outOfCombat);
				if (targetShip.stealthed || (targetShip.cloaked && targetShip.pathfinder.outOfCombat)) {
					// Distance is divided by stealthSightPercent, e.g. with 0.5 a ship 4 units
					// away counts as 8, so it must come twice as close to be seen.
					var stealthDistance = (Vector3.Distance (transform.position, target.transform.position) / ShipConfig.instance.stealthSightPercent);
					if (stealthDistance < sightRange * sightModifier + (target.bounds.extents.x + target.bounds.extents.y)/4.0f) {
						SightBlackboard.instance.GetController (faction).AddTarget (targetShip, SightInfo.State.InSight);
					} else if (stealthDistance < sightRange * ShipConfig.instance.radarDistance * sightModifier && radar) {
						SightBlackboard.instance.GetController (faction).AddTarget (targetShip, SightInfo.State.InRadar);
					}
				} else if (!inSight) {
					SightBlackboard.instance.GetController (faction).AddTarget (targetShip, SightInfo.State.InRadar);
				} else {
					SightBlackboard.instance.GetController (faction).AddTarget (targetShip, SightInfo.State.InSight);
				}
			}
		}
	}

	public List<Ship> GetTargetsInRange(float range, bool targetsEnemies = true) {
		var list = new List<Ship> ();
		// Enemy searches use layersToSee from Init; friendly searches ask FactionManager for this
		// faction's layers.
		var targets = Physics2D.OverlapCircleAll (transform.position, range, targetsEnemies ? layersToSee : FactionManager.instance.GetFriendlyShipLayers(ship.faction));
		foreach (var target in targets) {
			if (target.gameObject == gameObject)
				continue;
			if (target.gameObject.GetComponent<Ship> () != null) {
				// Enemies are listed only if this ship's faction has them in sight; friendlies always.
				if (target.gameObject.GetComponent<Ship> ().faction == ship.faction || target.gameObject.GetComponent<Ship> ().CheckSight(ship.faction) == SightInfo.State.InSight)
					list.Add (target.gameObject.GetComponent<Ship> ());
			}
		}
		return list;
	}

	//SHIP DIED CALLS THIS
	public void HandleDestruction() {
		// Detaching lets the light outlive the destroyed ship while ShrinkAndDestroyEffect removes
		// it.
		if (lightObject != null) {
			lightObject.transform.parent = null;
			lightObject.AddComponent<ShrinkAndDestroyEffect> ().Init (1.5f);
		}
	}

	public List<CaptureZone> GetCaptureZonesInRange(float range) {
		var list = new List<CaptureZone>();
		var targets = Physics2D.OverlapCircleAll (transform.position, range, LayerConfig.instance.zoneLayers);
		foreach (var target in targets) {
			if (target.gameObject.GetComponent<CaptureZone> () != null) {
				list.Add (target.gameObject.GetComponent<CaptureZone> ());
			}
		}
		return list;
	}

	/// <summary>
	/// Skips destroyed entries and returns the nearest enemy strictly under maxRange, or null when
	/// none qualifies.
	/// </summary>
	public GameObject GetClosestEnemy(float maxRange) {
		float closestDistance = float.MaxValue;
		GameObject closestTarget = null;
		for (int i = 0; i < enemy.Count; i++) {
			if (enemy [i] == null)
				continue;
			var dist = Vector3.Distance (transform.position, enemy [i].transform.position);
			if (dist < closestDistance && dist < maxRange) {
				closestDistance = dist;
				closestTarget = enemy [i];
			}
		}

		return closestTarget;
	}

	/// <summary>
	/// Enemies come back as the enemy field itself, not a copy.
	/// </summary>
	public List<GameObject> GetPotentialTargets(bool targetsEnemy) {
		if (targetsEnemy) {
			return enemy;
		} else {
			return FactionManager.instance.GetFactionShips (ship.faction);
		}
	}

	[ClientRpc]
	public void RpcSetSightModifier(bool stealthed, bool blinded) {
		if (blinded) {
			sightModifier = stealthed ? 0.5f : 0.6f;
		} else {
			sightModifier = stealthed ? 0.8f : 1f;
		}

		if (lightObject != null) {
			lightObject.GetComponent<SizeEffect> ().LerpToSize (sightRange*sightModifier - SIGHT_FUDGE);
		}
	}

	/// <summary>
	/// Plain vision radius, without the radar factor or the target-size allowance used in
	/// CheckSensorRange.
	/// </summary>
	public float GetVisionRange() {
		return sightRange * sightModifier;
	}
}
