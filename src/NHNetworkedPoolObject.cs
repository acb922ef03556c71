using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The networked twin of PoolObject: a pooled object that every peer switches on and off. Going
/// inactive disables its behaviours, colliders and renderers and hides its children, then hands
/// it back to PoolManager under its pool id; going active restores what it disabled.
/// </summary>
public class NHNetworkedPoolObject : NetworkBehaviour {

	public string poolId { get; private set; }

	[SyncVar]
	public bool isObjectActive = true;

	private List<Behaviour> disabledBehaviours = new List<Behaviour>();
	private List<Renderer> disabledRenderers = new List<Renderer>();
	private List<GameObject> hiddenChildren = new List<GameObject>();

	public void Init(string newId) {
		poolId = newId;
		isObjectActive = true;
	}

	public void SetObjectActive(Vector3 position, Quaternion rotation) {
		if (isServer) {
			isObjectActive = true;
		}
		RpcSetObjectActive(position, rotation);
	}

	[ClientRpc]
	void RpcSetObjectActive(Vector3 position, Quaternion rotation) {
		transform.position = position;
		transform.rotation = rotation;
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		for (int i = 0; i < disabledBehaviours.Count; i++) {
			if (disabledBehaviours[i] != null) {
				disabledBehaviours[i].enabled = true;
			}
		}
		for (int i = 0; i < disabledRenderers.Count; i++) {
			if (disabledRenderers[i] != null) {
				disabledRenderers[i].enabled = true;
			}
		}
		for (int i = 0; i < hiddenChildren.Count; i++) {
			if (hiddenChildren[i] != null) {
				hiddenChildren[i].SetActive(true);
			}
		}
		disabledBehaviours.Clear();
		disabledRenderers.Clear();
		hiddenChildren.Clear();
	}

	/// <summary>
	/// Only the first call after activation returns the object to the pool, so a projectile that
	/// ends twice in a frame is not queued twice.
	/// </summary>
	public void SetObjectInactive() {
		if (this == null || !isObjectActive) {
			return;
		}
		if (isServer) {
			isObjectActive = false;
			PoolManager.instance.AddToPool(gameObject, poolId);
		}
		RpcSetObjectInactive();
	}

	[ClientRpc]
	void RpcSetObjectInactive() {
		// Colliders are behaviours too, so they are switched off here as well.
		foreach (Behaviour behaviour in GetComponents<Behaviour>()) {
			if (behaviour != this && !(behaviour is NetworkIdentity) && behaviour.enabled) {
				behaviour.enabled = false;
				disabledBehaviours.Add(behaviour);
			}
		}
		foreach (Renderer renderer in GetComponents<Renderer>()) {
			if (renderer.enabled) {
				renderer.enabled = false;
				disabledRenderers.Add(renderer);
			}
		}
		for (int i = 0; i < transform.childCount; i++) {
			GameObject child = transform.GetChild(i).gameObject;
			if (child.activeSelf) {
				child.SetActive(false);
				hiddenChildren.Add(child);
			}
		}
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if (body != null) {
			body.velocity = Vector2.zero;
		}
	}
}
