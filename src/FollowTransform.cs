/*
 * Copies a target's position onto this object on Init, on enable and every frame, and does nothing
 * while no target is set. Rotation and scale are left untouched.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour {

    Transform target;

	public void Init (Transform target) {
        this.target = target;
        if (target != null) {
            this.transform.position = target.transform.position;
        }
    }

    void OnEnable()
    {
        if (target != null) {
            this.transform.position = target.transform.position;
        }
    }

	// Update is called once per frame
	void Update () {
        if (target != null) {
            this.transform.position = target.transform.position;
        }
	}
}
