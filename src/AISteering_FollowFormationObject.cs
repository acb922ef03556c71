/*
 * Drives the vehicle toward a Transform handed out by an AISteering_FormationObject. Start, or
 * EnterFormation later, asks the formation for that point. Update steers toward the point's
 * fixingVector-scaled position with an arrive-style force that slows within slowingDistance.
 * LeaveFormation drops the formation and the point, LeaveFormationPoint drops only the point, and
 * ResetFormationPosition swaps the point directly.
 */
using UnityEngine;

[AddComponentMenu("AISteering/Behaviours/Group/Follow Formation Object")]
[RequireComponent(typeof(AISteering_Vehicle))]
public class AISteering_FollowFormationObject : MonoBehaviour {


	public AISteering_FormationObject formation;


	[Range(0f,1f)]
	public float weighting = 1f;
	
	
	public float slowingDistance = 0.5f;


	Transform formationPoint;

	Vector3 position;


	float distance;


	Vector3 d_velocity;


	AISteering_Vehicle vehicle;


	void Start()
	{
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


		// formation must be assigned before Start runs; otherwise an error is logged and
		// formationPoint stays null, so Update adds nothing until EnterFormation succeeds.
		if(formation != null) {

			formationPoint = formation.EnterFormation(this);
			
		}else {
			
			Debug.LogError(gameObject.name + 
			               " tried to enter formation without having\n a formation to join\nTry setting variable 'formation' first");
		}
	}

	void Update () {
		if(formationPoint != null) {
			
			Vector3 targetP = Vector3.Scale (formationPoint.position, vehicle.fixingVector);
			
			position = Vector3.Scale(transform.position, vehicle.fixingVector);
			
			distance = Vector3.Distance(targetP, position);
			
			d_velocity = (targetP - position).normalized * vehicle.max_velocity;
			
			if(distance < slowingDistance) {
				// Example: with slowingDistance 0.5 and max_velocity 3, a vehicle 0.25 away gets a
				// desired speed of 1.5.
				d_velocity = d_velocity * distance / slowingDistance;
			}
			
			vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;
		}
	}



	public void EnterFormation () {

		if(formation != null) {
			formationPoint = formation.EnterFormation(this);


		}else {

			Debug.LogError(gameObject.name + 
			               " tried to enter formation without having\n a formation to join\nTry setting variable 'formation' first");
		}
	}



	/// <summary>
	/// Clears both references, so rejoining needs formation assigned again before EnterFormation is
	/// called.
	/// </summary>
	void LeaveFormation () {
		if(formation != null) {


			formation.LeaveFormation(this);
			
			formation = null;
			
			formationPoint = null;

		}else {
			
			Debug.LogError(gameObject.name + 
			               " tried to leave formation without having\n a formation to leave\nTry setting variable 'formation' first");
		}
	}



	/// <summary>
	/// Keeps the formation reference, so a later EnterFormation can rejoin the same formation.
	/// </summary>
	void LeaveFormationPoint () {
		if(formation != null) {
			
			
			formation.LeaveFormation(this);
			
			
			formationPoint = null;
			
		}else {
			
			Debug.LogError(gameObject.name + 
			               " tried to leave formation without having\n a formation to leave\nTry setting variable 'formation' first");
		}
	}


	/// <summary>
	/// Replaces the followed point without telling the formation.
	/// </summary>
	public void ResetFormationPosition(Transform newFormationPoint) {

		formationPoint = newFormationPoint;
	}


}
