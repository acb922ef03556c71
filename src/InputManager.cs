using System.Collections;
using UnityEngine;

/// <summary>
/// Finds what a point on the map would give an order to, and follows an order while it is drawn
/// so its line shows the order it would give.
/// </summary>
public class InputManager : MonoBehaviour {
	public static InputManager instance;

	/// <summary>
	/// How far from a point, before the touch scale, an order target may be.
	/// </summary>
	public float orderTargetRange = 0.5f;

	PowerHandler powerUser;
	PowerButton powerUserButton;
	ShowWarpGateTargets warpGateTargets;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// While a power is chosen, a tap picks the own ship that uses it, or anything else cancels it; a
	/// power that needs a target takes the next tap as its target. True when the tap went to the power.
	/// </summary>
	public bool UsePower(Vector3 position) {
		if (warpGateTargets != null) {
			Destroy(warpGateTargets);
		}
		PowerManager powers = PowerManager.instance;
		if (powers == null || powers.current == null) {
			return false;
		}
		position.z = 0;
		if (powerUser != null && powerUserButton == powers.current) {
			powers.ApplyPower(powerUser, position);
			powerUser = null;
			return true;
		}
		GameObject overlapped = UIConfig.instance.CheckOverlapInput(position, orderTargetRange);
		PowerHandler handler = overlapped != null ? overlapped.GetComponentInParent<PowerHandler>() : null;
		if (handler != null && powers.current.power.requiresSpecialInput) {
			powerUser = handler;
			powerUserButton = powers.current;
			// A jump goes through a warp gate: their ranges show until the target is tapped.
			if (System.Array.Exists(powers.current.power.effects, e => e.type == Power.Type.Teleport)) {
				warpGateTargets = gameObject.AddComponent<ShowWarpGateTargets>();
				warpGateTargets.Init(PlayerManager.instance.controllingPlayer);
			}
			return true;
		}
		powers.ApplyPower(handler);
		return true;
	}

	public void StartWatchForOrder(TemporaryOrder order) {
		StartCoroutine(WatchForOrder(order));
	}

	IEnumerator WatchForOrder(TemporaryOrder order) {
		while (order != null && !order.inputFinished) {
			order.SetTarget(GetPossibleOrderTarget(order.GetTargetedPosition(), order.ship));
			yield return null;
		}
	}

	/// <summary>
	/// The closest object near the point that gives the ship at least one order: a ship other than
	/// itself (enemies only when its side sees them) or any other order target such as a capture
	/// zone. Null when there is none.
	/// </summary>
	public GameObject GetPossibleOrderTarget(Vector3 position, Ship orderUser) {
		if (orderUser == null) {
			return null;
		}
		float range = orderTargetRange * (UIConfig.instance != null ? UIConfig.instance.GetUITouchScale() : 1f);
		Collider2D[] hits = Physics2D.OverlapCircleAll(position, range);

		GameObject closest = null;
		float closestDistance = float.MaxValue;
		float closestCentreDistance = float.MaxValue;
		for (int i = 0; i < hits.Length; i++) {
			IOrderTarget orderTarget = hits[i].GetComponentInParent<IOrderTarget>();
			if (orderTarget == null) {
				continue;
			}
			GameObject targetObject = ((Component)orderTarget).gameObject;
			Ship targetShip = targetObject.GetComponent<Ship>();
			if (targetShip != null && (targetShip == orderUser || targetShip.CheckSight(orderUser.faction) != SightInfo.State.InSight)) {
				continue;
			}
			Order.Type[] options = orderTarget.GetOrderOptions(orderUser);
			if (options == null || options.Length == 0) {
				continue;
			}
			float distance = Vector3.Distance(hits[i].bounds.ClosestPoint(position), position);
			// On a tie, as for a point inside both a zone and a ship, the object centred nearer wins.
			float centreDistance = Vector3.Distance(targetObject.transform.position, position);
			if (distance < closestDistance || (distance == closestDistance && centreDistance < closestCentreDistance)) {
				closest = targetObject;
				closestDistance = distance;
				closestCentreDistance = centreDistance;
			}
		}
		return closest;
	}
}
