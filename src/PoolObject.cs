/*
 * Pooled effect that restarts its child particle systems on each enable and, on Cleanup, returns
 * itself to PoolManager under its id and deactivates.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour{
	public string poolId {get; private set;}
	ParticleSystem[] particles;
	void OnEnable(){
		if (particles == null){
			// Child particle systems are looked up once and cached for later reuses.
			particles = GetComponentsInChildren<ParticleSystem>();
		}
		for (int i = 0; i < particles.Length; i++){
			particles[i].Play();
		}
	}
	public void Init(string newId){
		poolId = newId;
	}
	public void Cleanup(){
		if (this != null && gameObject != null){
			PoolManager.instance.AddToPool(gameObject, poolId);
			gameObject.SetActive(false);
		}
	}
}
