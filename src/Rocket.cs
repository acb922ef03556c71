/*
 * A guided missile. After launch it flies with its initial velocity for armingTime, then turns on
 * seek steering and burns fuel. The server explodes it when health, fuel, lifetime or range runs
 * out, or when it touches an IDamageable of another faction. TakeDamage only lowers currentHealth,
 * and the explosion follows on the next logic frame. When the target is lost, it is taken again
 * from the firer's current target, or else from defaultTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AISteering_Seek))]
public class Rocket : ProjectileController, IFactionMember, IStrikeDamageable
{
    public float explosionRange;
    public float fuel;
    public float armingTime;
    public float initialVelocity;
    public GameObject defaultTarget;
    public float health;

    private GameObject target;
    public bool armed;
    private float currentFuel;
    private float currentArmingTime;
    private float currentHealth;
    private bool initialized;
    private bool hasFuel = true;

    /// <summary>
    /// Every value a previous flight changed is reset here. This needs a non-null firingWeapon,
    /// because it is dereferenced below.
    /// </summary>
    public override void Init(float range, WeaponComponent firingWeapon = null)
    {
        initialized = true;
        currentHealth = health;
        currentArmingTime = armingTime;
        currentFuel = fuel;
        exploded = false;
        armed = false;
        hasFuel = true;

        base.Init(range, firingWeapon);
        firer = firingWeapon;
        target = firingWeapon.GetFireTarget();
        // Fuel is counted in seconds and scaled globally. For example, fuel 3 with a modifier of
        // 1.5 gives 4.5 seconds of powered flight.
        currentFuel *= ShipConfig.instance.globalRangeMod;
        if (target != null)
        {
            GetComponent<AISteering_Seek>().target = target.transform;
        }
        // Steering stays off until the rocket is armed, so that it first moves only with the
        // rigidbody velocity set below.
        GetComponent<AISteering_Seek>().enabled = false;
        GetComponent<AISteering_Vehicle>().enabled = false;

        GetComponent<AISteering_Vehicle>().velocity = Vector3.zero;
        // For example, direction (0,1), initialVelocity 5 and weaponSpeedRate 1.2 give a velocity
        // of (0,6).
        GetComponent<Rigidbody2D>().velocity = firingWeapon.GetFireDirection() * initialVelocity * firingWeapon.weaponSpeedRate;
        // The vehicle's forward axis is turned onto the fire direction.
        transform.rotation = Quaternion.FromToRotation(GetComponent<AISteering_Vehicle>().vehicleForward,firingWeapon.GetFireDirection());
    }

    protected override void SetupForClient()
    {
        base.SetupForClient();
        // Steering runs only on the server, because HandleProjectileLogic is called there alone.
        GetComponent<AISteering_Seek>().enabled = false;
        GetComponent<AISteering_Vehicle>().enabled = false;
    }

    /// <summary>
    /// Health is checked first. Arming and fuel never advance in the same frame, so the fuel
    /// countdown starts on the frame after arming.
    /// </summary>
    protected override void HandleProjectileLogic()
    {
        if (currentHealth <= 0)
        {
            Explode();
            return;
        }
        else if (!armed)
        {
            CheckArmed();
        }
        else if (hasFuel)
        {
            CheckFuel();
        }
        // Falls back to the firer's current target, or otherwise to defaultTarget, and steers to it.
        if (target == null || target == defaultTarget)
        {
            if (firer == null || firer.GetFireTarget() == null)
            {
                target = defaultTarget;
            }
            else
            {
                target = firer.GetFireTarget();
            }
            // If both lookups fail and defaultTarget is null, the seek target is cleared.
            GetComponent<AISteering_Seek>().target = target != null ? target.transform : null;
        }
    }

    protected override float GetExplosionRange()
    {
        if (weapon != null)
        {
            return weapon.explosiveRange;
        }
        else
        {
            return explosionRange;
        }
    }

    private void CheckArmed()
    {
        currentArmingTime -= Time.deltaTime;
        if (currentArmingTime <= 0)
        {
            GetComponent<AISteering_Seek>().enabled = true;
            GetComponent<AISteering_Vehicle>().enabled = true;
            // Steering takes over the current rigidbody velocity rather than the zero set in Init,
            // so the flight continues without a jump.
            GetComponent<AISteering_Vehicle>().velocity = GetComponent<Rigidbody2D>().velocity;
            armed = true;
        }
    }

    private void CheckFuel()
    {
        currentFuel -= Time.deltaTime;
        if (currentFuel <= 0)
        {
            Explode();
        }
    }

    /// <summary>
    /// Running out of lifetime or range makes the rocket explode instead of just being deactivated.
    /// </summary>
    protected override void HandleOutOfTime()
    {
        Explode();
    }

    protected override void HandleCollision(Collider2D col)
    {
        // Collisions are ignored after an explosion and before Init has ever run.
        if (exploded || !initialized)
        {
            return;
        }
        // Colliders without an IDamageable, or with one of the same faction, are ignored.
        if (col.GetComponent<IDamageable>() != null && col.GetComponent<IDamageable>().GetFaction() != faction)
        {
            Explode();
        }
    }

    protected override void AssignAppearance()
    {
        base.AssignAppearance();
        if (GetComponentInChildren<TrailRenderer>(true) != null)
        {
            StartCoroutine(ToggleTrailRenderer());
        }
    }

    /// <summary>
    /// The trail is hidden for the first 0.1 seconds after setup, then its configured time is
    /// restored.
    /// </summary>
    private IEnumerator ToggleTrailRenderer()
    {
        float baseTime = GetComponentInChildren<TrailRenderer>(true).time;
        GetComponentInChildren<TrailRenderer>(true).time = 0;
        yield return new WaitForSeconds(.1f);
        GetComponentInChildren<TrailRenderer>(true).time = baseTime;
    }

    public int GetFaction()
    {
        return faction;
    }

    public void TakeDamage(float damage)
    {
        currentHealth -= damage;
    }

    /// <summary>
    /// The base method is not called, so the layer comes from LayerConfig instead of the
    /// per-faction "Bullet" name.
    /// </summary>
    protected override void SetupForFaction()
    {
        AssignAppearance();
        gameObject.layer = LayerMask.NameToLayer(LayerConfig.instance.ordnanceLayerName);
    }

    public override Type GetProjectileType()
    {
        return ProjectileController.Type.Rocket;
    }
}
