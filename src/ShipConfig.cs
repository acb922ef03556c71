/*
 * Holds scene-wide tuning values and prefab references for ships, published through a static
 * instance, and turns them into per-ship movement limits. SetShipSpeed finds the ship's class
 * entry in shipSpeedInfo and its speed-class multiplier in speedClassInfo, then has that entry
 * write scaled limits onto the ship's steering vehicle. Weapon colours come from a material table
 * indexed by weapon type, and death explosions are chosen by ship trait. ShipGraphics and
 * ShipPathfinder read the instance, so a ShipConfig must have woken before they use it.
 */
using UnityEngine;

public class ShipConfig : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; null before any ShipConfig has woken, and a later ShipConfig's Awake
    /// replaces it.
    /// </summary>
    public static ShipConfig instance;

    public GameObject minePrefab;
    public GameObject bubbleShieldPrefab;
    public GameObject bubbleShieldDeathPrefab;
    public GameObject shieldHitEffect;
    public GameObject effectiveShieldHitEffect;
    public GameObject hullHitEffect;
    public GameObject effectiveHullHitEffect;
    public GameObject[] turretPrefabs;
    public GameObject convoyPrefab;
    public GameObject[] basePrefabs;
    public GameObject shipDisplayPrefab;
    public GameObject shipPowerBarPrefab;
    public GameObject shipLightPrefab;
    public GameObject pathDrawerPrefab;
    public GameObject weaponDrawerPrefab;
    public GameObject deathExplosionPrefab;
    public GameObject smallDeathExplosionPrefab;
    public GameObject hugeExplosionPrefab;
    public GameObject pointDefensePrefab;

    public GameObject shipDeathExplosionPrefab;
    public GameObject sporeShipDeathExplosionPrefab;

    public GameObject[] shieldPrefabs;
    public GameObject[] shieldPopPrefabs;

    public GameObject droneShipPrefab;
    public GameObject smallTrailPrefab;
    public GameObject largeTrailPrefab;

    public GameObject positiveStatusPrefab;
    public GameObject negativeStatusPrefab;

    public Material spriteMaterial;

    public float weaponRefreshTargetRate;

    /// <summary>
    /// ShipGraphics.Init multiplies the faction colour by this for the map-view sprite; e.g. (1,
    /// 0.5, 0) becomes (0.7, 0.35, 0) before alpha is reset to 1.
    /// </summary>
    public float dimmedAmount = 0.7f;
    public float highlightedAmount = 1.3f;

    public float trailDimmedAmount = 0.5f;

    public float radarDistance = 1.5f;

    /// <summary>
    /// SetShipSpeed multiplies every limit it writes by this and the speed-class multiplier;
    /// DetermineSpeed leaves it out.
    /// </summary>
    public float globalSpeedMod = 1;
    /// <summary>
    /// Seconds ShipPathfinder waits without disruption before switching a ship to strategic
    /// movement; DisruptStrategicMove restarts the wait from this value.
    /// </summary>
    public float timeForStratMove = 4;
    /// <summary>
    /// Added to 1 in ShipPathfinder's vehicle multiplier while strategic movement or a combat
    /// override is on; a value of 2 triples the base multiplier.
    /// </summary>
    public float stratMod = 2;

    public float globalDamageMod = 1.0f;
    public float globalShieldRechargeMod = 1.0f;
    public float globalRangeMod = 1.0f;
    public float globalSensorMod = 1.0f;
    public float globalBulletSpeedMod = 1.5f;

    public float holofieldDistortionRange;
    public float camoRange;
    public float scavengeRange;

    public float pointDefenseRate = 0.1f;
    public float sporeExplosionRadius;
    public float sporeExplosionDamage;

    /// <summary>
    /// Lerp rate per second in ShipGraphics.Fade; higher values fade faster.
    /// </summary>
    public float fadeSpeed = 1;

    public float stealthSightPercent = 0.5f;

    public float selectedScale;
    public float selectedScaleSpeed;

    public Color healthColor;
    public Color shieldColor;
    public Color rechargingShieldColor;

    public AnimationCurve angleThrottle;

    /// <summary>
    /// Maps a turn in degrees to a duration, which ShipPathfinder then divides by its
    /// rotationAccel.
    /// </summary>
    public AnimationCurve timeToTakeToRotate;
    /// <summary>
    /// Evaluated at elapsed/total rotation time to give the per-frame lerp factor in
    /// ShipPathfinder.RotateTowardsTarget.
    /// </summary>
    public AnimationCurve positionCurveOnPercentDone;

    public ShipSpeedInfo[] shipSpeedInfo;

    public ShipSpeedClassMod[] speedClassInfo;

    /// <summary>
    /// Indexed by the integer value of the weapon-type or projectile-type enum, so the array order
    /// must follow those enums.
    /// </summary>
    public Material[] weaponTypeMaterials;

    void Awake()
    {
        instance = this;   
    }

    /// <summary>
    /// Only the first entry with a matching class is applied; if no entry matches, the vehicle is
    /// left unchanged. With a speed-class multiplier of 1 and globalSpeedMod 1.5, every limit is
    /// scaled by 1.5.
    /// </summary>
    public void SetShipSpeed(Ship ship)
    {
        float speedClassMod = DetermineSpeedClassMod(ship);
        foreach(ShipSpeedInfo entry in shipSpeedInfo)
        {
            if(ship.shipClass == entry.shipClass)
            {
                entry.ModifyShip(ship, globalSpeedMod * speedClassMod);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the first matching multiplier, or 1 when no entry matches, which leaves the ship
    /// unscaled.
    /// </summary>
    public float DetermineSpeedClassMod(Ship ship)
    {
        foreach(ShipSpeedClassMod mod in speedClassInfo)
        {
            if(ship.speedClass == mod.speedClass)
            {
                return mod.mod;
            }
        }
        return 1;
    }

    /// <summary>
    /// A maxVelocity of 3 with a class multiplier of 0.5 gives 1.5. A ship class with no entry
    /// yields 1.
    /// </summary>
    public float DetermineSpeed(Ship ship)
    {
        foreach (ShipSpeedInfo entry in shipSpeedInfo)
        {
            if (ship.shipClass == entry.shipClass)
            {
                return entry.maxVelocity * DetermineSpeedClassMod(ship);
            }
        }
        return 1;
    }

    /// <summary>
    /// Each overload reads _EmisColor from the material at the enum's integer index; an index past
    /// the end of the array throws.
    /// </summary>
    public Color GetWeaponColor(WeaponComponent weapon)
    {
        return weaponTypeMaterials[(int)weapon.weapon.weaponType].GetColor("_EmisColor");
    }

    public Color GetWeaponColor(Weapon weapon)
    {
        return weaponTypeMaterials[(int)weapon.weaponType].GetColor("_EmisColor");
    }

    public Color GetWeaponColor(ProjectileController.Type type)
    {
        return weaponTypeMaterials[(int)type].GetColor("_EmisColor");
    }

    /// <summary>
    /// SporeBomber ships get the spore variant; every other ship gets the standard death explosion.
    /// </summary>
    public GameObject GetExplosionPrefab(Ship ship)
    {
        if(ship.traits.Contains(Ship.Trait.SporeBomber))
        {
            return sporeShipDeathExplosionPrefab;
        }
        return shipDeathExplosionPrefab;
    }
}

[System.Serializable]
public class ShipSpeedInfo
{
    public Ship.Class shipClass;
    public float maxVelocity;
    public float maxForce;
    public float mass;
    public float maxThrust;
    public float maxBrake;
    public float maxTurning;

    /// <summary>
    /// Does nothing if the class differs or the ship has no AISteering_Vehicle. Every limit, mass
    /// included, gets the same factor, so a factor of 2 doubles both force and mass.
    /// </summary>
    public void ModifyShip(Ship ship, float globalSpeedMod)
    {
        if(ship.shipClass != shipClass)
        {
            return;
        }
        AISteering_Vehicle vehicle = ship.GetComponent<AISteering_Vehicle>();
        if(vehicle == null)
        {
            return;
        }
        vehicle.max_velocity = maxVelocity * globalSpeedMod;
        vehicle.max_force = maxForce * globalSpeedMod;
        vehicle.mass = mass * globalSpeedMod;
        vehicle.max_Thrust = maxThrust * globalSpeedMod;
        vehicle.max_BrakingForce = maxBrake * globalSpeedMod;
        vehicle.max_TurningForce = maxTurning * globalSpeedMod;
    }
}

[System.Serializable]
public class ShipSpeedClassMod
{
    public Ship.SpeedClass speedClass;
    public float mod;
}
