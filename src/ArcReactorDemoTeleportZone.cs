/*
 * Moves any collider entering this trigger to the world position teleportTo.
 */
using UnityEngine;

public class ArcReactorDemoTeleportZone : MonoBehaviour {

	public Vector3 teleportTo;
	
	private void OnTriggerEnter(Collider other) {
		other.transform.position = teleportTo;
	}
}
