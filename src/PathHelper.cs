using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Path helper.
/// </summary>
public class PathHelper {

	/// <summary>
	/// The ignore close path for start spline distance.
	/// </summary>
	private const float IGNORE_CLOSE_PATH = 2f;

	/// <summary>
	/// Gets the smoothed path.
	/// </summary>
	/// <returns>The smoothed path.</returns>
	/// <param name="drawnPath">Drawn path.</param>
	public static Vector3[] GetSmoothedPath(Vector3[] drawnPath) { // Kind of basic anti-aliasing
		// Each inner segment gets two points, at 75% of one segment and 25% of the next, which
		// cuts the corners. Five input points give 8 output points. Fewer than 2 input points give
		// a negative or too-small size.
		Vector3[] path = new Vector3[(drawnPath.Length - 2) * 2 + 2];
		path[0] = drawnPath[0];
		path[path.Length - 1] = drawnPath[drawnPath.Length - 1];

		int placer = 1;
		for (int i = 0; i < drawnPath.Length - 2; i++) {
			path[placer] = drawnPath[i] + (drawnPath[i + 1] - drawnPath[i]) * 0.75f;
			path[placer + 1] = drawnPath[i + 1] + (drawnPath[i + 2] - drawnPath[i + 1]) * 0.25f;
			placer += 2;
		}

		return path;
	}

	/// <summary>
	/// Gets the vector3 array.
	/// </summary>
	/// <returns>The vector3 array.</returns>
	/// <param name="path">Path.</param>
	public static Vector3[] GetVector3Array(List<Vector2> path) {
		Vector3[] lineArr = new Vector3[path.Count];
		for (int i = 0; i < path.Count; i++) {
			lineArr[i] = new Vector3(path[i].x, path[i].y, 0);
		}
		return lineArr;
	}

	/// <summary>
	/// Gets the vector3 list.
	/// </summary>
	/// <returns>The vector3 list.</returns>
	/// <param name="path">Path.</param>
	public static List<Vector3> GetVector3List(List<Vector2> path) {
		List<Vector3> lineArr = new List<Vector3>();
		for (int i = 0; i < path.Count; i++) {
			lineArr.Add(new Vector3(path[i].x, path[i].y, 0));
		}
		return lineArr;
	}

	/// <summary>
	/// Gets the beziered path.
	/// </summary>
	/// <returns>The beziered path.</returns>
	/// <param name="path">Path.</param>
	/// <param name="minSqrDistance">Minimum squared distance.</param>
	/// <param name="maxSqrDistance">Max squared distance.</param>
	/// <param name="bezierScale">Bezier scale.</param>
	public static Vector3[] GetBezieredPath(Vector3[] path, float minSqrDistance = 0.006f, 
		float maxSqrDistance = 5f, float bezierScale = .1f)
	{
		List<Vector3> vectorPath = path.ToList();

		BezierPath bezierPath = new BezierPath();
		bezierPath.SamplePoints(vectorPath, minSqrDistance, maxSqrDistance, bezierScale);

		vectorPath = bezierPath.GetControlPoints();
		// The control points come back in reverse order, so they are flipped back to run from the
		// start of the path.
		vectorPath.Reverse();
		return vectorPath.ToArray();
	}

	/// <summary>
	/// Trims the path to remove points close to the ship.
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="ship">Ship.</param>
	public static void TrimPath(List<Vector3> path, Ship ship) {
		// The radius to clear is twice the collider's smaller side. A 1x3 ship clears points
		// within 2 units.
		float startSplineDistance = Mathf.Min(ship.GetComponent<Collider2D>().bounds.size.x, ship.GetComponent<Collider2D>().bounds.size.y) * IGNORE_CLOSE_PATH;

		int removeIndex = -1; // means no removal

		// The first point is dropped only when at least one other point is left.
		if (path.Count > 1 && Vector3.Distance(path[0], ship.transform.position) < startSplineDistance) {
			removeIndex = 0;
		}

		// Only the first 20% of points are checked, and the scan stops at the first point outside
		// the radius. Lists with fewer than 10 points check none past index 0.
		for (int i = 1; i < Mathf.FloorToInt(path.Count * 0.2f); i++) { // Look ahead some number
			if (Vector3.Distance(path[i], ship.transform.position) < startSplineDistance) {
				removeIndex = i;
			} else {
				break;
			}
		}

		if (removeIndex != -1) {
			// Everything up to and including the last close point is removed.
			path.RemoveRange(0, removeIndex + 1);
		}
	}
}
