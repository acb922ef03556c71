using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Draws a weapon's fire arc, a wedge of the weapon's range spreading arc degrees to each side of
/// the gun's forward, in the colour of its projectile type. It follows the attach point while
/// active.
/// </summary>
public class FireArc : MonoBehaviour {

	const int ARC_SEGMENTS = 16;
	const float LINE_WIDTH = 2f;

	private Transform attach;
	private float arc;
	private float range;
	private Vector3 gunForward;
	private float localZ;
	private VectorLine line;

	/// <summary>
	/// localZ is the weapon's rotation within the ship, which turns gunForward into the arc's
	/// centre line.
	/// </summary>
	public void Init(Transform attach, float arc, float range, Vector3 gunForward, float localZ, ProjectileController.Type type) {
		this.attach = attach;
		this.arc = arc;
		this.range = range;
		this.gunForward = gunForward.normalized;
		this.localZ = localZ;

		line = new VectorLine("fireArc", new List<Vector3>(), LINE_WIDTH, LineType.Continuous, Joins.Fill);
		line.SetColor(ShipConfig.instance.GetWeaponColor(type));
		line.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
	}

	void LateUpdate() {
		if (line == null || attach == null) {
			return;
		}
		Quaternion parentRotation = transform.parent != null ? transform.parent.rotation : Quaternion.identity;
		Vector3 forward = parentRotation * Quaternion.Euler(0, 0, localZ) * gunForward;
		Vector3 center = attach.position;

		List<Vector3> points = new List<Vector3>();
		points.Add(center);
		for (int i = 0; i <= ARC_SEGMENTS; i++) {
			float angle = Mathf.Lerp(-arc, arc, i / (float)ARC_SEGMENTS);
			points.Add(center + Quaternion.Euler(0, 0, angle) * forward * range);
		}
		points.Add(center);
		line.points3 = points;
		line.active = true;
		line.Draw3D();
	}

	void OnDisable() {
		if (line != null) {
			line.active = false;
			line.points3 = new List<Vector3>();
			line.Draw3D();
		}
	}

	void OnDestroy() {
		if (line != null) {
			VectorLine.Destroy(ref line);
		}
	}
}
