/*
 * Runs a timed mode in which the attacking faction tries to reach an exit zone on the defender's
 * side while the defender tries to stop it. GenerateMissionPreTerrain picks a band by defender
 * side, draws a random point clear of the spawn zones, spawns the networked exit prefab and keeps
 * its AmbushExitPoint in exitPoint. That field then drives the end check, the score, the winner
 * list, the AI objectives and Cleanup, so the mission must be generated before any of them runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AmbushMode : GameMode
{
    private const int NUM_TREASURES = 2;
    private const float MIN_DISTANCE_BETWEEN_TREASURE = 0.1f;

    /// <summary>
    /// Within this class only SpawnEscapeArea assigns it, so it is null until the mission is
    /// generated.
    /// </summary>
    public AmbushExitPoint exitPoint;

    public AmbushMode(GameModeData data, int attackingFaction, int defendingFaction)
    {
        this.gameModeData = data;
        timeLeft = data.GetTime();
        this.defendingFaction = defendingFaction;
        this.attackingFaction = attackingFaction;
    }

    /// <summary>
    /// The first test that holds ends the match: escape, fewer than two players, at most one
    /// faction with a mothership, then timeLeft at or below zero after TickTime.
    /// </summary>
    public override bool CheckEndCondition()
    {
        if (exitPoint.escaped)
        {
            return true;
        }

        if (PlayerManager.instance.players.Count < 2)
        {
            return true;
        }
        
        List<int> winners = CheckFactionsRemaining();
        if (winners.Count <= 1)
        {
            return true;
        }

        if (timeLeft <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// All or nothing on the escape: if it happened, the attacker gets 1 and the defender 0;
    /// otherwise the reverse, even while the match is still running.
    /// </summary>
    public override float GetScore(int faction)
    {
        if (faction == defendingFaction)
        {
            return exitPoint.escaped ? 0 : 1;
        }
        return exitPoint.escaped ? 1 : 0;
    }

    public override bool HasTime()
    {
        return true;
    }

    /// <summary>
    /// Returns exactly one faction. The defender is listed only if it still has a mothership and no
    /// escape happened; in every other case the attacker is listed, whether or not its own
    /// mothership survives.
    /// </summary>
    public override List<int> GetWinningDescending()
    {
        List<int> factions = CheckFactionsRemaining();
        List<int> ordered = new List<int>();
        if (factions.Contains(defendingFaction) && !exitPoint.escaped)
        {
            ordered.Add(defendingFaction);
        }
        else
        {
            ordered.Add(attackingFaction);
        }
        return ordered;
    }

    public override int GetDefaultTurretController()
    {
        return defendingFaction;
    }

    public override void GenerateMissionPreTerrain(MapController map, MapParameters parameters)
    {
        Player defendingPlayer = PlayerManager.instance.GetPlayerFromFaction(defendingFaction);
        Bounds bounds = DetermineEscapeArea(map, parameters);
        SpawnEscapeArea(bounds, map, parameters);
    }

    /// <summary>
    /// The two bands mirror each other on the first range, 0.3–0.4 for a Left defender against
    /// 0.6–0.7 for a Right one.
    /// </summary>
    private Bounds DetermineEscapeArea(MapController map, MapParameters parameters)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.3f, 0.4f, 0.3f, 0.7f);
        }
        else
        {
            return map.GetSpawnBounds(0.6f, 0.7f, 0.3f, 0.7f);
        }
    }

    private void SpawnEscapeArea(Bounds toSpawnIn, MapController map, MapParameters parameters)
    {
        bool legal = false;
        Vector3 loc = Vector3.zero;

        // Keeps drawing random points in the bounds until CheckDistanceToSpawns accepts one at
        // twice the spawn clearing size, for example 10 for a clearing size of 5; the loop exits
        // only on acceptance.
        while (!legal)
        {
            legal = true;
            loc = new Vector3(UnityEngine.Random.Range(toSpawnIn.min.x, toSpawnIn.max.x),
                                UnityEngine.Random.Range(toSpawnIn.min.y, toSpawnIn.max.y));
            legal = map.CheckDistanceToSpawns(loc, parameters.spawnZoneClearingSize * 2);
        }
        GameObject zone = GameObject.Instantiate(MapConfig.instance.ambushEscapePrefab, loc, Quaternion.identity);
        // Here the attacker is the escaping faction, unlike EscortMode, where the defender's
        // convoy escapes.
        zone.GetComponent<AmbushExitPoint>().SetEscapingFaction(attackingFaction);
        NetworkServer.Spawn(zone);
        exitPoint = zone.GetComponent<AmbushExitPoint>();
    }

    public override void Cleanup()
    {
        GameObject.Destroy(exitPoint.gameObject);
    }

    /// <summary>
    /// Capture zones sit next to the middle on the defender's side: 0.4–0.5 for Left, 0.5–0.6 for
    /// Right.
    /// </summary>
    public override Bounds DetermineCaptureZoneBounds(MapController map)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.4f, 0.5f, 0.3f, 0.7f);
        }
        return map.GetSpawnBounds(0.5f, 0.6f, 0.3f, 0.7f);
    }

    /// <summary>
    /// Depends only on side, not on role; the Left band 0.32–0.36 and the Right band 0.72–0.76 are
    /// not mirror images.
    /// </summary>
    public override Bounds DetermineFactionSpawnArea(MapController map, int faction)
    {
        if (faction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.32f, 0.36f, 0.35f, 0.65f);
        }
        return map.GetSpawnBounds(0.72f, 0.76f, 0.35f, 0.65f);
    }

    public override List<Objective> GetObjectives(FleetAiHandler handler)
    {
        List<Objective> objectives = new List<Objective>();
        AddBaseGameObjectives(objectives, handler);

        if (handler.player.faction == attackingFaction)
        {
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Attack), handler, exitPoint.gameObject));
        }
        else
        {
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), handler, exitPoint.gameObject));
        }

        return objectives;
    }

    public override List<GameObject> GetObjectiveTargets(int faction)
    {
        List<GameObject> targets = new List<GameObject>();
        targets.Add(exitPoint.gameObject);
        return targets;
    }

    /// <summary>
    /// Each side sees the one shared target from its own role: the attacker's way out, the
    /// defender's enemy escape point.
    /// </summary>
    public override string GetObjectiveDescription(int faction)
    {
        if (faction == attackingFaction)
        {
            return "Your Escape Point";
        }
        else
        {
            return "Enemy Escape Point";
        }
    }
    
    /// <summary>
    /// Half the base value of 1; BattleMode uses 1.5.
    /// </summary>
    public override float CapturePointCountModifier()
    {
        return 0.5f;
    }
}
