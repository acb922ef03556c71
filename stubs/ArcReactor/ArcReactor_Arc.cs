// Stand-in for ArcReactor's arc: a holder of the points its lightning runs through; nothing is drawn. Written for
// this project's headless build.
using UnityEngine;

public class ArcReactor_Arc : MonoBehaviour
{
	// The arc runs from the first point to the last: through the transforms where they are given, else through
	// shapePoints (world positions).
	public Transform[] shapeTransforms;
	public Vector3[] shapePoints;
	// Seconds a launched arc is shown before it is destroyed.
	public float lifetime = 0.5f;

	/// <summary>The world position where the arc ends; every arc of the system ends at its shape's last point.</summary>
	public Vector3 GetArcEndPosition(int arcIndex)
	{
		if (shapeTransforms != null && shapeTransforms.Length > 0 && shapeTransforms[shapeTransforms.Length - 1] != null)
			return shapeTransforms[shapeTransforms.Length - 1].position;
		if (shapePoints != null && shapePoints.Length > 0)
			return shapePoints[shapePoints.Length - 1];
		return transform.position;
	}
}
