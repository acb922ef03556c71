/*
 * Pulls the vehicle toward tetherPoint once it strays beyond allowedRadius, with a pull of
 * max_velocity times weighting.
 */
using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Tether to Point")]
public class AISteering_TetherToPoint : MonoBehaviour {

	//Controls the weight in which this behaviour is added to the behaviour
	[Range(0,1)]
	public float weighting = 1; 
	public Vector3 tetherPoint;
	public float allowedRadius;
	public bool priority = true;
	//private variables
	private AISteering_Vehicle vehicle;
    private Vector3 dv;


	void Start () {
		vehicle = GetComponent<AISteering_Vehicle> ();
	}

	void Update () {
        // Scaling by fixingVector (1,1,0) makes a vehicle at (3,4,5) exactly 5 from an origin
        // point.
        dv = Vector3.Scale(tetherPoint, vehicle.fixingVector) - Vector3.Scale(transform.position, vehicle.fixingVector);
		if (dv.magnitude > allowedRadius) {
			// The vehicle steers by priorityForce instead of currentForce while it is
			// non-negligible.
			if(priority) {
				vehicle.priorityForce += dv.normalized * vehicle.max_velocity * weighting;
			} else {
				vehicle.currentForce += dv.normalized * vehicle.max_velocity * weighting;
			}
		}
	}
}
