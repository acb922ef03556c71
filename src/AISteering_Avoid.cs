/*
 * Pushes the vehicle straight away from a target Transform on every physics step, either at any
 * distance or only within range. Both positions are scaled component-wise by vehicle.fixingVector
 * before measuring, and the steering force is added to vehicle.currentForce.
 */
using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Avoid")]
public class AISteering_Avoid : MonoBehaviour {


	[Range(0f,1f)]
	public float weighting = 1f;


	public Transform target;


	public float range;


	public bool infiniteRange = true;


	Vector3 targetP;
	Vector3 position;


	float distance;


	Vector3 d_velocity;


	AISteering_Vehicle vehicle;


	void Start()
	{
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


	}

	void FixedUpdate() {
		if(target != null) {


			targetP = Vector3.Scale(target.position, vehicle.fixingVector);
			position = Vector3.Scale(transform.position, vehicle.fixingVector);


			distance = Vector3.Distance(targetP, position);
			
			if(infiniteRange || distance <= range) {
				
				d_velocity = -(targetP - position).normalized * vehicle.max_force;
				
				// Subtracting the current velocity turns the desired velocity into a corrective
				// force, then weighting scales it.
				vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;
			}
		}
	}

}
