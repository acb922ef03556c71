using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("AISteering/Vision")]
public class AISteering_Vision : MonoBehaviour {

	//Range in which the gameObject detects nearby objects for group calculations with the SAME LAYER
	//Adjust to allow for different field size - use frustrum if necessary
	//Default range in angles if 360, calculation below allows for simple edit
	[Range(0,360)]
	public float visionAngle = 270;
	public float visionDistance = 2f;

	public bool use2D = true;

	//List containing all vehicles nearby, updated every calculation tick
	private List<AISteering_Vehicle> neighbourList;

	//Only detects objects in the same layer
	private LayerMask layer;

	//Main angle calculation
	private float sinVisionAngle;

	//Access to neighbourList from other classes
	public List<AISteering_Vehicle> Neighbours {
		get {
			return neighbourList;
		}
	}

	public float updateTime = 0.2f;

	//Check if this object is controllable and start neighbour update in a coroutine
	void Start () {
		neighbourList = new List<AISteering_Vehicle> ();
		// Maps the angle to a dot-product threshold, e.g. 270 gives -0.5 and 360 gives -1, which
		// accepts everything.
		sinVisionAngle = 1f - 2f * (visionAngle / 360f);
		// Bitmask of this object's own layer, so only agents on that layer are found.
		layer = 1<<gameObject.layer;
		StartCoroutine (UpdateNeighbours ());
	}

	//While this object exists - find neighbours, then wait for a set time each update
	IEnumerator UpdateNeighbours() {
		// The loop ends once the object is deactivated, and is not restarted when it comes back.
		while (gameObject.activeSelf) {
			if (use2D) {
				GetNeighbours2D ();
			} else {
				GetNeighbours3D ();
			}		
			yield return new WaitForSeconds (updateTime);
		}
	}

	private void GetNeighbours3D() {
		//Empty list of neighbours each time to repopulate it
		//Changed to OverlapSphere check instead of physics collider - more efficient to recheck for now
		Collider[] neighbourColliders = Physics.OverlapSphere(transform.position, visionDistance, layer);
		neighbourList.Clear ();
		for(int i = 0; i < neighbourColliders.Length; i++) {
			TestNeighbour(neighbourColliders[i].gameObject);
		}
	}

	private void GetNeighbours2D() {
		Collider2D[] neighbourColliders = Physics2D.OverlapCircleAll(transform.position, visionDistance, layer);
		neighbourList.Clear ();
		for(int i = 0; i < neighbourColliders.Length; i++) {
			TestNeighbour(neighbourColliders[i].gameObject);
		}
	}

	//If we haven't already considered this gameObject, add it to the neighbours list
	//Otherwise log an error - all objects in that layer need to use AISteering scripts
	private void TestNeighbour(GameObject gObject) {
		if (gObject == gameObject) {
			return;
		}
		AISteering_Vehicle potentialVehicle = gObject.GetComponent<AISteering_Vehicle>();
		if (potentialVehicle == null) {
			Debug.Log("Vision found gameobject without AISteering_Vehicle Script\nEnsure all objects in layer" + gameObject.layer + " have AI_Steering");
			return;
		}
		if (gObject != gameObject) {
			//Make calculation (Dot) of acos value of visionAngle/2(i.e. all in front)
			//Top is the desired value to pass into the checking algorithm, so swap forms to sin
			if (Vector3.Dot(GetComponent<AISteering_Vehicle>().GetCurrentForward(), (gObject.transform.position - transform.position).normalized) > sinVisionAngle) {
				neighbourList.Add (potentialVehicle);
			}
		}
	}
}
