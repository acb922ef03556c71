/*
 * Spawns prefab from the pool at this object's position when it is disabled, but only while a game
 * is in progress.
 */
using UnityEngine;

public class SpawnPoolPrefabOnDisable : MonoBehaviour {
    public GameObject prefab;

    void OnDisable()
    {
        if (prefab != null && GameStateManager.instance != null && GameStateManager.instance.gameInProgress) {
            PoolManager.instance.SpawnPrefab(prefab, transform.position, prefab.transform.rotation);
        }
    }
}
