using UnityEngine;

public static class AISteeringExtensions 

{

	public static Vector3 perpendicularComponent(this Vector3 v , Vector3 u)
	{
		// Leaves the part of v at right angles to u; u should not be zero, since normalizing it
		// then gives zero.
		return v - Vector3.Dot (v, u.normalized) * u.normalized;

	}
	
	public static Vector3 parallelComponent(this Vector3 v , Vector3 u)
	{
		return Vector3.Dot (v, u.normalized) * u.normalized;
	}

}




[AddComponentMenu("AISteering/Vehicle")]
//Used on all Steering Units
//Sets direction vectors, updates forces and calculates velocity each frame. Controls the update of the vehicle in physical game world
public class AISteering_Vehicle : MonoBehaviour {

	public float currentSpeed { 
		get { return velocity.magnitude; }
		
	}

	//Max velocity the object can achieve
	public float max_velocity;
	public float max_force;
	//Velocities of the agent
	public Vector3 velocity;
	public Vector3 currentForce;
	public Vector3 priorityForce;
	private Vector3 steeringForce;//Force created from all behaviours added to object

	//Fix any values in the editor if it is a 2d game
	public bool fixX;
	public bool fixY;
	public Vector3 fixingVector;

	public Vector3 bodyForce;
	//Rigidbody variables
	public float mass = 1;
	private Rigidbody rb3D;
	private Rigidbody2D rb2D;

	private int rigidbodyType; //0 for 3d, 1 for 2d, 2 for none
	public bool is2D = true;
	//Direction to orientate this object - set forward direction in your model in editor, use these values for behaviour calculations
	public Vector3 vehicleForward;
	public Vector3 vehicleRight;

	public bool fixZ = true;

	public void SetupCurrentAsBase() {
		baseMaxVelocity = max_velocity;
		baseMaxForce = max_force;
		baseMaxThrust = max_Thrust;
		baseMaxBrake = max_BrakingForce;
		baseTurningForce = max_TurningForce;
	}

	public void SetModifiedValue(float modValue) {
		max_velocity = baseMaxVelocity * modValue;
		max_force = baseMaxForce * modValue;
		max_Thrust = baseMaxThrust * modValue;
		// Braking and turning grow with the square once modValue exceeds 1, yet never fall below
		// linear scaling, e.g. 2 gives 4x, 0.5 gives 0.5x.
		max_BrakingForce = baseMaxBrake * Mathf.Max(modValue, modValue * modValue);
		max_TurningForce = baseTurningForce * Mathf.Max (modValue, modValue * modValue);
	}


	void Start () {
		// The first enabled lock wins; with is2D and no lock set, fixingVector keeps its
		// serialized value.
		if (is2D) {
				if (fixX) {
				fixingVector = new Vector3(0,1,1);
				} else if (fixY) {
					fixingVector = new Vector3(1,0,1);
				} else if (fixZ) {
					fixingVector = new Vector3(1,1,0);
			}
		} else {
			fixingVector = Vector3.one;
		}
		rb3D = GetComponent<Rigidbody> (); rb2D = GetComponent<Rigidbody2D>();
		//Set the rigidbody type - 0 = Rigidbody (i.e.3D) 1 = Rigidbody2D
		if (rb3D != null) {
			rigidbodyType = 0; mass = rb3D.mass;
		} else if (rb2D != null) {
			rigidbodyType = 1; mass = rb2D.mass;
		} else {
			rigidbodyType = 2;
		}
	}

	void FixedUpdate() {
		// Forces are applied in LateUpdate only after a physics tick, since several behaviours add
		// their forces in FixedUpdate.
		fixedTick = true;
		fixedTickTime += Time.fixedDeltaTime;
	}

