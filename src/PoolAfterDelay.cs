/*
 * Counts down timeToLive from each enable and hands the object back through its PoolObject once it
 * reaches zero.
 */
using UnityEngine;

public class PoolAfterDelay : MonoBehaviour {
	public float timeToLive;
	private float currentTime;
	private PoolObject poolObject; 

	void OnEnable() {
		currentTime = timeToLive;
	}

	void Update () {
		currentTime = currentTime - Time.deltaTime;
		if (currentTime <= 0) {
			poolObject.Cleanup();
		}
	}

	/// <summary>
	/// Update relies on the PoolObject found or added here.
	/// </summary>
	public void SetId(string newId) {
		if (poolObject == null) {
			poolObject = GetComponent<PoolObject>();
			if (poolObject == null) {
				poolObject = gameObject.AddComponent<PoolObject>();
			}
		}
		poolObject.Init(newId);
	}
}
