/*
 * Reuses objects by prefab name. Spawn methods take an inactive object from that name's queue when
 * one exists, and otherwise instantiate and tag the new object with the prefab name. Objects come
 * back through AddToPool, usually from their own cleanup code, and CleanPool destroys every queued
 * object. Networked variants call NetworkServer.Spawn only for new objects; reused ones are
 * reactivated through NHNetworkedPoolObject. Projectile variants also reset faction, range and
 * lifetime on both paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PoolManager : NetworkBehaviour{
	public static PoolManager instance;
	/// <summary>
	/// All objects sharing a prefab name share one queue, and each queued object is inactive.
	/// </summary>
	Dictionary<string, Queue<GameObject>> pool = new Dictionary<string, Queue<GameObject>>();
	void Awake(){
		Debug.Log("pool manager set up");
		// Whichever PoolManager wakes last becomes the shared instance.
		instance = this;
	}
	public GameObject SpawnNetworkPrefab(GameObject prefab, Vector3 position, Quaternion rotation){
		// Keys exist only after AddToPool, so the first spawns of any prefab always instantiate.
		if (!pool.ContainsKey(prefab.name) || pool[prefab.name].Count == 0){// if no pools.add new
			GameObject newThing = Instantiate(prefab, position, rotation);
			// The prefab name lets the object return to this same queue later.
			newThing.AddComponent<NHNetworkedPoolObject>().Init(prefab.name);
			NetworkServer.Spawn(newThing);
			return newThing;
		}
		// Peek and Dequeue reach the same head object, so it is set up in place and then removed.
		pool[prefab.name].Peek().transform.position = position;
		pool[prefab.name].Peek().transform.rotation = rotation;
		pool[prefab.name].Peek().GetComponent<NHNetworkedPoolObject>().SetObjectActive(position,rotation);
		return pool[prefab.name].Dequeue();
	}
	public GameObject SpawnPrefab(GameObject prefab, Vector3 position, Quaternion rotation){
		if (!pool.ContainsKey(prefab.name) || pool[prefab.name].Count == 0){// if no pools.add new
			GameObject newThing = Instantiate(prefab, position, rotation);
			// PoolAfterDelay wins when both components exist; an object with neither is returned
			// with no id.
			if (newThing.GetComponent<PoolAfterDelay>()){
				newThing.GetComponent<PoolAfterDelay>().SetId(prefab.name);
			}
			else if (newThing.GetComponent<PoolObject>()){
				newThing.GetComponent<PoolObject>().Init(prefab.name);
			}
			return newThing;
		}
		pool[prefab.name].Peek().transform.position = position;
		pool[prefab.name].Peek().transform.rotation = rotation;
		// Local objects are reactivated directly, with no network call.
		pool[prefab.name].Peek().gameObject.SetActive(true);
		return pool[prefab.name].Dequeue();
	}
	/// <summary>
	/// A null weaponComponent gives unlimited range (float.MaxValue). Reused projectiles also get
	/// RpcSetupClient with the faction, which new ones do not.
	/// </summary>
	public GameObject SpawnProjectile(GameObject prefab, Vector3 position, Quaternion rotation, int faction, WeaponComponent weaponComponent){
		if (!pool.ContainsKey(prefab.name) || pool[prefab.name].Count == 0){// if no pools.add new
			GameObject newThing = Instantiate(prefab, position, rotation);
			newThing.GetComponent<ProjectileController>().InitFactionAndLayer(faction);
			newThing.GetComponent<ProjectileController>().Init(weaponComponent != null ? weaponComponent.range : float.MaxValue,weaponComponent);
			newThing.GetComponent<NHNetworkedPoolObject>().Init(prefab.name);
			NetworkServer.Spawn(newThing);
			return newThing;
		}
		// Faction is reapplied before activation; Init runs after activation and sets range from
		// the weapon.
		pool[prefab.name].Peek().GetComponent<ProjectileController>().InitFactionAndLayer(faction);
		pool[prefab.name].Peek().GetComponent<ProjectileController>().RpcSetupClient(faction);
		pool[prefab.name].Peek().GetComponent<NHNetworkedPoolObject>().SetObjectActive(position,rotation);
		pool[prefab.name].Peek().GetComponent<ProjectileController>().Init(weaponComponent != null ? weaponComponent.range : float.MaxValue,weaponComponent);
		return pool[prefab.name].Dequeue();
	}
	public GameObject SpawnStrikecraftProjectile(GameObject prefab, Vector3 position, Quaternion rotation, int faction, float range, float lifeTime){
		if (!pool.ContainsKey(prefab.name) || pool[prefab.name].Count == 0){// if no pools.add new
			GameObject newThing = Instantiate(prefab, position, rotation);
			newThing.GetComponent<StrikecraftBullet>().Init(faction, range, lifeTime);
			newThing.GetComponent<NHNetworkedPoolObject>().Init(prefab.name);
			NetworkServer.Spawn(newThing);
			return newThing;
		}
		// Transform and bullet state are set before SetObjectActive reactivates it.
		pool[prefab.name].Peek().transform.position = position;
		pool[prefab.name].Peek().transform.rotation = rotation;
		pool[prefab.name].Peek().GetComponent<StrikecraftBullet>().Init(faction, range, lifeTime);
		pool[prefab.name].Peek().GetComponent<NHNetworkedPoolObject>().SetObjectActive(position,rotation);
		return pool[prefab.name].Dequeue();
	}
	public void AddToPool(GameObject poolObject, string id){
		// Null objects and null or empty ids are logged and dropped, so nothing is queued.
		if (poolObject == null){
			Debug.Log("somehow added to pool while null: "+id);
			return;
		}
		if (id == null || id == String.Empty){
			Debug.Log("somehow added to pool with no id: "+poolObject.name);
			return;
		}
		// A queue is created the first time an id is returned.
		if (!pool.ContainsKey(id)){
			pool.Add(id,new Queue<GameObject>());
		}
		pool[id].Enqueue(poolObject);
	}
	public void CleanPool(){
		foreach (var queue in pool.Values){
			// ToArray takes a snapshot, and Clear then removes every key, so later spawns
			// instantiate again.
			foreach (var item in queue.ToArray()){
				Destroy(item);
			}
		}
		pool.Clear();
	}
}
