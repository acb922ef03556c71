using UnityEngine;

public class ArcReactorDemo_FollowCamera : MonoBehaviour {

	public Transform followTransform;
	Camera camera;

	public Rect rect = new Rect(0.01f, 0.01f, 0.4f, 0.4f);

	// Use this for initialization
	void Start () {
		// Confines the camera to a viewport rect; the default covers the bottom-left 40% by 40% of
		// the screen.
		camera = GetComponent<Camera>();
		camera.rect = rect;
	}
	
	// Update is called once per frame
	void LateUpdate () {
	
		transform.LookAt(followTransform.position);
	}
}
