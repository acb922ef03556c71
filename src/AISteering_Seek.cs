using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Seek")]
public class AISteering_Seek : MonoBehaviour {

	//Public target and max range variables that can be set to control the range behaviour
	public bool infiniteRange = true;
	public Transform target;
	public float range;
	//Controls the weight in which this behaviour is added to the behaviour
	[Range(0,1)]
	public float weighting = 1; 
	public bool arrivalBehaviour;
	public float arrivalDistance;

	//Internal variables not seen in editor 
	private Vector3 targetP;
	private Vector3 position;
	private float distance;
	private Vector3 d_velocity;
	private AISteering_Vehicle vehicle;


	//On Start get access to the vehicle controlling component
	void Start () {
		vehicle = GetComponent<AISteering_Vehicle> ();
	}

	//Every frame: update the object, check whether it has a target,
	//determine if the target is outwith the maximum range (if applied), calculate the desired velocity
	void FixedUpdate () {
		if (target != null) {
			//we 'fixed' our objects here to reduce processing in vector normalisation calculation
			targetP = Vector3.Scale(target.position, vehicle.fixingVector);
			position = Vector3.Scale(transform.position, vehicle.fixingVector);
			distance = Vector3.Distance (targetP, position);

			// Outside range d_velocity keeps its last value, so the agent keeps heading where it
			// last aimed.
			if (infiniteRange || distance <= range) {
				d_velocity = (targetP - position).normalized * vehicle.max_velocity;
			}
			// Inside arrivalDistance the desired speed falls linearly, e.g. at a quarter of the
			// distance it is a quarter of max speed.
			if (arrivalBehaviour && distance < arrivalDistance) {
				d_velocity = d_velocity * distance/arrivalDistance;
			}

			vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;
		}

	}
}
