/*
 * Runs a mode in which the defender's convoy ship must reach an exit zone on the far side of the
 * map while the attacker tries to destroy it. GenerateMissionPreTerrain places the exit first and
 * then the convoy, both through FindLegalPositionNotInSpawn, storing them in exitPoint and
 * convoyShip. The end check, score, winner list, AI objectives and Cleanup all read those two
 * fields, so the mission must be generated before any of them. Unity's overloaded null comparison
 * makes convoyShip read as null once the ship is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class EscortMode : GameMode
{
    private const int NUM_TREASURES = 2;
    private const float MIN_DISTANCE_BETWEEN_TREASURE = 0.1f;

    /// <summary>
    /// Null before generation and again after the convoy ship is destroyed.
    /// </summary>
    private GameObject convoyShip;
    private EscortExitPoint exitPoint;

    public EscortMode(GameModeData data, int attackingFaction, int defendingFaction)
    {
        this.gameModeData = data;
        timeLeft = data.GetTime();
        this.defendingFaction = defendingFaction;
        this.attackingFaction = attackingFaction;
    }

    /// <summary>
    /// The convoy test comes first and ends the match on its own; then escape, fewer than two
    /// players, at most one faction with a mothership, and time out. HasTime reports false here,
    /// yet timeLeft still ends the match.
    /// </summary>
    public override bool CheckEndCondition()
    {
        if (convoyShip == null)
        {
            return true;
        }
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

    public override List<Objective> GetObjectives(FleetAiHandler handler)
    {
        List<Objective> objectives = new List<Objective>();
        AddBaseGameObjectives(objectives, handler);

        if (handler.player.faction == attackingFaction)
        {
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Attack), handler, convoyShip));
        }
        else
        {
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), handler, convoyShip));
        }

        return objectives;
    }

    /// <summary>
    /// Only survival of the convoy counts, not whether it escaped: a living convoy gives the
    /// defender 1 and the attacker 0, a destroyed one the reverse.
    /// </summary>
    public override float GetScore(int faction)
    {
        if (faction == defendingFaction)
        {
            return convoyShip == null ? 0 : 1;
        }
        return convoyShip == null ? 1 : 0;
    }

    public override bool HasTime()
    {
        return false;
    }
    
    /// <summary>
    /// Returns exactly one faction: the defender if it keeps a mothership and its convoy lives,
    /// otherwise the attacker.
    /// </summary>
    public override List<int> GetWinningDescending()
    {
        List<int> factions = CheckFactionsRemaining();
        List<int> ordered = new List<int>();
        if (factions.Contains(defendingFaction) && convoyShip != null)
        {
            ordered.Add(defendingFaction);
        }
        else
        {
            ordered.Add(attackingFaction);
        }
        return ordered;
    }

    public override void GenerateMissionPreTerrain(MapController map, MapParameters parameters)
    {
        Player defendingPlayer = PlayerManager.instance.GetPlayerFromFaction(defendingFaction);
        Vector3 escapeLoc = DetermineEscapePoint(map, parameters);
        SpawnEscapeArea(escapeLoc);

        Vector3 convoyLoc = DetermineConvoySpawnPoint(map, parameters);
        SpawnConvoyShip(convoyLoc);
    }

    /// <summary>
    /// The exit lies opposite the defender on the first range, 0.7–0.8 when the defender is Left
    /// and 0.2–0.3 when it is Right, so the convoy, which starts on the defender's own side, must
    /// cross the middle.
    /// </summary>
    private Vector3 DetermineEscapePoint(MapController map, MapParameters parameters)
    {
        Bounds bounds;
        if (defendingFaction == (int)Player.Faction.Left)
        {
            bounds = map.GetSpawnBounds(0.7f, 0.8f, 0.2f, 0.8f);
        }
        else
        {
            bounds = map.GetSpawnBounds(0.2f, 0.3f, 0.2f, 0.8f);
        }

        return map.FindLegalPositionNotInSpawn(bounds, parameters, 0);
    }

    private void SpawnEscapeArea(Vector3 position)
    {
        GameObject zone = GameObject.Instantiate(MapConfig.instance.escortEscapePrefab, position, Quaternion.identity);
        // The convoy that escapes through it is the defender's.
        zone.GetComponent<EscortExitPoint>().SetEscapingFaction(defendingFaction);
        NetworkServer.Spawn(zone);
        exitPoint = zone.GetComponent<EscortExitPoint>();
    }

    private void SpawnConvoyShip(Vector3 position)
    {
        convoyShip = PlayerManager.instance.GetPlayerFromFaction(defendingFaction).fleet.SpawnConvoyShip(position);
    }

    /// <summary>
    /// MIN_DISTANCE_BETWEEN_TREASURE serves here only as the 0.1 lower edge, giving 0.1–0.2 for
    /// Left, which mirrors 0.8–0.9 for Right; the call passes 15 where DetermineEscapePoint passes
    /// 0.
    /// </summary>
    private Vector3 DetermineConvoySpawnPoint(MapController map, MapParameters parameters)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.FindLegalPositionNotInSpawn(map.GetSpawnBounds(MIN_DISTANCE_BETWEEN_TREASURE, 0.2f, 0.3f, 0.7f), parameters, 15);
        }
        return map.FindLegalPositionNotInSpawn(map.GetSpawnBounds(0.8f, 0.9f, 0.3f, 0.7f), parameters, 15);
    }

    /// <summary>
    /// The exit is destroyed unconditionally, the convoy only if it still exists, since a destroyed
    /// ship already reads as null.
    /// </summary>
    public override void Cleanup()
    {
        GameObject.Destroy(exitPoint.gameObject);
        if (convoyShip != null)
        {
            GameObject.Destroy(convoyShip.gameObject);
        }
    }

    /// <summary>
    /// One central band for both sides, between the convoy's start and its exit.
    /// </summary>
    public override Bounds DetermineCaptureZoneBounds(MapController map)
    {
        return map.GetSpawnBounds(0.4f, 0.6f, 0.2f, 0.8f);
    }

    /// <summary>
    /// Depends only on side and mirrors across the first range; these bands equal the exit bands,
    /// so the exit always lands in the attacker's spawn range on that axis.
    /// </summary>
    public override Bounds DetermineFactionSpawnArea(MapController map, int faction)
    {
        if (faction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.2f, 0.3f, 0.4f, 0.6f);
        }
        return map.GetSpawnBounds(0.7f, 0.8f, 0.4f, 0.6f);
    }

    /// <summary>
    /// Both factions are shown the exit as their target, while GetObjectives aims the AI at the
    /// convoy ship itself.
    /// </summary>
    public override List<GameObject> GetObjectiveTargets(int faction)
    {
        List<GameObject> targets = new List<GameObject>();
        targets.Add(exitPoint.gameObject);
        return targets;
    }

    public override string GetObjectiveDescription(int faction)
    {
        if (faction == attackingFaction)
        {
            return "Enemy Convoy Target";
        }
        else
        {
            return "Your Convoy Target";
        }
    }
}
