/*
 * Steers the vehicle toward the centre of its visible neighbours. Each frame Update asks Cohesion
 * for the unit direction from this transform to the neighbours' mean position. It scales that
 * direction by fixingVector, renormalises it and adds it to vehicle.currentForce times
 * cohesionForce and weighting.
 */
using UnityEngine;

[AddComponentMenu("AISteering/Behaviours/Group/Cohesion")]
[RequireComponent(typeof(AISteering_Vehicle))]
[RequireComponent(typeof(AISteering_Vision))]
public class AISteering_Cohesion : MonoBehaviour{


	private AISteering_Vehicle vehicle;


	private AISteering_Vision vision;


	[Range(1f,1f)]
	public float weighting = 1f;


	public float cohesionForce = 1f;


	void Start() {
	
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


		vision = (AISteering_Vision)GetComponent(typeof(AISteering_Vision));

	
	}
	
	void Update () {


		// With no neighbours no force is added, and Cohesion is never reached with a zero count.
		if(vision.Neighbours.Count > 0) {

			vehicle.currentForce += Vector3.Scale(Cohesion(), vehicle.fixingVector).normalized * cohesionForce * weighting;

		}
	
	}


	Vector3 Cohesion() {
		Vector3 positionSum = Vector3.zero;


		foreach(AISteering_Vehicle v in vision.Neighbours) {

			positionSum += v.GetVehiclePosition();


		}


		return (positionSum / (vision.Neighbours.Count) - transform.position).normalized;

	}
}
