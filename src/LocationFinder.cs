/*
 * Picks movement destinations by random sampling and scores engagements for the fleet AI. Each
 * Find method may score a baseline point, then scores numPathfindingTries random points in a
 * square around a centre and keeps the strictly highest. The Evaluate methods add AiConfig curve
 * terms for distance and, where present, distance to the taskforce's centre of operations.
 * GetOtherModifiers adds terrain weights near the point, subtracts the blackboard threatMap value
 * and adds the friendlyMap value. Results differ between calls because the points come from
 * Random. The terrain collider buffer is static and shared by every call.
 */
using UnityEngine;

public class LocationFinder {
    private const float ENGAGMENT_SHIELD_VALUE = 1.5f;
    private const float ENGAGMENT_COMBAT_AREA_FRIENDLY = 1.2f;
    private const float ENGAGMENT_COMBAT_AREA_ENEMY = 0.8f;
    private const float ENGAGMENT_COMBAT_AREA_HEAVY = 1.2f;
    /// <summary>
    /// Reused by every overlap query, so at most 20 colliders per point are seen.
    /// </summary>
    private static Collider2D[] terrainColliders = new Collider2D[20];

    public static Vector3 FindBestLocation(Vector3 defaultLocation, Ship ship, Taskforce taskforce, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight, float range) {
        // The default location gets a 10 percent bonus, so a random point must beat it clearly
        // before the ship moves, whether its score is positive or negative.
        float highestScore = EvaluateLocation(ship, defaultLocation, taskforce.objective.GetTargetPoint(), range, blackboard, enemyWeight, friendlyWeight);
        // A baseline of 10 becomes 11, and one of -10 becomes -9.
        highestScore += Mathf.Abs(highestScore) * 0.1f;
        Vector3 highestScoringLocation = defaultLocation;
        for (int i = 0; i < AiConfig.instance.numPathfindingTries; i++) {
            // Points are uniform in a square of side 2 × range with z = 0, so corners lie up to
            // range × √2 from the centre.
            Vector3 toCheck = new Vector3(Random.Range(defaultLocation.x - range, defaultLocation.x + range), Random.Range(defaultLocation.y - range, defaultLocation.y + range));
            float checkScore = EvaluateLocation(ship, toCheck, taskforce.objective.GetTargetPoint(), range, blackboard, enemyWeight, friendlyWeight);
            if (checkScore > highestScore) {
                highestScore = checkScore;
                highestScoringLocation = toCheck;
            }
        }
        return highestScoringLocation;
    }

    public static Vector3 FindBestLocationAtTarget(Vector3 targetLocation, Ship ship, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight, float range) {
        // Starting at float.MinValue lets the first sample win. The ship's own position comes back
        // only when no tries are configured.
        float highestScore = float.MinValue;
        Vector3 highestScoringLocation = ship.transform.position;
        for (int i = 0; i < AiConfig.instance.numPathfindingTries; i++) {
            // Samples are centred on the target, not the ship.
            Vector3 toCheck = new Vector3(Random.Range(targetLocation.x - range, targetLocation.x + range), Random.Range(targetLocation.y - range, targetLocation.y + range));
            float checkScore = EvaluateLocationOutsideTaskforce(ship, toCheck, targetLocation, range, blackboard, enemyWeight, friendlyWeight);
            if (checkScore > highestScore) {
                highestScore = checkScore;
                highestScoringLocation = toCheck;
            }
        }
        return highestScoringLocation;
    }

    public static Vector3 FindBestSnipeLocation(Vector3 defaultLocation, Ship ship, Taskforce taskforce, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight, float range) {
        // The default point gets no bonus here. Because the comparison is strict, a tie keeps the
        // default.
        float highestScore = EvaluateSnipeLocation(ship, defaultLocation, taskforce.objective.GetTargetPoint(), range, blackboard, enemyWeight, friendlyWeight);
        Vector3 highestScoringLocation = defaultLocation;
        for (int i = 0; i < AiConfig.instance.numPathfindingTries; i++) {
            Vector3 toCheck = new Vector3(Random.Range(defaultLocation.x - range, defaultLocation.x + range), Random.Range(defaultLocation.y - range, defaultLocation.y + range));
            float checkScore = EvaluateSnipeLocation(ship, toCheck, taskforce.objective.GetTargetPoint(), range, blackboard, enemyWeight, friendlyWeight);
            if (checkScore > highestScore) {
                highestScore = checkScore;
                highestScoringLocation = toCheck;
            }
        }
        return highestScoringLocation;
    }

