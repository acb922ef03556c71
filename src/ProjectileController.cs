/*
 * Base class for networked projectiles. The server runs lifetime, range, collision and explosion
 * logic, while every instance updates its appearance each frame. Init records the range, the
 * firing weapon, the start position and a damage modifier. The faction reaches the server through
 * InitFactionAndLayer and reaches clients through RpcSetupClient, and both paths end in
 * SetupForFaction, which assigns appearance and a per-faction layer. Explode shows the visual on
 * clients by RPC, applies damage through the prefab's Explosion component, then deactivates the
 * object. Subclasses fill in the empty hooks.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 3, sendInterval = 0.2f)]
public class ProjectileController : NetworkBehaviour
{
    public enum Type
    {
        Laser,
        Mass,
        Rocket,
        Heal,
        EM,
        Carrier
    }

    [SyncVar]
    public int faction;
    public float damage;
    public float lifetime;
    public GameObject explosionPrefab;
    public GameObject collisionPrefab;

    /// <summary>
    /// Set by Explode. Subclasses check it so that later collisions do nothing.
    /// </summary>
    protected bool exploded;
    protected float range;
    protected float currentLife;
    protected WeaponComponent firer;
    protected float weaponDamageMod;
    protected Vector3 startPos;
    protected Weapon weapon;

    /// <summary>
    /// This must run before Update, because range and currentLife are set only here. For Laser and
    /// Heal weapons, the lifetime field itself is overwritten with beamDuration before being copied
    /// into currentLife.
    /// </summary>
    public virtual void Init(float range, WeaponComponent firingWeapon = null)
    {
        this.range = range;
        this.firer = firingWeapon;
        this.startPos = transform.position;
        if (firingWeapon != null)
        {
            this.weapon = firingWeapon.weapon;
            this.weaponDamageMod = firingWeapon.weaponDamageValue;
            if (weapon.weaponType == Type.Laser || weapon.weaponType == Type.Heal)
            {
                lifetime = weapon.beamDuration;
            }
        }
        else
        {
            // Without a firing weapon the modifier is 1, so damage is used unchanged.
            weaponDamageMod = 1;
        }
        currentLife = lifetime;
    }


    public virtual void InitFactionAndLayer(int faction)
    {
        this.faction = faction;
        SetupForFaction();
    }

    public override void OnStartClient()
    {
        // The host's instance is already set up through InitFactionAndLayer.
        if (!isServer)
        {
            SetupForClient();
        }
    }

    [ClientRpc]
    public virtual void RpcSetupClient(int faction)
    {
        this.faction = faction;
        if (!isServer)
        {
            SetupForClient();
        }
    }

    protected virtual void SetupForClient()
    {
        SetupForFaction();
    }

    protected virtual void SetupForFaction()
    {
        AssignAppearance();
        // The layer name is built from the faction number. For example, faction 2 gives "Bullet2".
        gameObject.layer = LayerMask.NameToLayer("Bullet" + faction);    }

    private void Update()
    {
        if (isServer)
        {
            currentLife -= Time.deltaTime;
            // The projectile expires when its life is used up or it is farther than range from
            // where Init ran. For example, with range 10, a distance of 10.5 ends it.
            if (currentLife <= 0 || Vector3.Distance(transform.position, startPos) > range)
            {
                HandleOutOfTime();
            }
            else
            {
                HandleProjectileLogic();
            }
        }
        // Appearance runs on every instance, server and clients alike.
        HandleProjectileAppearance();
    }

    protected virtual void HandleProjectileLogic()
    {

    }

    protected virtual void HandleProjectileAppearance()
    {
    }

    protected virtual void HandleCollision(Collider2D col)
    {

    }

    protected virtual void AssignAppearance()
    {
    }

    protected virtual float GetExplosionRange()
    {
        if( weapon != null)
        {
            return weapon.explosiveRange;
        }
        else
        {
            return 0;
        }
    }

    protected void Explode()
    {
        // The RPC shows the visual on every client, the host's too, so it is not spawned here a second time.
        RpcHandleExplosionAppearance();
        if (weapon != null)
        {
            // Damage is applied through the Explosion component on the prefab asset, not through a
            // spawned copy.
            explosionPrefab.GetComponent<Explosion>().CheckWeaponExplosion(faction, weapon, weaponDamageMod, transform.position);
        }
        else
        {
            // Without a weapon, damage × weaponDamageMod is passed for both damage arguments.
            explosionPrefab.GetComponent<Explosion>().Init(faction, GetExplosionRange(), damage * weaponDamageMod, damage * weaponDamageMod, transform.position, false);
        }
        Cleanup();
        exploded = true;
    }

    [ClientRpc]
    private void RpcHandleExplosionAppearance()
    {
        PoolManager.instance.SpawnPrefab(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
    }

    public virtual Type GetProjectileType()
    {
        if( weapon != null)
        {
            return weapon.weaponType;
        }
        else
        {
            // Mass is the default type when no weapon is known.
            return Type.Mass;
        }
    }

    protected virtual void HandleOutOfTime()
    {
        GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // Both physical collisions and trigger overlaps are handled only on the server, through
        // the same hook.
        if (isServer)
        {
            HandleCollision(coll.collider);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (isServer)
        {
            HandleCollision(col);
        }
    }

    protected virtual void Cleanup()
    {
        GetComponent<NHNetworkedPoolObject>().SetObjectInactive();
    }
}
