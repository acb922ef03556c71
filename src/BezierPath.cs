using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns a drawn line into the control points of a chain of cubic Bezier segments: each kept
/// point gets a control point before and after it along the local tangent.
/// </summary>
public class BezierPath {

	private List<Vector3> controlPoints = new List<Vector3>();

	/// <summary>
	/// Keeps a point once it is both farther than minSqrDistance from the previous candidate and
	/// farther than maxSqrDistance from the last kept point, then builds the control points from
	/// the kept points. The kept points are collected on a stack, so the result runs from the end
	/// of the line to its start.
	/// </summary>
	public void SamplePoints(List<Vector3> sourcePoints, float minSqrDistance, float maxSqrDistance, float scale) {
		controlPoints.Clear();
		if (sourcePoints.Count < 2) {
			controlPoints.AddRange(sourcePoints);
			return;
		}

		Stack<Vector3> samplePoints = new Stack<Vector3>();
		samplePoints.Push(sourcePoints[0]);
		Vector3 potentialSamplePoint = sourcePoints[1];

		for (int i = 2; i < sourcePoints.Count; i++) {
			if ((potentialSamplePoint - sourcePoints[i]).sqrMagnitude > minSqrDistance &&
				(samplePoints.Peek() - sourcePoints[i]).sqrMagnitude > maxSqrDistance) {
				samplePoints.Push(potentialSamplePoint);
			}
			potentialSamplePoint = sourcePoints[i];
		}

		// The last kept point is moved along the tangent so the final segment is balanced.
		if (samplePoints.Count > 1) {
			Vector3 p1 = samplePoints.Pop();
			Vector3 p0 = samplePoints.Peek();
			Vector3 tangent = (p0 - potentialSamplePoint).normalized;
			float d2 = (potentialSamplePoint - p1).magnitude;
			float d1 = (p1 - p0).magnitude;
			samplePoints.Push(p1 + tangent * ((d1 - d2) / 2));
		}
		samplePoints.Push(potentialSamplePoint);

		Interpolate(new List<Vector3>(samplePoints), scale);
	}

	public List<Vector3> GetControlPoints() {
		return controlPoints;
	}

	private void Interpolate(List<Vector3> segmentPoints, float scale) {
		controlPoints.Clear();
		for (int i = 0; i < segmentPoints.Count; i++) {
			if (i == 0) {
				Vector3 p1 = segmentPoints[i];
				Vector3 p2 = segmentPoints[i + 1];
				controlPoints.Add(p1);
				controlPoints.Add(p1 + scale * (p2 - p1));
			}
			else if (i == segmentPoints.Count - 1) {
				Vector3 p0 = segmentPoints[i - 1];
				Vector3 p1 = segmentPoints[i];
				controlPoints.Add(p1 - scale * (p1 - p0));
				controlPoints.Add(p1);
			}
			else {
				Vector3 p0 = segmentPoints[i - 1];
				Vector3 p1 = segmentPoints[i];
				Vector3 p2 = segmentPoints[i + 1];
				Vector3 tangent = (p2 - p0).normalized;
				controlPoints.Add(p1 - scale * tangent * (p1 - p0).magnitude);
				controlPoints.Add(p1);
				controlPoints.Add(p1 + scale * tangent * (p2 - p1).magnitude);
			}
		}
	}
}
