using UnityEngine;

/// <summary>
/// Where a player's mothership enters the map, and the way it faces.
/// </summary>
public class Spawnpoint : MonoBehaviour {
	/// <summary>
	/// Degrees about the z axis.
	/// </summary>
	public float facingAngle;

	/// <summary>
	/// The spawn position moved by an offset given in the spawn point's facing.
	/// </summary>
	public Vector3 GetPosition(Vector3 offset) {
		return transform.position + GetRotation() * offset;
	}

	public Quaternion GetRotation() {
		return Quaternion.Euler(0, 0, facingAngle);
	}
}
