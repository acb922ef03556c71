using UnityEngine;

/// <summary>
/// Destroys its object once timeToLive seconds have passed; the destroying twin of PoolAfterDelay.
/// </summary>
public class DestroyAfterDelay : MonoBehaviour {
	public float timeToLive;
	private float timePassed;

	void Update() {
		// Counting up lets timeToLive be set right after AddComponent.
		timePassed += Time.deltaTime;
		if (timePassed >= timeToLive) {
			Destroy(gameObject);
		}
	}
}
