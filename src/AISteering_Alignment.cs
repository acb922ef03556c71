/*
 * Steers the vehicle toward the average velocity of the neighbours that AISteering_Vision reports.
 * Start caches both sibling components. Update then adds a fixed-length push to
 * vehicle.currentForce each frame, but only when there are neighbours. Alignment supplies the unit
 * direction for that push.
 */
using UnityEngine;

[AddComponentMenu("AISteering/Behaviours/Group/Alignment")]
[RequireComponent(typeof(AISteering_Vehicle))]
[RequireComponent(typeof(AISteering_Vision))]
public class AISteering_Alignment : MonoBehaviour {


	private AISteering_Vehicle vehicle;


	private AISteering_Vision vision;


	[Range(0f,1f)]
	public float weighting = 1f;


	public float aligntmentForce = 1f;


	void Start() {

		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


		vision = (AISteering_Vision)GetComponent(typeof(AISteering_Vision));


	}
	
	void Update () {

		// This check also keeps Alignment from dividing by a zero neighbour count.
		if(vision.Neighbours.Count > 0) {

			vehicle.currentForce += Vector3.Scale(Alignment(), vehicle.fixingVector).normalized * aligntmentForce * weighting;
		}

	}

	
	Vector3 Alignment () {

		Vector3 averageVelocity = Vector3.zero;


		foreach(AISteering_Vehicle v in vision.Neighbours) {

			averageVelocity += v.velocity;


		}

		averageVelocity /= vision.Neighbours.Count;

		 // Example: neighbour velocities (2,0,0) and (0,0,2) average (1,0,1); with an own velocity
		 // of (1,0,0) the result is (0,0,1).
		 return (averageVelocity - vehicle.velocity).normalized;

	}
}
