// Stand-in for ArcReactor's launcher: casts a ray along its forward direction, tells what it hits with the
// "ArcReactorTouch" message and shows an arc to the end of the ray; nothing is drawn. Written for this project's
// headless build.
using UnityEngine;

public class ArcReactor_Launcher : MonoBehaviour
{
	// Shown from the launcher to the end of each ray, then destroyed after its lifetime; may be left empty.
	public ArcReactor_Arc arcPrefab;
	public float distance = 100;
	public LayerMask layers = Physics.DefaultRaycastLayers;

	// What the last launched ray did: where it ended, and what it hit (null when it hit nothing).
	public Vector3 lastRayEnd { get; private set; }
	public ArcReactorHitInfo lastHit { get; private set; }
	public ArcReactor_Arc lastArc { get; private set; }

	public void LaunchRay()
	{
		Vector3 start = transform.position;
		Vector3 direction = transform.forward;
		RaycastHit hit;
		if (Physics.Raycast(new Ray(start, direction), out hit, distance, layers))
		{
			lastRayEnd = hit.point;
			lastHit = new ArcReactorHitInfo { raycastHit = hit };
		}
		else
		{
			lastRayEnd = start + direction.normalized * distance;
			lastHit = null;
		}

		if (arcPrefab != null)
		{
			lastArc = Instantiate(arcPrefab, start, transform.rotation);
			lastArc.shapeTransforms = null;
			lastArc.shapePoints = new[] { start, lastRayEnd };
			Destroy(lastArc.gameObject, lastArc.lifetime);
		}

		if (lastHit != null)
			hit.collider.gameObject.SendMessage("ArcReactorTouch", lastHit, SendMessageOptions.DontRequireReceiver);
	}
}
