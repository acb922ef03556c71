/*
 * Moves the vehicle to its slot in an AISteering_DynamicFormation. Joining through
 * SetFormationLeader calls EnterFormation, whose returned slot index is kept in formationIndex.
 * Each frame Update fetches that slot's point and applies an arrive-style force that slows inside
 * arrivalDistance. LeaveFormation and OnDestroy hand the slot back, and -1 means no slot is held.
 */
using UnityEngine;

[AddComponentMenu("AISteering/Behaviours/Group/Follow Dynamic Formation")]
[RequireComponent(typeof(AISteering_Vehicle))]
public class AISteering_FollowDynamicFormation : MonoBehaviour {


	public AISteering_DynamicFormation formation;


	[Range(0f,1f)]
	public float weighting = 1f;


	public float arrivalDistance = 0.2f;


	Vector3 targetP;
	Vector3 position;


	float distance;


	Vector3 d_velocity;


	AISteering_Vehicle vehicle;


	/// <summary>
	/// Set only through SetFormationLeader and reset by LeaveFormation, so it is hidden from the
	/// Inspector.
	/// </summary>
	[HideInInspector]
	public int formationIndex = -1;


	void Start()
	{
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


	}

	void Update () {
	

		if(formation != null && formationIndex != -1) {


			targetP = formation.GetFormationPoint(formationIndex);


			position = Vector3.Scale(transform.position, vehicle.fixingVector);

			distance = Vector3.Distance(targetP, position);

			d_velocity = (targetP - position).normalized * vehicle.max_velocity;

			// Example: max_velocity 4 and arrivalDistance 0.2 give a vehicle 0.1 away a desired
			// speed of 4 × 0.1 / 0.2 = 2, which falls to zero at the slot.
			if(distance < arrivalDistance) {
				d_velocity = d_velocity * distance / arrivalDistance;
			}

			vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;

		}

	}


	public void LeaveFormation () {
		if(formationIndex != -1 && formation != null) {
			
			
			formation.LeaveFormation(this);
			
			formationIndex = -1;
		}
	}


	/// <summary>
	/// The old formation is left first, so a slot held there is freed.
	/// </summary>
	public void SetFormationLeader(GameObject leader) {

		LeaveFormation();

		formation = null;

		formation = leader.GetComponent<AISteering_DynamicFormation>();

		// Here formation is null, so Update adds no force until a valid leader is set.
		if(formation == null) {
			Debug.LogError("The GameObject passed to " + gameObject.name + " as a formation does not have the" +
			               "AISteering_DynamicFormation.cs script attached");
			return;
		}


		formationIndex = formation.EnterFormation(this);
	}


	/// <summary>
	/// Takes the formation component directly; the old slot is released first, as in the GameObject
	/// overload.
	/// </summary>
	public void SetFormationLeader(AISteering_DynamicFormation newFormation) {

		LeaveFormation();

		formation = newFormation;


		formationIndex = formation.EnterFormation(this);
	}


	/// <summary>
	/// Hands the slot back on destruction so the formation can drop this follower.
	/// </summary>
	void OnDestroy() {
		if(formationIndex != -1 && formation != null) {


			formation.LeaveFormation(this);
			
			
		}
	}

}
