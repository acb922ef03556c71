using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Pursuit")]
public class AISteering_Pursuit : MonoBehaviour {
	
	//Public target and max range variables that can be set to control the range behaviour
	public bool infiniteRange = true;
	public Transform target;
	public float range;
	//Controls the weight in which this behaviour is added to the behaviour
	[Range(0,1)]
	public float weighting = 1; 

	//Set how many frames ahead the pursue object should predict that the 'target' is going
	public float predictionFrames;

	//Internal variables not seen in editor 
	private AISteering_Vehicle vehicle;
	private Vector3 previousTargetPosition;
	private Vector3 targetP;
	private Vector3 position;
	private float distance;
	private Vector3 d_velocity;

	//On Start get access to the vehicle controlling component
	void Start () {
		vehicle = GetComponent<AISteering_Vehicle> ();
	}

	//Every frame: update the object, check whether it has a target, the weighting on the behaviour is non zero, 
	//When Pursuing, the object remembers where the target was the previous frame (the offset can be adjusted to look ahead more/less frames ahead)
	//Calculate the point ahead of the target, and seek towards that point
	void Update () {
		
		if (target != null && weighting > 0) {
			
			// Scaling by fixingVector zeroes the locked axis so 2D agents ignore depth.
			targetP = Vector3.Scale(target.position, vehicle.fixingVector);
			position = Vector3.Scale(transform.position, vehicle.fixingVector);
			// A new target's first prediction starts from where it is, not from the origin.
			if (previousTargetPosition == Vector3.zero) {
				previousTargetPosition = targetP;
			}
			distance = Vector3.Distance (targetP, position);

			// The look-ahead grows with distance, so far targets are predicted further ahead.
			float offset = (distance)  * predictionFrames;
			// If the predicted point would lie behind the agent relative to the target, plain
			// seeking is used.
			if(Vector3.Dot (targetP - position, (targetP * (1f + offset)) - (previousTargetPosition * offset) - position) < 0) {
				offset = 0f;
			}

			if (infiniteRange || distance <= range) {
				// targetP*(1+offset) - prev*offset is targetP + offset*(targetP - prev): the
				// target's last per-frame motion extrapolated offset frames ahead.
				d_velocity = (((targetP * (1f + offset) ) - (previousTargetPosition * offset)) - position).normalized * vehicle.max_velocity;}
			else {
				d_velocity = Vector3.zero;
			}
			// Must be stored after use so the next frame measures one frame of target motion.
			previousTargetPosition = targetP; 

			// Nothing is added while the target is out of range.
			if (d_velocity != Vector3.zero) {
				vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;
			}
		}
	}
}
