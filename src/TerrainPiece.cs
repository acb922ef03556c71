using UnityEngine;

/// <summary>
/// What the map's terrain pieces share: a radius, a random facing, and a destruction that stops
/// blocking at once, rescans the pathfinding graph without the piece, and shrinks it away.
/// </summary>
public abstract class TerrainPiece : MonoBehaviour, ITerrain {

	const float DESTRUCTION_TIME = 1.5f;

	public float radius;

	public float GetRadius() {
		return radius;
	}

	public float GetRandomRotation() {
		return Random.Range(0f, 360f);
	}

	public void HandleDestruction() {
		foreach (Collider2D col in GetComponentsInChildren<Collider2D>()) {
			col.enabled = false;
		}
		if (AstarPath.active != null) {
			AstarPath.active.Scan();
		}
		gameObject.AddComponent<ShrinkAndDestroyEffect>().Init(DESTRUCTION_TIME);
	}
}
