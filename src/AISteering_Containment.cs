/*
 * Keeps the vehicle inside the box described by an AISteering_ContainmentArea. Each frame it
 * predicts the position predictionTime seconds ahead, converts it into the area's local space and
 * compares it per axis with the box corners. Every axis that falls outside contributes a unit push
 * back inward. The summed push is normalised and goes to priorityForce or currentForce.
 */
using UnityEngine;

[RequireComponent (typeof (AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Containment")]
public class AISteering_Containment : MonoBehaviour {


	public AISteering_ContainmentArea area;


	[Range(0f,1f)]
	public float weighting = 1f;


	public float containmentForce;


	public float predictionTime;


	public bool priority = true;


	AISteering_Vehicle vehicle;


	Vector3 localSpaceFuturePosition;


	Vector3 force;


	void Start() {
		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));

	}

	void Update () {

		// Local space lets a rotated or scaled area be tested with plain per-axis comparisons.
		localSpaceFuturePosition = area.transform.InverseTransformPoint(transform.position + vehicle.velocity * predictionTime);

		Vector3 acc = Vector3.zero;

		if(localSpaceFuturePosition.x > area.localSpace_top_right_front.x) {

			acc += new Vector3(-1f, 0f, 0f);

		}else if(localSpaceFuturePosition.x < area.localSpace_bottom_left_back.x) {

			acc += new Vector3(1f, 0f, 0f);

		}

		if(localSpaceFuturePosition.y > area.localSpace_top_right_front.y) {

			acc += new Vector3(0f, -1f, 0f);
	
		}else if(localSpaceFuturePosition.y < area.localSpace_bottom_left_back.y) {

			acc += new Vector3(0f, 1f, 0f);

		}
		if(localSpaceFuturePosition.z > area.localSpace_top_right_front.z) {

			acc += new Vector3(0f, 0f, -1f);
			
		}else if(localSpaceFuturePosition.z < area.localSpace_bottom_left_back.z) {

			acc += new Vector3(0f, 0f, 1f);
			
		}

		// Example: beyond both the top x and top y bounds, acc is (-1,-1,0), which normalises to
		// about (-0.71,-0.71,0); inside the box acc stays zero and so does the added force.
		if(priority) {
			vehicle.priorityForce += acc.normalized * containmentForce * weighting;
		}else {
			vehicle.currentForce += acc.normalized * containmentForce * weighting;
		}
	}
}
