/*
 * Pushes the vehicle away from nearby neighbours that the vision component found. It sums unit
 * vectors toward each close neighbour, reverses the sum, and adds it to the vehicle's force scaled
 * by separationForce and weighting.
 */
using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[RequireComponent(typeof(AISteering_Vision))]
[AddComponentMenu("AISteering/Behaviours/Group/Separation")]
public class AISteering_Separation : MonoBehaviour {

	//Controls the weight in which this behaviour is added to the behaviour
	[Range(0,1)]
	public float weighting = 1; 
	public float separationForce = 1f;
	public float separationDistance = 1f;

	//private variables
	private AISteering_Vehicle vehicle;
	private AISteering_Vision vision;

	void Start () {
		vehicle = GetComponent<AISteering_Vehicle> ();
		vision = GetComponent<AISteering_Vision> ();
	}

	void Update () {
		if (vision.Neighbours.Count > 0) {
			vehicle.currentForce += Vector3.Scale (Separation (), vehicle.fixingVector).normalized * separationForce * weighting;
		}
	}

	private Vector3 Separation() {
		Vector3 sum = Vector3.zero;
		foreach (AISteering_Vehicle neighbour in vision.Neighbours) {
			Vector3 offset = neighbour.GetVehiclePosition () - transform.position;
			float sqrDistance = offset.sqrMagnitude;

			// Comparing squared lengths avoids a square root, and skipping a zero distance avoids
			// dividing by zero for a neighbour at the same spot.
			if (sqrDistance > 0 && sqrDistance < separationDistance * separationDistance) {
				sum += (offset / offset.magnitude);
			}
		}

		// With no neighbour close enough, the sum stays zero and normalizing keeps it zero, so no
		// push is added.
		return ((-1 * sum)/vision.Neighbours.Count).normalized;
	}
}
