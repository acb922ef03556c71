/*
 * On the server, once per second, picks a steering mode for a strikecraft by setting weights on
 * its path-follow, pursuit and evade behaviours; clients disable the shared vehicle. Returning to
 * base or an empty path pursues the carrier bay, no target follows the path, and a target is
 * pursued until closer than rangeToPullOut, then evaded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

[NetworkSettings(channel = 3, sendInterval = 0.2f)]
public class StrikecraftPathfinder : NetworkBehaviour {

	private Strikecraft craft;
	private AISteering_Avoid avoid;
	private AISteering_PathFollow pathFollow;
	private AISteering_Pursuit pursuit;
	private AISteering_Evade evade;
	private AISteering_Vehicle vehicle;

	/// <summary>
	/// Distance in world units below which an engaged craft switches from pursuit to evade.
	/// </summary>
	public float rangeToPullOut = 0.5f;

	//called on every instance
	private void Awake() {
		craft = GetComponent<Strikecraft> ();
		avoid = GetComponent<AISteering_Avoid> ();
		pathFollow = GetComponent<AISteering_PathFollow> ();
		pursuit = GetComponent<AISteering_Pursuit> ();
		evade = GetComponent<AISteering_Evade> ();
		vehicle = GetComponent<AISteering_Vehicle> ();
	}


	//steering runs on the server only
	private void Start() {
		if (isServer)
			StartCoroutine (HandleSteering ());
		else {
			vehicle.enabled = false;
		}
	}

	public void ResetPath() {
		pathFollow.ResetFollow ();
	}

	public Vector3 GetForward() {
		return vehicle.GetCurrentForward ();
	}

	private IEnumerator HandleSteering() {
		while (true) {
			//see if the strikecraft needs to just go to base
			if (craft.target != null && !craft.returningToBase) {
				pursuit.target = craft.target.transform;
				evade.target = craft.target.transform;
			}

			// This branch reads craft.carrierBay, so a craft with an empty path needs its carrier
			// set.
			if ((craft.returningToBase || pathFollow.path.pathNodes.Length == 0)) {
				pathFollow.weighting = 0;
				pursuit.weighting = 1;
				evade.weighting = 0;

				pursuit.target = craft.carrierBay.transform;

			} else if (craft.target == null) {
				//nothing to pursue, so follow path to homeworlds
				pathFollow.weighting = 1;
				pursuit.weighting = 0;
				evade.weighting = 0;
				pursuit.target = null;
				evade.target = null;
			} else {
				//found something to pursue, go after it
				if (Vector3.Distance (craft.target.transform.position, transform.position) < rangeToPullOut) {
					//too close, get out of there
					pathFollow.weighting = 0;
					pursuit.weighting = 0;
					evade.weighting = 1;
				} else {
					pathFollow.weighting = 0;
					pursuit.weighting = 1;
					evade.weighting = 0;
				}
			}
			// Weights change only once a second, so a craft can stay inside rangeToPullOut for up
			// to a second before evading.
			yield return new WaitForSeconds (1);
		}
	}

	public Vector3 GetNextNode() {
		// With no path nodes the craft's own position is returned, giving callers a zero offset.
		if (pathFollow.path.pathNodes.Length == 0) {
			return transform.position;
		} else {
			return pathFollow.GetNextNode ();
		}
	}
}
