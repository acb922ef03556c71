/*
 * Describes one power as a ScriptableObject asset and holds the static AI logic that scores and
 * aims it. CalculateUtility first filters out a power that was just used or that PowerHandler
 * reports as unusable. It then reads the fleet blackboard's threat at the ship's position, picks a
 * per-power scorer by the id string, and scales the result by a class multiplier from AiConfig.
 * CalculateTargetPosition then turns the chosen power and ship into a world point. The sabotage
 * scorer and the sabotage targeting run the same nearest-map-object search, and the scorer shares
 * one static collider buffer across calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class Power : ScriptableObject
{
    public string powerName;
    public string id;

    /// <summary>
    /// Each entry pairs an effect kind from Power.Type with its magnitude.
    /// </summary>
    public PowerEffect[] effects;

    public List<Ship.Trait> requiredTraits;

    public float cooldown;
    public float duration;
    public float value;

    public Sprite icon;

    public float orderCost;

    public string description;

    public bool instantEffect;
    public bool requiresSpecialInput;

    public VocalEntry.LineName vocalLine;

    static Dictionary<string, int> auc;

    public string GetDescription()
    {
        return description;
    }

    /// <summary>
    /// Static scratch buffer for OverlapCircleNonAlloc in CalculateSabotage, so colliders past the
    /// first 20 found are not counted.
    /// </summary>
    static Collider2D[] hit = new Collider2D[20];

    /// <summary>
    /// Returns 0 early on a blocked reuse or when CanUse fails. Otherwise it returns the scorer's
    /// value times the class multiplier, for example a scorer result of 1 on a frigate with
    /// frigatePowerUtility 0.5 gives 0.5.
    /// </summary>
    public static float CalculateUtility(Power power, Ship ship, Power lastUsedPower)
    {
        // Picking the same power twice in a row scores 0 unless avoidReusing is switched off on
        // that asset.
        if (power == lastUsedPower && power.avoidReusing)
            return 0;

        if (!ship.GetComponent<PowerHandler>().CanUse(power))
            return 0;

        float utility = 0;
        // Most scorers compare this threat against ship.fleetCost or a multiple of it.
        float myThreat = ship.controllingPlayer.fleet.GetComponent<FleetAiHandler>().blackboard.EvaluateTargetThreat(ship.transform.position);

        // Ids missing from this switch, and stealth_generator, keep utility at 0.
        switch (power.id)
        {
            case "adrenal_glands":
                utility = CalculateAdrenalGlands(ship, myThreat);
                break;
            case "concentrate_firepower":
                utility = CalculateConcentrateFirepower(ship, myThreat);
                break;
            case "vent_engines":
                utility = CalculateVentEngines(ship, myThreat);
                break;
            case "emp_pulse":
                utility = CalculateEmpPulse(ship, myThreat);
                break;
            case "hack_attack":
                utility = CalculateHackAttack(ship, myThreat);
                break;
            case "lay_minefield":
                utility = CalculateLayMinefield(ship, myThreat);
                break;
            case "maximum_shields":
                utility = CalculateMaximumShields(ship, myThreat);
                break;
            case "mitosis":
                utility = CalculateMitosis(ship, myThreat);
                break;
            case "warp_gate_offensive":
                utility = CalculateWarpGateOffensive(ship, myThreat);
                break;
            case "sabotage":
                utility = CalculateSabotage(ship, myThreat);
                break;
            case "crystal_web":
                utility = CalculateCrystalWeb(ship, myThreat);
                break;
            case "stealth_generator":
                utility = 0;
                break;
            case "warp_gate":
                utility = CalculateWarpGate(ship, myThreat);
                break;
            case "weapons_to_full":
                utility = CalculateWeaponsToFull(ship, myThreat);
                break;
        }

        if (power.useShipSizeForUtility)
        {
            // Only Frigate and Cruiser have their own multipliers, and every other class takes the
            // capital multiplier.
            if (ship.shipClass == Ship.Class.Frigate)
                utility *= AiConfig.instance.frigatePowerUtility;
            else if (ship.shipClass == Ship.Class.Cruiser)
                utility *= AiConfig.instance.cruiserPowerUtility;
            else
                utility *= AiConfig.instance.capitalPowerUtility;
        }

        return utility;
    }

    /// <summary>
    /// Scores the fraction of the ship's weapons that are currently shooting, counting only
    /// non-Heal weapons in the numerator, and returns 0 out of combat.
    /// </summary>
    static float CalculateWeaponsToFull(Ship ship, float currentThreat)
    {
        float firingWeapons = 0;

        if (ship.pathfinder.outOfCombat)
            return 0;

        var weapons = ship.GetComponent<WeaponComponentHandler>().GetWeapons();
        for(int i = 0; i < weapons.Count;i++)
        {
            if(weapons[i].shooting && weapons[i].weapon.weaponType != ProjectileController.Type.Heal)
            {
                firingWeapons++;
            }
        }

        // The denominator still counts idle and Heal weapons, so 4 weapons with 2 damage weapons
        // and 1 heal weapon firing gives 2 / 4 = 0.5.
        return firingWeapons / weapons.Count;
    }
    /// <summary>
    /// Adds 1 when threat exceeds fleetCost and the shield is offline or under 25%. It adds 2 when
    /// the shield is offline, the hull is under 70% and the ship is in combat, so an offline shield
    /// at 50% hull under heavy threat scores 3.
    /// </summary>
    static float CalculateWarpGate(Ship ship, float currentThreat)
    {
        float utility = 0;
        if (currentThreat > ship.fleetCost)
        {
            if (!ship.shield.shieldOnline || ship.shield.currentHealth / ship.shield.shieldHealth < 0.25f)
                utility += 1.0f;
        }
        if (!ship.shield.shieldOnline && ship.currentHealth / ship.health < 0.7f && !ship.pathfinder.outOfCombat)
            utility += 2.0f;
        return utility;
    }

    /// <summary>
    /// Scores 1 only when threat is more than three times the ship's fleetCost.
    /// </summary>
    static float CalculateCrystalWeb(Ship ship, float currentThreat)
    {
        if (currentThreat > ship.fleetCost * 3)
            return 1;

        return 0;
    }
    /// <summary>
    /// Finds the nearest non-null map object and, if it is within sabotageRange, sums the fleetCost
    /// of ships around it. Enemy ships add and same-faction ships subtract, so enemies worth 5 and
    /// 4 plus an ally worth 2 give a net of 7 and a score of 3.
    /// </summary>
    static float CalculateSabotage(Ship ship, float currentThreat)
    {
        float netValue = 0;

        var mapObjects = MapManager.instance.GetMapObjects();
        GameObject target = null;
        float dist = float.MaxValue;
        for (int i = 0; i < mapObjects.Count; i++)
        {
            if (mapObjects[i] != null)
            {
                float newDist = Vector3.Distance(mapObjects[i].transform.position, ship.transform.position);
                if (newDist < dist)
                {
                    target = mapObjects[i];
                    dist = newDist;
                }
            }
        }

        if (target != null && dist <= PowerConfig.instance.sabotageRange)
        {
            var targetBound = target.GetComponentInChildren<Collider2D>().bounds;
            // The larger half-extent of the first child Collider2D stands in for the object's
            // radius, so the search circle covers its footprint plus sabotageRadius.
            float radius = Mathf.Max(targetBound.extents.x, targetBound.extents.y);


            int count = Physics2D.OverlapCircleNonAlloc(target.transform.position, radius + PowerConfig.instance.sabotageRadius, hit, LayerConfig.instance.shipLayers);
            for (int i = 0; i < Mathf.Min(count, hit.Length); i++)
            {
                Ship targetShip = hit[i].GetComponent<Ship>();

                if (targetShip != null)
                {
                    // The casting ship counts as well if it lies inside the circle, which lowers
                    // the net value.
                    if (targetShip.faction == ship.faction)
                        netValue -= targetShip.fleetCost;
                    else
                        netValue += targetShip.fleetCost;
                }
            }
        }

        // Net value maps to 3 above 6, to 2 above 2, and otherwise to 0.
        if (netValue > 6)
            return 3;
        else if (netValue > 2)
            return 2;
        else
            return 0;
    }

    /// <summary>
    /// Ships with a ShipAi in a non-Tank role never use it; ships without ShipAi are not
    /// excluded.
    /// </summary>
    static float CalculateWarpGateOffensive(Ship ship, float currentThreat)
    {
        if (ship.GetComponent<ShipAi>() != null && ship.GetComponent<ShipAi>().role != ShipAi.ShipRole.Tank)
            return 0;

        // The score needs threat below fleetCost and a shield whose current health exactly equals
        // its maximum.
        if (currentThreat < ship.fleetCost && ship.shield.currentHealth == ship.shield.shieldHealth)
            return 0.8f;

        return 0;
    }
    /// <summary>
    /// With fleetCost 3, threat 13 scores 1, threat 5 scores 0.5 and threat 3 scores 0.
    /// </summary>
    static float CalculateMitosis(Ship ship, float currentThreat)
    {
        if (currentThreat > ship.fleetCost * 4)
            return 1;
        else if (currentThreat > ship.fleetCost)
            return 0.5f;

        return 0;
    }
    /// <summary>
    /// Scores 1.2 when the shield is offline or under 25% and threat exceeds fleetCost.
    /// </summary>
    static float CalculateMaximumShields(Ship ship, float currentThreat)
    {
        if (!ship.shield.shieldOnline || ship.shield.currentHealth / ship.shield.shieldHealth < 0.25f)
        {
            if (currentThreat > ship.fleetCost)
                return 1.2f;
        }

        return 0;
    }

    /// <summary>
    /// Ignores threat and depends only on the owning player having at least 3 in the order pool.
    /// </summary>
    static float CalculateLayMinefield(Ship ship, float currentThreat)
    {
        if (ship.controllingPlayer.orderPool >= 3)
            return 1;

        return 0;
    }

    /// <summary>
    /// Uses the same order-pool test as the minefield scorer but returns 3.
    /// </summary>
    static float CalculateHackAttack(Ship ship, float currentThreat)
    {
        if (ship.controllingPlayer.orderPool >= 3)
            return 3;

        return 0;
    }


    /// <summary>
    /// Scores 1 only when threat is more than four times fleetCost.
    /// </summary>
    static float CalculateEmpPulse(Ship ship, float currentThreat)
    {
        if (currentThreat > ship.fleetCost* 4)
            return 1;

        return 0;
    }

    /// <summary>
    /// With fleetCost 4, threat 10 falls in the first band and scores 1. Threat 25 or threat 3
    /// scores 0.5, and threat 1 scores 0.1 only when the order pool is above 3.
    /// </summary>
    static float CalculateVentEngines(Ship ship, float currentThreat)
    {
        if (currentThreat > ship.fleetCost && currentThreat < ship.fleetCost * 5)
            return 1;
        else if (currentThreat > ship.fleetCost / 2.0f)
            return 0.5f;
        else if (currentThreat > 0 && ship.controllingPlayer.orderPool > 3)
            return 0.1f;

        return 0;
    }

    /// <summary>
    /// Scores 0.8 if any non-Heal weapon is shooting, and 0 when none is or the ship is out of
    /// combat.
    /// </summary>
    static float CalculateConcentrateFirepower(Ship ship, float currentThreat)
    {
        float utility = 0;

        if (ship.pathfinder.outOfCombat)
            return 0;

        var weapons = ship.GetComponent<WeaponComponentHandler>().GetWeapons();
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].shooting && weapons[i].weapon.weaponType != ProjectileController.Type.Heal)
                utility = 0.8f;
        }

        return utility;
    }

    /// <summary>
    /// Scores 0.5 only while the ship is in combat and moving.
    /// </summary>
    static float CalculateAdrenalGlands(Ship ship, float currentThreat)
    {
        if (!ship.pathfinder.outOfCombat && ship.pathfinder.moving)
            return 0.5f;

        return 0;
    }

    /// <summary>
    /// For warp_gate it returns a point near another fleet ship with the Warpgate trait. For
    /// sabotage it returns the nearest map object's position. In every other case it returns the
    /// ship's own position.
    /// </summary>
    public static Vector3 CalculateTargetPosition(Power bestPower, Ship bestShip)
    {
        if (bestPower.id == "warp_gate")
        {
            var fleet = bestShip.controllingPlayer.fleet.ships;
            for(int i = 0; i < fleet.Count;i++)
            {
                // Takes the first matching ship in fleet order, and if none matches, control falls
                // through to the ship's own position.
                if(fleet[i] != bestShip && fleet[i].traits.Contains(Ship.Trait.Warpgate))
                {
                    // Float Random.Range adds up to 3 units either way on x and y, with z left at
                    // 0.
                    return fleet[i].transform.position + new Vector3(Random.Range(-3f, 3f), Random.Range(-3f, 3f));
                }
            }
        }
        else if (bestPower.id == "sabotage")
        {
            // Unlike CalculateSabotage, this search applies no sabotageRange limit.
            var mapObjects = MapManager.instance.GetMapObjects();
            GameObject target = null;
            float dist = float.MaxValue;
            for (int i = 0; i < mapObjects.Count; i++)
            {
                if (mapObjects[i] != null)
                {
                    float newDist = Vector3.Distance(mapObjects[i].transform.position, bestShip.transform.position);
                    if (newDist < dist)
                    {
                        target = mapObjects[i];
                        dist = newDist;
                    }
                }
            }

            if (target != null)
                return target.transform.position;
            else
                return bestShip.transform.position;
        }

        return bestShip.transform.position;
    }

    /// <summary>
    /// Effect kinds that PowerEffect.type selects.
    /// </summary>
    public enum Type
    {
        MoveSpeed,
        WeaponCooldown,
        WeaponSpeed,
        WeaponDamage,
        ShieldDamageReduction,
        ShieldRechargeRate,
        StratMove,
        Teleport,
        LayMine,
        BubbleShield,
        OffensiveTeleport,
        EMPPulse,
        StealthGenerator,
        CrystalWeb,
        Mitosis,
        AdrenalGlands,
        HackingAttack,
        SabotageTerrain,
        CreateDustcloud
    }

    /// <summary>
    /// When false, CalculateUtility skips the ship-class multiplier, and a false avoidReusing lets
    /// the same power be picked twice in a row.
    /// </summary>
    public bool useShipSizeForUtility = true;
    public bool avoidReusing = true;
}

/// <summary>
/// Serializable so that effect lists can be edited inside Power assets.
/// </summary>
[System.Serializable]
public class PowerEffect
{
    public Power.Type type;
    public float value;
}
