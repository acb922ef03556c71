/*
 * Moves the object around center on a horizontal circle of radius, at angularSpeed degrees per
 * second, keeping its height and facing center. At angle 0 it sits radius along z from center.
 */
using UnityEngine;

public class ArcReactorDemoOrbitSphere : MonoBehaviour {

	public Vector3 center;
	public float radius;
	public float angularSpeed;
	float currentAngle;

	// Update is called once per frame
	void Update () {
	
		currentAngle +=angularSpeed*Time.deltaTime;
		if(currentAngle>360)currentAngle-=360;
		if(currentAngle<0)currentAngle+=360;
		transform.position = new Vector3(center.x + Mathf.Sin(currentAngle*Mathf.Deg2Rad)*radius, transform.position.y, center.z+ Mathf.Cos(currentAngle*Mathf.Deg2Rad)*radius);
		transform.LookAt(center);
	
	}
}