    public static Vector3 FindBestMothershipLocation(Vector3 targetLocation, Ship ship, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight, float range) {
        float highestScore = EvaluateMothershipLocation(ship, ship.transform.position, targetLocation, range, blackboard, enemyWeight, friendlyWeight);
        Vector3 highestScoringLocation = ship.transform.position;
        // Twice the usual tries, sampled around the ship's current position, which is also the
        // baseline.
        for (int i = 0; i < AiConfig.instance.numPathfindingTries * 2; i++) {
            Vector3 toCheck = new Vector3(Random.Range(ship.transform.position.x - range, ship.transform.position.x + range), Random.Range(ship.transform.position.y - range, ship.transform.position.y + range));
            float checkScore = EvaluateMothershipLocation(ship, toCheck, targetLocation, range, blackboard, enemyWeight, friendlyWeight);
            if (checkScore > highestScore) {
                highestScore = checkScore;
                highestScoringLocation = toCheck;
            }
        }
        return highestScoringLocation;
    }

    public static Vector3 FindBestRetreatLocation(Ship ship, FleetAiBlackboard blackboard, float range, float enemyWeight, float friendlyWeight) {
        // There is no baseline, so the best random point is taken however low its score.
        float highestScore = float.MinValue;
        Vector3 highestScoringLocation = ship.transform.position;
        for (int i = 0; i < AiConfig.instance.numPathfindingTries; i++) {
            Vector3 toCheck = new Vector3(Random.Range(ship.transform.position.x - range, ship.transform.position.x + range), Random.Range(ship.transform.position.y - range, ship.transform.position.y + range));
            float checkScore = EvaluateRetreatLocation(ship, toCheck, range, blackboard, enemyWeight, friendlyWeight);
            if (checkScore > highestScore) {
                highestScore = checkScore;
                highestScoringLocation = toCheck;
            }
        }
        return highestScoringLocation;
    }

    /// <summary>
    /// Feeds the distance as a fraction of the attacker's maximum weapon range through a curve,
    /// then applies multipliers. These are ×1.5 when the attacker's shield is offline, ×1.2 when
    /// friendly strength at the defender exceeds enemy threat, else ×0.8 (a tie counts as enemy),
    /// and ×1.2 more when enemy threat there exceeds half the game size. A base of 1 with every
    /// bonus gives 1 × 1.5 × 1.2 × 1.2 = 2.16. The attacker needs WeaponComponentHandler and
    /// ShieldComponent.
    /// </summary>
    public static float EvaluateEngagement(Ship attacker, Ship defender, FleetAiBlackboard attackerBlackboard) {
        float score = AiConfig.instance.scoreForEngagementDistance.Evaluate(Vector3.Distance(attacker.transform.position, defender.transform.position) / attacker.GetComponent<WeaponComponentHandler>().GetMaxRange());
        if (!attacker.GetComponent<ShieldComponent>().shieldOnline) {
            score *= ENGAGMENT_SHIELD_VALUE;
        }
        float friendlyThreat = attackerBlackboard.friendlyMap.GetThreatScore(defender.transform.position);
        float enemyThreat = attackerBlackboard.threatMap.GetThreatScore(defender.transform.position);
        if (friendlyThreat > enemyThreat) {
            score *= ENGAGMENT_COMBAT_AREA_FRIENDLY;
        }
        else {
            score *= ENGAGMENT_COMBAT_AREA_ENEMY;
        }
        if (enemyThreat > GameSetupData.instance.gameSize / 2f) {
            score *= ENGAGMENT_COMBAT_AREA_HEAVY;
        }
        return score;
    }

    public static float EvaluateLocation(Ship ship, Vector3 toCheck, Vector3 targetLocation, float desiredRange, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight) {
        // A candidate 20 from the target with desiredRange 40 reads the curve at 0.5.
        float evaluationScore = AiConfig.instance.scoreForDistanceWeight.Evaluate(Vector3.Distance(toCheck, targetLocation) / desiredRange) * AiConfig.instance.distanceWeight;
        float centerScore = 0f;
        // Ships without ShipAi get no centre term, because that term needs the ship's taskforce
        // handler.
        if (ship.GetComponent<ShipAi>() != null) {
            centerScore = AiConfig.instance.scoreForTaskforceDistance.Evaluate(Vector3.Distance(toCheck, ship.GetComponent<ShipAi>().taskforce.handler.GetCenterOfOperations())) * AiConfig.instance.centerDistanceWeight;
        }
        // Terrain and threat modifiers are read at the sampled point.
        return evaluationScore + centerScore + GetOtherModifiers(blackboard, toCheck, enemyWeight, friendlyWeight);
    }

    public static float EvaluateLocationOutsideTaskforce(Ship ship, Vector3 toCheck, Vector3 targetLocation, float desiredRange, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight) {
        float evaluationScore = AiConfig.instance.scoreForDistanceWeight.Evaluate(Vector3.Distance(toCheck, targetLocation) / desiredRange) * AiConfig.instance.distanceWeight;
        return evaluationScore + GetOtherModifiers(blackboard, toCheck, enemyWeight, friendlyWeight);
    }

