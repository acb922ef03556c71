using UnityEngine;

/// <summary>
/// How much the fleet AI wants one type of objective, and how that falls off with distance from its
/// centre of operations.
/// </summary>
[System.Serializable]
public class ObjectiveWeight {
	public Objective.Type type;
	public float weight = 1f;
	public AnimationCurve distanceWeight = AnimationCurve.Linear(0f, 1f, 1f, 1f);
}
