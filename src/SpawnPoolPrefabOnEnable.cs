/*
 * Spawns prefab from the pool at this object's position on each enable, using the prefab's own
 * rotation, and can make the spawned instance follow this object.
 */
using UnityEngine;

public class SpawnPoolPrefabOnEnable : MonoBehaviour {
    public GameObject prefab;
    public bool followOnEnable;

    void OnEnable()
    {
        if (prefab != null) {
            GameObject instance = PoolManager.instance.SpawnPrefab(prefab, transform.position, prefab.transform.rotation);
            if (followOnEnable && instance.GetComponent<FollowTransform>() != null) {
                instance.GetComponent<FollowTransform>().Init(transform);
            }
        }
    }
}
