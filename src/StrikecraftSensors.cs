/*
 * Gives a strikecraft its target, on the server only: a coroutine started in Start wakes every
 * checkFrequency seconds, drops the current target if it is no longer valid, and picks a new one
 * when none is held. Targets are chosen from colliders within sensorRange on layersToCheck;
 * bombers accept only enemy ships, other craft any enemy IStrikeDamageable. The networking
 * overrides send no state.
 */
using RAIN.Core;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 3, sendInterval = 0.2f)]
public class StrikecraftSensors : NetworkBehaviour {
	private const int MAX_TARGETS = 10;
	public LayerMask layersToCheck;
	public float checkFrequency;
	public float sensorRange;
	public float rangeToLoseTarget;
	Strikecraft craft;
	Collider2D[] potentialTargets = new Collider2D[MAX_TARGETS];

	private void Awake() {
		craft = GetComponent<Strikecraft>();
	}

	void Start() {
		if (isServer) {
			StartCoroutine(WatchSensors());
		}
	}

	IEnumerator WatchSensors() {
		yield return null;
		yield return null;
		while (true) {
			if (craft.target != null) {
				CheckTargetValid();
			}
			if (craft.target == null) {
				craft.target = FindTarget();
			}
			yield return new WaitForSeconds(checkFrequency);
		}
	}

	private void CheckTargetValid() {
		// A target that is inactive or whose collider is off is released, as is one beyond
		// rangeToLoseTarget.
		if (!craft.target.activeSelf || !craft.target.GetComponent<Collider2D>().enabled) {
			craft.target = null;
		} else if (Vector3.Distance(transform.position, craft.target.transform.position) > rangeToLoseTarget) {
			craft.target = null;
		} else if (Vector3.Distance(transform.position, craft.pathfinder.GetNextNode()) > rangeToLoseTarget * 1.5f) {
            craft.target = null;
		}
	}

	private GameObject FindTarget() {
		int collisions = Physics2D.OverlapCircleNonAlloc(transform.position, sensorRange, potentialTargets, layersToCheck);
		// The first matching collider in the buffer's order wins, not the nearest; at most
		// MAX_TARGETS (10) colliders are examined.
		for (int i = 0; i < Mathf.Min(collisions, MAX_TARGETS); i++) {
			if (!MatchesTargetType(potentialTargets[i].gameObject)) {
				continue;
			}
			return potentialTargets[i].gameObject;
		}
		return null;
	}

	private bool MatchesTargetType(GameObject potentialTarget) {
        if (craft.type == CarrierBay.Type.Bomber) {
            return (potentialTarget.GetComponent<Ship>() != null && potentialTarget.GetComponent<Ship>().faction != craft.faction);
		} else {
			return (potentialTarget.GetComponent<IStrikeDamageable>() != null && potentialTarget.GetComponent<IStrikeDamageable>().GetFaction() != craft.faction);
		}
	}

	#region MLAPI Generated UNetVersion
	private void UNetVersion() {
	}
	public override int GetNetworkChannel()
	{
		return 3;
	}

	public override float GetNetworkSendInterval()
	{
		return 0.2f;
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		return false;
	}
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
	}
	#endregion
}
