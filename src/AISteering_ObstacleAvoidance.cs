/*
 * Steers the vehicle sideways away from obstacles found by three 2D raycasts: one straight ahead
 * and two side feelers angled off forward, all longer at higher vehicle.currentSpeed. The shortest
 * hit vector yields a push perpendicular to forward. That push accumulates in avoidance across
 * steps, is capped at maxAvoidanceForce, and goes to priorityForce or currentForce. After a step
 * without hits, the next step is skipped.
 */
using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Obstacle Avoidance")]
public class AISteering_ObstacleAvoidance : MonoBehaviour {


	[Range(0f,1f)]
	public float weighting = 1f;


	/// <summary>
	/// Persists between steps: each hit adds to it, and near-zero hit vectors halve it.
	/// </summary>
	Vector3 avoidance = Vector3.zero;


	public float agentVisionDistance;


	public float avoidanceForce;


	public float maxAvoidanceForce;


	public float forwardFeelerAngle = 8;


	public float forwardFeelerLength = 0.8f;


	public float sideFeelerAngle = 45f;


	public float sideFeelerLength = 0.2f;


	public bool use2DPhysics;


	public bool priority;


	Vector3 vehicleRight;
	Vector3 vehicleForward;
	Vector3 vehicleUp;

	public LayerMask layer;

	AISteering_Vehicle vehicle;


	/// <summary>
	/// Set when no feeler hits, so the following physics step returns at once and adds no force.
	/// </summary>
	bool skipFrame;


	void Start() {

	
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


	}

	void FixedUpdate ()
	{

		if(skipFrame) {
			skipFrame = false;
			return;
		}

		Vector3 normal = Vector3.zero;


		vehicleRight = transform.TransformDirection(vehicle.vehicleRight);

		vehicleForward = transform.TransformDirection(vehicle.vehicleForward);

		// vehicleUp scaled by an angle is fed to Quaternion.Euler below; when it is a unit world
		// axis and sideFeelerAngle is 45, the side feelers point 45 degrees to each side of
		// forward.
		vehicleUp = Vector3.Cross(vehicleRight, vehicleForward);

		Vector3[] feelerAvoidance = new Vector3[3];

		bool foundTarget = false;

		// The forward feeler is agentVisionDistance × currentSpeed long, so a stopped vehicle
		// casts zero length; side feelers are also scaled by sideFeelerLength.
		RaycastHit2D hit = Physics2D.Raycast(transform.position, vehicleForward, agentVisionDistance * vehicle.currentSpeed, layer);

		RaycastHit2D hit2 = Physics2D.Raycast(transform.position, Quaternion.Euler(vehicleUp * (90f - sideFeelerAngle)) * vehicleForward, agentVisionDistance * sideFeelerLength * vehicle.currentSpeed, layer);
		RaycastHit2D hit3 = Physics2D.Raycast(transform.position, Quaternion.Euler(vehicleUp * (-90f + sideFeelerAngle)) * vehicleForward, agentVisionDistance * sideFeelerLength * vehicle.currentSpeed, layer);

		if(hit.collider != null) {

			// The forward vector runs from the hit object's centre to the hit point, while the
			// side vectors run from the hit point back to this vehicle.
			normal = -hit.transform.position + (Vector3)hit.point;

			feelerAvoidance[0] = normal;

			foundTarget = true;

		}
		if(hit2.collider != null) {
			normal = transform.position - (Vector3)hit2.point;
			
			
			feelerAvoidance [1] = normal;
			foundTarget = true;
		}
		if(hit3.collider != null) {
			normal = transform.position - (Vector3)hit3.point;
			
			
			feelerAvoidance [2] = normal;
			foundTarget = true;
		}

		// With no hits, avoidance keeps its value but no force is added this step.
		if(!foundTarget) {
			skipFrame = true;
			return;
		}

		// The shortest vector is kept, so the forward hit stays unless a side vector is shorter.
		for(int i = 0; i < feelerAvoidance.Length; i++) {


			if(feelerAvoidance[i].magnitude != 0 && normal.magnitude > feelerAvoidance[i].magnitude) {

				normal = feelerAvoidance[i];

			}

		}

		if(normal.magnitude > 0.001f) {
			// Example: a normal of length 4 with avoidanceForce 2 adds a unit sideways vector × 2
			// / √4 = 1; shorter normals give larger pushes.
			avoidance = avoidance + 
			normal.perpendicularComponent(vehicleForward).normalized.normalized * avoidanceForce / Mathf.Pow(normal.magnitude, 0.5f);

			avoidance = vehicle.truncate(avoidance.perpendicularComponent(vehicleForward), maxAvoidanceForce);
		}else {
			avoidance = avoidance * 0.5f;
		}

		if(!priority) {
			vehicle.currentForce += Vector3.Scale(avoidance, vehicle.fixingVector) * weighting;
		}else {
			vehicle.priorityForce += Vector3.Scale(avoidance, vehicle.fixingVector) * weighting;
		}
	}
}
