using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Wander")]
public class AISteering_Wander : MonoBehaviour {

	//Controls the weight in which this behaviour is added to the behaviour
	[Range(0,1)]
	public float weighting = 1; 

	//Control the range the we 'probe' ahead in order to travel to, 
	//the max amount of movement per frame and the amount of displacement we use to perturb our direction
	public float circleDistance;
	public float maxWanderAmount;
	public float wanderChangeAmount;

	//Store the calculated wander force and reference the vehicle for use in the truncate function
	private Vector3 wanderForce;
	private AISteering_Vehicle vehicle;

	//On Start get access to the vehicle controlling component
	void Start () {
		vehicle = GetComponent<AISteering_Vehicle> ();
	}

	//create a random direction the wander should move in in the range of the circle and 
	//truncate it to ensure it is less than the max allowed wander amount - so the ball isn't allowed to 'jump' wildly
	//apply the weight to the force and add to the currentForce before it is truncated by the vehicle itself and added to our own velocity
	void Update () {
		// The random nudges pile up over frames, so the heading drifts rather than jumping.
		wanderForce += Random.insideUnitSphere * wanderChangeAmount;
		// Capping the stored force keeps the accumulated wander from growing without bound.
		wanderForce = vehicle.truncate (Vector3.Scale (wanderForce, vehicle.fixingVector), maxWanderAmount);
		// Runs in Update, so the amount added depends on frame rate.
		vehicle.currentForce += wanderForce * weighting;
	}

	//Simple truncation to maximum amount
	private Vector3 truncate(Vector3 v, float max) {
		if (v.magnitude > max) {
			v = v.normalized * max;
		}
		return v;
	}


}
