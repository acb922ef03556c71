/*
 * Plays a ship's dissolve-and-explode death. Awake adds a randomly seeded dissolve effect and
 * spawns a pooled explosion up to one unit from the ship on X and Y. Update then drives the
 * dissolve and destroys the object after DEATH_TIMER seconds, and the object is also destroyed
 * early when the client game ends.
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour {

    public const float DEATH_TIMER = 2f;

    float timePassed;

    _2dxFX_DestroyedFX destroyedFX;

	// Use this for initialization
	void Awake () {
        GameStateManager.OnGameClientEnd += Cleanup;

        destroyedFX = gameObject.AddComponent<_2dxFX_DestroyedFX>();
        destroyedFX.Seed = Random.value;
        destroyedFX.Destroyed = 0;

        PoolManager.instance.SpawnPrefab(ShipConfig.instance.deathExplosionPrefab, transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)), Quaternion.identity);
    }

    void OnDestroy()
    {
        GameStateManager.OnGameClientEnd -= Cleanup;
    }

    void Cleanup()
    {
        Destroy(gameObject);
    }

	// Update is called once per frame
	void Update () {
        timePassed += Time.deltaTime;

        if (timePassed >= DEATH_TIMER) {
            Destroy(gameObject);
        } else {
            // For example, 0.5 s into the 2 s timer gives a Destroyed value of 0.25.
            destroyedFX.Destroyed = timePassed / DEATH_TIMER;
        }
	}
}
