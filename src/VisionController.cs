/*
 * Caches the world positions of this object and its direct children as vision points, refreshing
 * them at most once per frame time. CanSee is true only when a 2D raycast from the start point to
 * every point hits nothing on the LOS-blocking layers.
 */
using UnityEngine;

public class VisionController : MonoBehaviour {
    Transform[] transforms;
    Vector3[] points;
    float lastTime = 0;

    private void Awake() {
        // Children are counted once in Awake, so ones added later are not tracked.
        transforms = new Transform[transform.childCount + 1];
        points = new Vector3[transforms.Length];
		for (int i = 0; i < transforms.Length - 1; i++) {
            transforms[i] = transform.GetChild(i);
        }
        transforms[transforms.Length - 1] = transform;
        UpdatePoints();
    }

    private void UpdatePoints() {
        if (lastTime == Time.time) {
            return;
        }
		// The cache is kept by the time it was filled at, which the test above compares.
		lastTime = Time.time;
		for (int i = 0; i < points.Length; i++) {
			points[i] = transforms[i].position;
		}
	}

    public Vector3[] GetVisionPoints() {
        UpdatePoints();
        return points;
    }

	public bool CanSee(Vector3 startPoint) {
		UpdatePoints();
		for (int i = 0; i < points.Length; i++) {
			var hit = Physics2D.Raycast(startPoint, points[i] - startPoint, Vector3.Distance(points[i], startPoint), LayerConfig.instance.losBlockingLayers);
			if (hit.collider != null) {
				return false;
			}
		}
		return true;
	}
}
