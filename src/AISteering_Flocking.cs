/*
 * Blends separation, cohesion and alignment into one flocking force. Each frame, when
 * AISteering_Vision reports neighbours, Update weights the three unit vectors and sums them. It
 * then scales the sum by fixingVector, renormalises it and adds it times flockingForce and
 * weighting to vehicle.currentForce.
 */
using UnityEngine;

[RequireComponent(typeof(AISteering_Vision))]
[RequireComponent(typeof (AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Group/Flocking")]
public class AISteering_Flocking : MonoBehaviour {


	private AISteering_Vehicle vehicle;


	private AISteering_Vision vision;


	[Range(1f,1f)]
	public float weighting = 1f;


	public float flockingForce = 1f;


	[Range(0f,1f)]
	public float separationWeighting = 1f;


	public float separationDistance = 1f;


	[Range(0f,1f)]
	public float cohesionWeighting = 1f;


	[Range(0f,1f)]
	public float alignmentWeighing = 1f;


	void Start() {
		
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));
		
		
		vision = (AISteering_Vision)GetComponent(typeof(AISteering_Vision));

	}

	void Update () {


		if(vision.Neighbours.Count > 0) {

			vehicle.currentForce += Vector3.Scale(Separation() * separationWeighting + Cohesion() * cohesionWeighting + Alignment() * alignmentWeighing, vehicle.fixingVector).normalized * flockingForce * weighting;

		}

	}

	/// <summary>
	/// Sums unit vectors toward every neighbour closer than separationDistance, then negates and
	/// normalises their mean so the push points away from crowded neighbours.
	/// </summary>
	Vector3 Separation () {

		Vector3 sum = Vector3.zero;



		foreach(AISteering_Vehicle v in vision.Neighbours) {

			Vector3 distance = v.GetVehiclePosition() - transform.position;

			float sqrMagnitude = distance.sqrMagnitude;
			
			// Comparing squared lengths avoids a square root for distant neighbours. A neighbour
			// at exactly this position is skipped, since dividing by its zero magnitude would
			// fail.
			if(sqrMagnitude > 0 && sqrMagnitude < separationDistance * separationDistance) {
				
				
				sum += distance / distance.magnitude;
			}
		}

		// With no neighbour close enough the sum is zero, and normalized returns zero, so
		// separation contributes nothing.
		return (-1 * sum / vision.Neighbours.Count).normalized;

	}

	Vector3 Cohesion() {
		Vector3 positionSum = Vector3.zero;


		foreach(AISteering_Vehicle v in vision.Neighbours) {

			positionSum += v.GetVehiclePosition();


		}


		return (positionSum / (vision.Neighbours.Count) - transform.position).normalized;

	}

	Vector3 Alignment () {
		
		Vector3 averageVelocity = Vector3.zero;
		
		
		foreach(AISteering_Vehicle v in vision.Neighbours) {
			
			averageVelocity += v.velocity;
			
			
		}
		
		averageVelocity /= vision.Neighbours.Count;

		// Steers toward the difference between the mean neighbour velocity and this vehicle's
		// velocity.
		return (averageVelocity - vehicle.velocity).normalized;
	}
}
