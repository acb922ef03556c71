/*
 * Flees a moving target by predicting where it will be. Each physics step compares the target's
 * fixingVector-scaled position with the one saved on the previous step, which is kept in
 * previousTargetPosition. It extrapolates ahead by an amount that grows with distance, then steers
 * away from the predicted point at max_velocity.
 */
using UnityEngine;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Evade")]
public class AISteering_Evade : MonoBehaviour {

	
	[Range(0f,1f)]
	public float weighting = 1f;
	
	
	public Transform target;
	
	
	public float range;
	
	
	public float predictionFrames;
	
	
	public bool infiniteRange = true;
	
	
	Vector3 previousTargetPosition;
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
		if(target != null && weighting > 0) {
			
			
			targetP = Vector3.Scale(target.position, vehicle.fixingVector);
			position = Vector3.Scale(transform.position, vehicle.fixingVector);
			// A new target's first prediction starts from where it is, not from the origin.
			if(previousTargetPosition == Vector3.zero) {
				previousTargetPosition = targetP;
			}
			
			distance = Vector3.Distance(targetP, position);
			
			// The predicted point equals targetP + fForward × (targetP − previous). Example:
			// distance 10 and predictionFrames 0.5 give the target plus 5 times its last step's
			// movement.
			float fForward = distance * predictionFrames;
			
			// A negative dot product means the predicted point lies on the other side of the
			// vehicle from the target, so prediction is dropped and the vehicle flees the current
			// position.
			if(Vector3.Dot((targetP - position), ((targetP * (1 + fForward)) - (previousTargetPosition * fForward) - position)) < 0)
			{
				fForward = 0;
			}
			
			if(infiniteRange || distance <= range) {
				
				d_velocity = -((targetP * (1 + fForward) - (previousTargetPosition * fForward) - position).normalized) * vehicle.max_velocity;
			} else {
				d_velocity = Vector3.zero;
			}
			
			// Saved every step, even out of range, so the next prediction uses one step's
			// movement.
			previousTargetPosition = targetP;
			
			// Out of range d_velocity is zero, so no flee force is added.
			if(d_velocity != Vector3.zero) {
				
				vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;
			}
		}
	}
}
