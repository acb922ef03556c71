/*
 * Holds one faction's shared picture of the battle: enemy ship lists split by sight state, and
 * heatmaps for enemy threat, objectives and friendly strength. FleetAiHandler creates it in Init,
 * calls SetupHeatmap when thinking starts, and calls UpdateBoard at the start of each think cycle.
 * The query methods read whatever the last update stored. They score targets, choose move, scout
 * and mothership locations, and find nearby ships. The heatmaps are null until SetupHeatmap runs,
 * so any threat-based query needs it first. The enemy is taken to be the player whose number is
 * the other of 0 and 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class FleetAiBlackboard
{
    public int faction;

    FleetAiHandler handler;

    private List<GameObject> visibleEnemyShips = new List<GameObject>();
    private List<GameObject> radarEnemyShips = new List<GameObject>();
    private List<GameObject> unseenEnemyShips = new List<GameObject>();
    /// <summary>
    /// A buffer reused by OverlapCircleNonAlloc, which fills at most 20 entries, so any further
    /// overlapping colliders are not seen.
    /// </summary>
    private Collider2D[] terrainColliders;

    /// <summary>
    /// Persists between FindIdealScoutLocation calls and starts at this player's spawn point.
    /// </summary>
    private Vector3 currentScoutLocation;

    public FleetAiBlackboard(int faction, FleetAiHandler handler)
    {
        this.faction = faction;
        this.handler = handler;

        terrainColliders = new Collider2D[20];
        currentScoutLocation = MapManager.instance.map.GetSpawnPoint(handler.player.playerNum).transform.position;
    }

    public Heatmap threatMap { get; private set; }
    public Heatmap objectiveMap { get; private set; }
    public Heatmap friendlyMap { get; private set; }

    public void UpdateBoard()
    {
        // All three lists are replaced with fresh results on each update.
        visibleEnemyShips = SightBlackboard.instance.GetFactionTargets(faction, SightInfo.State.InSight);
        radarEnemyShips = SightBlackboard.instance.GetFactionTargets(faction, SightInfo.State.InRadar);
        unseenEnemyShips = SightBlackboard.instance.GetFactionTargets(faction, SightInfo.State.OutOfRange);

        // The threat map is built from the other player's ships, and the friendly map from this
        // player's own ships.
        threatMap.EvaluateThreat(PlayerManager.instance.GetPlayer(handler.player.playerNum == 0 ? 1 : 0).fleet.ships, handler.showThreatDebug);
        objectiveMap.EvaluateObjectives(handler.objectives, handler.showObjectiveDebug);
        friendlyMap.EvaluateThreat(handler.player.fleet.ships, handler.showFriendlyThreatDebug);
    }

    public void SetupHeatmap()
    {
        // A new Heatmap is created on each call, so a new match starts with empty maps.
        objectiveMap = new Heatmap(30, 22, MapManager.instance.map.GetSpawnBounds(1f,1f));
        threatMap = new Heatmap(50, 30, MapManager.instance.map.GetSpawnBounds(1f, 1f));
        friendlyMap = new Heatmap(50, 30, MapManager.instance.map.GetSpawnBounds(1f, 1f));
    }

    public Vector3 GetMostThreateningFleetPosition()
    {
        return Vector3.zero;
    }

    public float GetMostThreateningFleetScore()
    {
        return 0f;
    }

    /// <summary>
    /// Only ships in sight count; a mothership seen only on radar is not detected.
    /// </summary>
    public bool CanSeeEnemyMothership()
    {
        for (int i = 0; i < visibleEnemyShips.Count; i++)
        {
            if (visibleEnemyShips[i].GetComponent<MothershipHandler>())
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Returns Vector3.zero when no mothership is visible, which looks the same as a real origin
    /// position, so check CanSeeEnemyMothership first.
    /// </summary>
    public Vector3 EnemyMothershipLocation()
    {
        for (int i = 0; i < visibleEnemyShips.Count; i++)
        {
            if (visibleEnemyShips[i].GetComponent<MothershipHandler>())
            {
                return visibleEnemyShips[i].transform.position;
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Peril is 0 with no mothership or when it is out of combat, 0.5 when it is fighting with its
    /// shield up, and 1 when it is fighting with the shield down.
    /// </summary>
    public float GetMothershipPeril()
    {
        if (handler.player == null || handler.player.fleet.mothership == null)
        {
            return 0f;
        }

        if (handler.player.fleet.mothership.GetComponent<Ship>().pathfinder.outOfCombat)
        {
            return 0f;
        }

        if (handler.player.fleet.mothership.GetComponent<Ship>().GetShield().shieldOnline)
        {
            return 0.5f;
        }

        return 1f;
    }

    public float EvaluateDefenseScore(GameObject potentialTarget)
    {
        // An owned zone is worth defending (1) and any other zone is not (0). Ships score 1 and
        // any other target scores 0.5.
        if (potentialTarget.GetComponent<CaptureZone>() != null)
        {
            return potentialTarget.GetComponent<CaptureZone>().controllingFaction == faction ? 1f : 0f;
        }
        else if (potentialTarget.GetComponent<Ship>() != null)
        {
            return 1f;
        }
        else
        {
            return 0.5f;
        }
    }

    /// <summary>
    /// Samples 15 random points in the box spanning start and end, padded by 2 units, and keeps the
    /// best point, or the start if no sample beats it. For example, start (0,0) and end (10,4) give
    /// x in -2..12 and y in -2..6, with z of 0.
    /// </summary>
    public Vector3 FindIdealMoveLocation(Vector3 startPos, Vector3 endPos, float threatTolerance)
    {
        Vector3 bestPosition = startPos;
        float maxDistance = Vector3.Distance(startPos, endPos);
        float bestScore = EvaluateMovePosition(startPos, endPos, maxDistance, threatTolerance);

        int count = 0;
        while (count < 15)
        {
            count++;
            Vector3 newPos = new Vector3(Random.Range(Mathf.Min(startPos.x, endPos.x) - 2f, Mathf.Max(startPos.x, endPos.x) + 2f),
                Random.Range(Mathf.Min(startPos.y, endPos.y) - 2f, Mathf.Max(startPos.y, endPos.y) + 2f));

            float score = EvaluateMovePosition(newPos, endPos, maxDistance, threatTolerance);

            if (score > bestScore)
            {
                bestScore = score;
                bestPosition = newPos;
            }
        }

        return bestPosition;
    }

    public float GetDefenseBonusFromEnemyCenter(Vector3 position)
    {
        GameObject enemyMothership = PlayerManager.instance.GetPlayer(handler.player.playerNum == 0 ? 1 : 0).fleet.mothership;
        if (enemyMothership != null)
        {
            // The curve is evaluated on the distance to the enemy mothership; with no enemy
            // mothership the bonus is a neutral 1.
            return AiConfig.instance.bonusFromEnemyMothershipProximity.Evaluate(Vector3.Distance(position, enemyMothership.transform.position));
        }
        return 1f;
    }

    public float EvaluateNeedForScouting()
    {
        // Returning early on no unseen ships also keeps the division below from being by zero.
        if (unseenEnemyShips.Count == 0)
        {
            return 0f;
        }

        int knownEnemyShips = visibleEnemyShips.Count + radarEnemyShips.Count + unseenEnemyShips.Count;

        // The unseen share of all known enemies. For example, 3 visible, 1 on radar and 4 unseen
        // give 4 / 8 = 0.5.
        return (float)unseenEnemyShips.Count / knownEnemyShips;
    }

    /// <summary>
    /// The score is closeness (maxDistance minus the distance to the target) plus threatTolerance
    /// minus the local threat. For example, 4 units from a target with maxDistance 10, tolerance 3
    /// and threat 1 gives 6 + 2 = 8.
    /// </summary>
    private float EvaluateMovePosition(Vector3 position, Vector3 targetPosition, float maxDistance, float threatTolerance)
    {
        float score = 0f;

        //find vector to target sum to score
        score += maxDistance - Vector3.Distance(position, targetPosition);

        //determine threat at target position and sum to score
        float threatScore = threatMap.GetThreatScore(position);
        score += threatTolerance - threatScore;

        //add exceptions
        int terrainColliderCount = Physics2D.OverlapCircleNonAlloc(position, 1.5f, terrainColliders, LayerConfig.instance.moveRaycastLayers);
        // An asteroid (-10) or asteroid cloud (-5) returns at once, whatever the score so far,
        // while each dust cloud adds 4 and the scan continues.
        for (int i = 0; i < terrainColliderCount; i++)
        {
            if (terrainColliders[i].GetComponent<Asteroid>())
            {
                return -10f;
            }

            else if (terrainColliders[i].GetComponent<AsteroidCloud>())
            {
                return -5f;
            }

            else if (terrainColliders[i].GetComponent<DustCloud>())
            {
                score += 4f;
            }
        }

        return score;
    }

    public float EvaluateAttackScore(GameObject potentialTarget)
    {
        if (potentialTarget.GetComponent<CaptureZone>() != null)
        {
            // Neutral zones (-1) score 0.5, this faction's zones 0 and enemy zones 1.
            if (potentialTarget.GetComponent<CaptureZone>().controllingFaction == -1)
            {
                return 0.5f;
            }
            else if (potentialTarget.GetComponent<CaptureZone>().controllingFaction == faction)
            {
                return 0f;
            }
            else
            {
                return 1f;
            }
        }
        else if (potentialTarget.GetComponent<Ship>() != null)
        {
            return 1f;
        }
        else
        {
            return 0.5f;
        }
    }

    public Ship FindClosestThreateningEnemyShip(Vector3 shipPos, Vector3 targetPos, float maxDistance)
    {
        // Considers every enemy ship, seen or not, unlike FindClosestVisibleEnemyShip.
        return FindClosestShip(shipPos, targetPos, maxDistance, PlayerManager.instance.GetPlayer(handler.player.playerNum == 0 ? 1 : 0).fleet.ships);
    }

    public Ship FindClosestVisibleEnemyShip(Vector3 shipPos, Vector3 targetPos, float range)
    {
        List<Ship> nearbyEnemyShips = new List<Ship>();

        for (int i = 0; i < visibleEnemyShips.Count; i++)
        {
            if (visibleEnemyShips[i] != null)
            {
                nearbyEnemyShips.Add(visibleEnemyShips[i].GetComponent<Ship>());
            }
        }

        return FindClosestShip(shipPos, targetPos, range, nearbyEnemyShips);
    }

    /// <summary>
    /// The range test is measured from targetPos but closeness from shipPos, so the result is the
    /// ship nearest the caller among those near the target. It returns null when none is in range.
    /// </summary>
    public Ship FindClosestShip(Vector3 shipPos, Vector3 targetPos, float range, List<Ship> ships)
    {
        float bestDistance = float.MaxValue;
        Ship closestShip = null;

        for (int i = 0; i < ships.Count; i++)
        {
            float distanceToTarget = Vector3.Distance(targetPos, ships[i].transform.position);
            if (distanceToTarget < range)
            {
                float distanceToShip = Vector3.Distance(shipPos, ships[i].transform.position);
                if (distanceToShip < bestDistance)
                {
                    bestDistance = distanceToShip;
                    closestShip = ships[i];
                }
            }
        }

        return closestShip;
    }

    public float EvaluateMoveToScore(GameObject potentialTarget)
    {
        // Ambush exit points score 1 and everything else scores 0.5.
        if (potentialTarget.GetComponent<AmbushExitPoint>() != null)
        {
            return 1f;
        }
        else
        {
            return 0.5f;
        }
    }

    public Objective FindClosestObjective(Vector3 position, float scoreThreshold)
    {
        // For example, an average score of 4 and a threshold of 1.2 require a score above 4.8.
        // With no staffed objectives the average is 0, so any positive score passes.
        float scoreMinimum = GetObjectivesAverageScore() * scoreThreshold;

        float bestDistance = float.MaxValue;
        Objective closestObjective = null;

        for (int i = 0; i < handler.objectives.Count; i++)
        {
            float distance = Vector3.Distance(position, handler.objectives[i].GetTargetPoint());
            if (distance < bestDistance && handler.objectives[i].combatStrength > 0f && handler.objectives[i].score > scoreMinimum)
            {
                bestDistance = distance;
                closestObjective = handler.objectives[i];
            }
        }

        return closestObjective;
    }

    /// <summary>
    /// Averages only objectives that have combat strength assigned, which are the same ones
    /// FindClosestObjective accepts.
    /// </summary>
    private float GetObjectivesAverageScore()
    {
        float total = 0f;
        int count = 0;
        for (int i = 0; i < handler.objectives.Count; i++)
        {
            if (handler.objectives[i].combatStrength > 0f)
            {
                total += handler.objectives[i].score;
                count++;
            }
        }
        if (count == 0)
        {
            return 0f;
        }
        return total / count;
    }

    public float EvaluateTargetThreat(Vector3 target)
    {
        return threatMap.GetThreatScore(target);
    }

    public float EvaluateTargetFriendlyStrength(Vector3 target)
    {
        return friendlyMap.GetThreatScore(target);
    }

    public Vector3 FindIdealScoutLocation()
    {
        // The current target is kept while friendly strength there stays below 2, so a new one is
        // chosen only once friendly forces have arrived.
        if (friendlyMap.GetThreatScore(currentScoutLocation) < 2f)
        {
            return currentScoutLocation;
        }
        else if (unseenEnemyShips.Count > 0)
        {
            // Otherwise the scout heads to the position of a random enemy that is out of range.
            currentScoutLocation = unseenEnemyShips[Random.Range(0, unseenEnemyShips.Count)].transform.position;
            return currentScoutLocation;
        }
        else
        {
            Vector3 minimum = MapManager.instance.map.spawnPoints[0].GetPosition(Vector3.zero);
            Vector3 maximum = MapManager.instance.map.spawnPoints[1].GetPosition(Vector3.zero);
            Vector3 center = (minimum + maximum) / 2f;
            Vector3 distance = minimum - maximum;
            // The fallback box spans the first two spawn points, enlarged 1.2 times. For example,
            // spawns (-10,0) and (10,6) give centre (0,3) and size (24, 7.2).
            Bounds homeBounds = new Bounds(center, new Vector3(Mathf.Abs(distance.x * 1.2f), Mathf.Abs(distance.y * 1.2f)));
            currentScoutLocation = new Vector3(Random.Range(homeBounds.min.x, homeBounds.max.x), Random.Range(homeBounds.min.y, homeBounds.max.y));
            return currentScoutLocation;
        }
    }

}