	void LateUpdate () {
		//Only update the forces after all behaviours have added their actions
		if (fixedTick) {
			//Calculate the steering forces to be taken from the priority force divided into the parallel and perpendicular component - force along the axis (angle) and direction of current velocity
			//Gas/Break and Steering - Perpendicular Component/Parallel Component

			Vector3 steering;
			Vector3 acceleration;

            // A priority force, when present, replaces currentForce for the whole tick.
            if (priorityForce.magnitude < 0.001f) {

				// Force is split along the facing direction: the sideways part steers and is
				// capped by turning force, the forward part accelerates.
				steering = truncate(AISteeringExtensions.perpendicularComponent (currentForce, transform.TransformDirection (vehicleForward)), max_TurningForce);
				acceleration = AISteeringExtensions.parallelComponent (currentForce, transform.TransformDirection (vehicleForward));

				//If no breaking or steering, allow for micro-adjustments of steering
				if (steering.magnitude == 0 && max_BrakingForce == 0 && currentForce.magnitude != 0) {
					steering = new Vector3(1,1,0);
				}
			} else {

				steering = truncate(AISteeringExtensions.perpendicularComponent (priorityForce, transform.TransformDirection (vehicleForward)), max_TurningForce);
				acceleration = AISteeringExtensions.parallelComponent (priorityForce, transform.TransformDirection (vehicleForward));
				//Clear the priority force before next tick - No need to do it for the standard force as continuous behaviours add forces anyway
				priorityForce = Vector3.zero;
			}
			
			// A forward component is capped by thrust, a backward one by braking.
			if (Vector3.Dot (transform.TransformDirection (vehicleForward), acceleration) > 0) {
				acceleration = truncate (acceleration, max_Thrust);
			} else {
				acceleration = truncate (acceleration, max_BrakingForce);
			}

			//Smoothing behaviour
			if (smoothForces) {
				steeringForce = Vector3.MoveTowards (steeringForce, truncate (steering + acceleration, max_force), Time.deltaTime * accelerationSmoothing);
			} else {
				steeringForce = truncate (steering + acceleration, max_force);
			}
			// The locked axis is zeroed after capping, so the capped size may include that axis.
			steeringForce = Vector3.Scale (steeringForce, fixingVector);
			//We use smoothing to apply force over time to the velocity 


			velocity = truncate (velocity + steeringForce + bodyForce, max_velocity);
			
			//move the object
			switch (rigidbodyType){
			case 0:
				rb3D.velocity = velocity; 
				break;
			case 1:
				rb2D.velocity = velocity; 
				break;
			case 2:
				transform.position += velocity * fixedTickTime;
				break;
			}
			// currentForce is cleared only after a processed tick, so forces added between physics
			// ticks pile up until then.
			currentForce = Vector3.zero;
		}
		//Reset for next frame


		//Apply these forces to velocity
		//Use the truncate function to take away overages in total velocity.
        fixedTick = false;
        fixedTickTime = 0;
        // Below this speed facing is left alone, so an idle agent keeps its last rotation.
        if (velocity.magnitude > 0.0001f) {
			//Atan2 finds the angle of rotation from this frame to the next
			float angle = Mathf.Atan2 (velocity.normalized.y, velocity.normalized.x) * Mathf.Rad2Deg;
            //Store this in a Quaternion angle axis, so we rotate about the z-axis, which we only need to rotate about in 2D space
            Quaternion targetQuaternion = Quaternion.AngleAxis (angle , Vector3.forward);
            //Slerp smoothly interpolates between the position it's at and the position it should be, over 1/20 of a second
            Quaternion smoothedQuaternion = Quaternion.Slerp(transform.rotation, targetQuaternion, Time.deltaTime * 20);
            //Calculate the difference in z-axis values to avoid retrieving and constantly rotating 0
            if (Mathf.Abs(smoothedQuaternion.eulerAngles.z - transform.eulerAngles.z) > 1)
            {
                transform.rotation =
                    Quaternion.Euler(0, 0, smoothedQuaternion.eulerAngles.z);
            }

        }

    }
	private float baseMaxVelocity;
	private float baseMaxForce;
	private float baseMaxThrust;
	private float baseMaxBrake;
	private float baseTurningForce;

	//Maximum Engine and movement values
	public float max_Thrust;
	public float max_TurningForce;
	public float max_BrakingForce;
	public bool smoothForces;
	public float accelerationSmoothing = 1;


	private bool fixedTick;
	private float fixedTickTime;

	//Simple truncation to maximum amount
	public Vector3 truncate(Vector3 v, float max) {
		if (v.magnitude > max) {
			v = v.normalized * max;
		}
		return v;
	}

	//These function are all exposed to other behaviours to calculate important values and vectors
	public Vector3 GetVehiclePosition () {
		return transform.position;
	}

	public Vector3 GetCurrentForward() {
		return transform.TransformDirection (vehicleForward);
	}
	/// <summary>
	/// Gives an immediate velocity along the current facing, e.g. 20% of max speed by default.
	/// </summary>
	public void JumpstartInCurrentRotation(float startPercent = 0.2f) {
		velocity = transform.TransformDirection (vehicleForward).normalized*max_velocity*startPercent;
	}

	public void Jumpstart(Vector3 directionToFace, float startPercent) {
		transform.rotation = Quaternion.FromToRotation (vehicleForward, directionToFace);
		velocity = transform.TransformDirection (vehicleForward).normalized*max_velocity*startPercent;
	}
}