    /// <summary>
    /// The second argument is the candidate point. Its distance from the ship's current position,
    /// as a fraction of desiredRange, goes through the retreat curve.
    /// </summary>
    public static float EvaluateRetreatLocation(Ship ship, Vector3 targetLocation, float desiredRange, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight) {
        float evaluationScore = AiConfig.instance.scoreForRetreatWeight.Evaluate(Vector3.Distance(ship.transform.position, targetLocation) / desiredRange) * AiConfig.instance.distanceWeight;
        float centerScore = AiConfig.instance.scoreForTaskforceDistance.Evaluate(Vector3.Distance(ship.transform.position, ship.GetComponent<ShipAi>().taskforce.handler.GetCenterOfOperations())) * AiConfig.instance.centerDistanceWeight;
        return evaluationScore + GetOtherModifiers(blackboard, targetLocation, enemyWeight, friendlyWeight);
    }

    public static float EvaluateSnipeLocation(Ship ship, Vector3 toCheck, Vector3 targetLocation, float desiredRange, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight) {
        float evaluationScore = AiConfig.instance.scoreForSnipeWeight.Evaluate(Vector3.Distance(toCheck, targetLocation) / desiredRange) * AiConfig.instance.distanceWeight;
        float centerScore = 0f;
        if (ship.GetComponent<ShipAi>() != null) {
            centerScore = AiConfig.instance.scoreForTaskforceDistance.Evaluate(Vector3.Distance(toCheck, ship.GetComponent<ShipAi>().taskforce.handler.GetCenterOfOperations())) * AiConfig.instance.centerDistanceWeight;
        }
        // Any collider on these layers between the target and the candidate costs 30 points. A
        // RaycastHit2D converts to true when something was hit.
        RaycastHit2D castResult = Physics2D.Linecast(targetLocation, toCheck, LayerConfig.instance.losBlockingLayers);
        if (castResult) {
            evaluationScore -= 30f;
        }
        return evaluationScore + GetOtherModifiers(blackboard, toCheck, enemyWeight, friendlyWeight);
    }

    public static float EvaluateMothershipLocation(Ship ship, Vector3 movePosition, Vector3 objectiveLocation, float desiredRange, FleetAiBlackboard blackboard, float enemyWeight, float friendlyWeight) {
        // Rewards where the point sits relative to the objective through the snipe curve and
        // subtracts a travel cost through the distance curve. The travel distance is from the
        // ship's current position.
        float scoreForPingAt = AiConfig.instance.scoreForSnipeWeight.Evaluate(Vector3.Distance(movePosition, objectiveLocation) / desiredRange) * AiConfig.instance.distanceWeight;
        float scoreForPingTravel = AiConfig.instance.scoreForDistanceWeight.Evaluate(Vector3.Distance(ship.transform.position, movePosition) / desiredRange) * AiConfig.instance.distanceWeight;
        return scoreForPingAt - scoreForPingTravel + GetOtherModifiers(blackboard, movePosition, enemyWeight, friendlyWeight);
    }

    private static float GetOtherModifiers(FleetAiBlackboard blackboard, Vector3 targetLocation, float enemyWeight, float friendlyWeight) {
        float terrainValue = 0f;
        // Each collider counts once, by the first component that matches, in the order Asteroid,
        // AsteroidCloud, DustCloud. Colliders with none of these add nothing.
        for (int i = 0; i < Physics2D.OverlapCircleNonAlloc(targetLocation, 2f, terrainColliders, LayerConfig.instance.moveRaycastLayers); i++) {
            if (terrainColliders[i].GetComponent<Asteroid>()) {
                terrainValue += AiConfig.instance.asteroidWeight;
            }
            else if (terrainColliders[i].GetComponent<AsteroidCloud>()) {
                terrainValue += AiConfig.instance.hostileTerrainWeight;
            }
            else if (terrainColliders[i].GetComponent<DustCloud>()) {
                terrainValue += AiConfig.instance.beneficalTerrainWeight;
            }
        }
        // Threat 3 with enemyWeight 2 gives -6, and friendly 1 with friendlyWeight 1 gives +1.
        float threatValue = -blackboard.threatMap.GetThreatScore(targetLocation) * enemyWeight;
        float friendlyValue = blackboard.friendlyMap.GetThreatScore(targetLocation) * friendlyWeight;
        return terrainValue + threatValue + friendlyValue;
    }

    public static bool NewLocationBetter(float oldScore, float newScore, float additionalModifier = 0f) {
        // Inertia always raises the bar. With moveInertia 0.2, an old score of 10 must be beaten
        // by more than 12 and one of -10 by more than -8, before additionalModifier is added.
        float comparison = (oldScore < 0 ? oldScore * (1f - AiConfig.instance.moveInertia) : oldScore * (1f + AiConfig.instance.moveInertia)) + additionalModifier;
        return newScore > comparison;
    }

    /// <summary>
    /// For a ship at the origin, target (30,0) and range 10, this returns (10,0). Targets within
    /// range come back unchanged.
    /// </summary>
    public static Vector3 GetClosestMovePoint(Ship ship, Vector3 targetLocation, float range) {
        if (Vector3.Distance(ship.transform.position, targetLocation) > range) {
            return (targetLocation - ship.transform.position).normalized * range + ship.transform.position;
        }
        else {
            return targetLocation;
        }
    }
}
