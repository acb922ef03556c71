using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Script for Strikecraft Bullet
/// </summary>
[NetworkSettingsAttribute(channel = 3, sendInterval = 0.2f)]
public class StrikecraftBullet : NetworkBehaviour
{
    [SyncVar]
    public int faction;
    public float damage;
    private bool fired = false;

    //bullet range and starting position are so that the bullet stops moving after reaching its targeted range
    private float range = 0.0f; 
    private Vector3 startPos = Vector3.zero;

    //after some point, destroy the object, even if no collision has occured
    private float lifeTime = 0.0f;
    private bool initialized = false;
    /// <summary>
    /// Make sure this is called (server only)
    /// </summary>
    public void Init(int faction, float range, float lifeTime)
    {
        fired = false;
        this.faction = faction;
        this.range = range;
        startPos = transform.position;
        this.lifeTime = lifeTime;
        initialized = true;
        // Clients get the side tint and trail reset only through this call, so a pooled bullet
        // reused without Init keeps its previous look.
        RpcCleanupAppearance(faction);
    }

    [ClientRpc]
    void RpcCleanupAppearance(int faction)
    {
        GetComponentInChildren<SpriteRenderer>(true).color = FactionManager.instance.GetFactionColor(faction);
        if (GetComponentInChildren<TrailRenderer>(true) != null)
        {
            StartCoroutine(ToggleTrailRenderer());
        }
    }

    /// <summary>
    /// Range management - once out of range, disable (to be put back in the pool)
    /// </summary>
    void Update()
    {
        //Only do this on the server!
        if (!isServer)
        {
            return;
        }

        // Distance is measured from startPos, which Init sets from the spawn position, so Init
        // must run after the bullet is placed.
        if (Vector3.Distance(startPos, transform.position) > this.range)
        {
            GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
        }
        // The range check does not return, so a bullet past its range and expired in the same
        // frame calls SetObjectInactive twice.
        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0.0f)
        {
            GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        //Only do this on the server!
        if (!isServer)
        {
            return;
        }

        // fired stops a second target taking damage when several triggers arrive before the pool
        // deactivates the bullet.
        if (fired || !initialized)
        {
            return;
        }

        IStrikeDamageable target = other.gameObject.GetComponent<IStrikeDamageable>();

        if (other.GetComponent<Rocket>())
        {
            Debug.Log("hit rocket");
        }
        //can damage anything with IStrikeDamageable
        if (target != null && target.GetFaction() != faction)
        {
            target.TakeDamage(damage);
            fired = true;
            GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
        }
        else if (target == null)
        {
            GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
        }
    }

    /// <summary>
    /// Unlike the trigger handler, this runs on clients too and has no side or initialized check.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
    }

    //decreases time passed by trail so it doesn't ignore the bullet being placed in new position
    private IEnumerator ToggleTrailRenderer()
    {
        float baseTime = GetComponentInChildren<TrailRenderer>(true).time;
        GetComponentInChildren<TrailRenderer>(true).time = 0.0f;
        yield return new WaitForSeconds(0.1f);
        // Restoring the saved time after 0.1s gives back full trail length once the jump from the
        // old pooled position is no longer drawn.
        GetComponentInChildren<TrailRenderer>(true).time = baseTime;
    }
}
