/*
 * Logs the world point of the raycast hit passed to ArcReactorTouch.
 */
using UnityEngine;

public class ArcReactorDemo_touchTest : MonoBehaviour {
	
	void ArcReactorTouch(ArcReactorHitInfo hitInfo){
		print(hitInfo.raycastHit.point);
	}
}
