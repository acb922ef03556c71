using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A zone that ships take by staying inside it: capture points and treasures. The server counts the
/// ships within the zone's collider each frame of a match; a side alone in the zone builds control.
/// </summary>
public abstract class OccupiableZone : NetworkBehaviour, IOrderTarget {
	/// <summary>
	/// The owning faction; -1 is neutral.
	/// </summary>
	[SyncVar]
	public int controllingFaction = -1;
	/// <summary>
	/// The faction whose control currentControl measures; -1 for none.
	/// </summary>
	[SyncVar]
	public int capturingFaction = -1;
	[SyncVar]
	public float currentControl;
	[SyncVar]
	public bool capturing;

	public float amountToCapture = 10f;
	/// <summary>
	/// Control gained (or drained) per second for each ship inside.
	/// </summary>
	public float captureRatePerShip = 1f;

	protected virtual void Update() {
		if (!isServer || ZoneManager.instance == null || !ZoneManager.instance.watching) {
			return;
		}
		int count;
		int occupier = GetOccupyingFaction(out count);
		UpdateControl(occupier, count * captureRatePerShip * Time.deltaTime);
	}

	/// <summary>
	/// occupier is the one faction with ships inside, or -1 when the zone is empty or contested;
	/// change is the control its ships make this frame.
	/// </summary>
	protected abstract void UpdateControl(int occupier, float change);

	/// <summary>
	/// The only faction with ships in the zone, with how many; -1 when there are none or several.
	/// </summary>
	public int GetOccupyingFaction(out int count) {
		count = 0;
		Collider2D zoneCollider = GetComponent<Collider2D>();
		float radius = zoneCollider != null ? zoneCollider.bounds.extents.x : 0f;
		Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, radius, LayerConfig.instance.shipLayers);

		int faction = -1;
		List<Ship> counted = new List<Ship>();
		for (int i = 0; i < hits.Length; i++) {
			Ship ship = hits[i].GetComponentInParent<Ship>();
			if (ship == null || counted.Contains(ship)) {
				continue;
			}
			counted.Add(ship);
			if (faction == -1) {
				faction = ship.faction;
			} else if (faction != ship.faction) {
				count = 0;
				return -1;
			}
			count++;
		}
		return faction;
	}

	/// <summary>
	/// Alerts the local player, when there is a battle screen to show it on.
	/// </summary>
	protected void RaiseEvent(GameEvent.Type type) {
		if (GameEventManager.instance == null || UIConfig.instance == null) {
			return;
		}
		GameEvent gameEvent = UIConfig.instance.GetGameEvent(type, transform.position, "", null, gameObject);
		if (gameEvent != null) {
			GameEventManager.instance.AddEvent(gameEvent);
		}
	}

	protected int GetLocalFaction() {
		if (PlayerManager.instance == null || PlayerManager.instance.controllingPlayer == null) {
			return -2;
		}
		return PlayerManager.instance.controllingPlayer.faction;
	}

	/// <summary>
	/// A zone that the ship's side does not hold is captured; a tap on one's own zone moves there instead.
	/// </summary>
	public Order.Type[] GetOrderOptions(Ship orderUser) {
		if (orderUser == null || orderUser.faction == controllingFaction) {
			return new Order.Type[0];
		}
		return new Order.Type[] { Order.Type.Capture };
	}

	public Vector3 GetDisplayScale() {
		Collider2D zoneCollider = GetComponent<Collider2D>();
		return zoneCollider != null ? zoneCollider.bounds.size : transform.localScale;
	}
}
