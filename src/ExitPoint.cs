using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A mode's way out: escaped turns true once the escaping faction's ship that the mode names reaches it.
/// </summary>
public abstract class ExitPoint : NetworkBehaviour {
	[SyncVar]
	public bool escaped;

	private int escapingFaction = -1;

	public void SetEscapingFaction(int faction) {
		escapingFaction = faction;
	}

	void Update() {
		if (!isServer || escaped) {
			return;
		}
		Collider2D exitCollider = GetComponent<Collider2D>();
		float radius = exitCollider != null ? exitCollider.bounds.extents.x : 0f;
		foreach (Collider2D hit in Physics2D.OverlapCircleAll(transform.position, radius, LayerConfig.instance.shipLayers)) {
			Ship ship = hit.GetComponentInParent<Ship>();
			if (ship != null && ship.faction == escapingFaction && Escapes(ship)) {
				escaped = true;
				return;
			}
		}
	}

	protected abstract bool Escapes(Ship ship);
}
