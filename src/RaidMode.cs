/*
 * Runs a timed mode in which the attacker tries to take all treasure zones placed on the
 * defender's side while the defender holds them. GenerateMissionPreTerrain spawns up to
 * NUM_TREASURES networked treasure objects with the defender as default controller and keeps them
 * in treasures. CheckEndCondition prunes destroyed entries from that list before testing it, and
 * GetScore, GetWinningDescending and GetObjectives read the list as last pruned.
 * GetObjectiveTargets hands out the list itself, and Cleanup replaces it with an empty one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class RaidMode : GameMode
{
    private const int NUM_TREASURES = 2;
    private const float MIN_DISTANCE_BETWEEN_TREASURE = 0.1f;

    /// <summary>
    /// Null until SpawnTreasures creates it; entries may read as null between a treasure's
    /// destruction and the next CheckTreasures.
    /// </summary>
    public List<GameObject> treasures;

    public RaidMode(GameModeData data, int attackingFaction, int defendingFaction)
    {
        this.gameModeData = data;
        timeLeft = data.GetTime();
        this.defendingFaction = defendingFaction;
        this.attackingFaction = attackingFaction;
    }

    /// <summary>
    /// Pruning comes first so the empty-list test below sees only surviving treasures; then fewer
    /// than two players, one or no faction left, no treasures, and time out.
    /// </summary>
    public override bool CheckEndCondition()
    {
        CheckTreasures();
        if (PlayerManager.instance.players.Count < 2)
        {
            return true;
        }
        List<int> winners = CheckFactionsRemaining();
        if (winners.Count <= 1)
        {
            return true;
        }

        if (treasures.Count == 0)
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

        for (int i = 0; i < treasures.Count; ++i)
        {
            if (handler.player.faction == attackingFaction)
            {
                objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), handler, treasures[i]));
            }
            else
            {
                objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), handler, treasures[i]));
            }
        }
        return objectives;
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be visited; Unity's overloaded
    /// null test catches destroyed objects.
    /// </summary>
    private void CheckTreasures()
    {
        for (int i = treasures.Count - 1; i>= 0; --i)
        {
            if (treasures[i] == null)
            {
                treasures.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The defender scores 1 while any treasure remains, the attacker 1 once none do.
    /// </summary>
    public override float GetScore(int faction)
    {
        if (faction == defendingFaction)
        {
            return treasures.Count > 0 ? 1 : 0;
        }
        return treasures.Count == 0 ? 1 : 0;
    }

    public override bool HasTime()
    {
        return true;
    }

    /// <summary>
    /// With a single faction left it is returned alone, whatever the treasure state. Otherwise the
    /// loser is removed from a copy: with both factions left and one treasure standing, only the
    /// defender remains.
    /// </summary>
    public override List<int> GetWinningDescending()
    {
        List<int> factions = CheckFactionsRemaining();

        if (factions.Count == 1)
        {
            return factions;
        }

        List<int> ordered = new List<int>(factions);
        if (treasures.Count == 0)
        {
            ordered.Remove(defendingFaction);
        }
        else
        {
            ordered.Remove(attackingFaction);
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
        Bounds bounds = DetermineTreasureBounds(map, parameters);
        SpawnTreasures(map, bounds, parameters);
    }

    /// <summary>
    /// The treasure band is the defender's outer strip on the first range, 0.1–0.3 for Left and
    /// 0.7–0.9 for Right, beyond its own spawn band; the constant is used here only as the 0.1
    /// edge.
    /// </summary>
    private Bounds DetermineTreasureBounds(MapController map, MapParameters parameters)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(MIN_DISTANCE_BETWEEN_TREASURE, 0.3f, MIN_DISTANCE_BETWEEN_TREASURE, 0.9f);
        }
        return map.GetSpawnBounds(0.7f, 0.9f, MIN_DISTANCE_BETWEEN_TREASURE, 0.9f);
    }

    private void SpawnTreasures(MapController map, Bounds toSpawnIn, MapParameters parameters)
    {
        treasures = new List<GameObject>();
        // The separation is 0.1 of the larger side of the level collider; a 200 by 120 level gives
        // 20 units.
        float minDist = MIN_DISTANCE_BETWEEN_TREASURE * Mathf.Max(map.levelBounds.GetComponent<Collider2D>().bounds.size.x, map.levelBounds.GetComponent<Collider2D>().bounds.size.y);
        Vector3[] locs = new Vector3[NUM_TREASURES];
        for (int i = 0; i < NUM_TREASURES; ++i)
        {
            int count = 0;
            bool legalLoc = false;
            // Each treasure gets up to 20 random draws; a draw fails if it lies within minDist of
            // an earlier treasure's point or CheckDistanceToSpawns rejects it at twice the spawn
            // clearing size.
            while (!legalLoc && count < 20)
            {
                legalLoc = true;
                ++count;
                locs[i] = new Vector3(UnityEngine.Random.Range(toSpawnIn.min.x, toSpawnIn.max.x),
                                                                UnityEngine.Random.Range(toSpawnIn.min.y, toSpawnIn.max.y));
                for (int j = i - 1; j >= 0; --j)
                {
                    if (Vector3.Distance(locs[i], locs[j]) < minDist)
                    {
                        legalLoc = false;
                        break;
                    }
                }
                if (legalLoc)
                {
                    legalLoc = map.CheckDistanceToSpawns(locs[i], parameters.spawnZoneClearingSize * 2);
                }
            }
            if (!legalLoc)
            {
                // z = 1 marks a treasure that found no place; the spawn loop below skips any point
                // whose z is not 0, so fewer than NUM_TREASURES may exist, and with none the next
                // end check ends the match.
                locs[i] = new Vector3(0, 0, 1);
            }
        }

        for (int i = 0; i < locs.Length; ++i)
        {
            if (locs[i].z == 0)
            {
                GameObject zone = GameObject.Instantiate(MapConfig.instance.treasurePrefab, locs[i], Quaternion.identity);
                zone.GetComponent<TreasureZone>().defaultControllingFaction = defendingFaction;
                NetworkServer.Spawn(zone);
                zone.GetComponent<TreasureZone>().Reset();
                treasures.Add(zone);
            }
        }
    }

    public override void Cleanup()
    {
        for (int i = 0; i < treasures.Count; ++i)
        {
            GameObject.Destroy(treasures[i]);
        }
        // Treasure counts read 0 afterward, so GetScore favours the attacker from here on.
        treasures = new List<GameObject>();
    }

    /// <summary>
    /// Capture zones mirror about the middle of the first range, 0.3–0.6 for a Left defender and
    /// 0.4–0.7 for a Right one, leaning toward the defender.
    /// </summary>
    public override Bounds DetermineCaptureZoneBounds(MapController map)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.3f, 0.6f, 0.2f, 0.8f);
        }
        return map.GetSpawnBounds(0.4f, 0.7f, 0.2f, 0.8f);
    }

    /// <summary>
    /// On the same side the attacker spawns farther out than the defender would: Left 0.2–0.3
    /// against 0.3–0.4, Right 0.7–0.8 against 0.6–0.7.
    /// </summary>
    public override Bounds DetermineFactionSpawnArea(MapController map, int faction)
    {
        if (faction == (int)Player.Faction.Left)
        {
            if (faction == attackingFaction)
            {
                return map.GetSpawnBounds(0.2f, 0.3f, 0.35f, 0.65f);
            }
            else
            {
                return map.GetSpawnBounds(0.3f, 0.4f, 0.35f, 0.65f);
            }
        }
        else
        {
            if (faction == attackingFaction)
            {
                return map.GetSpawnBounds(0.7f, 0.8f, 0.35f, 0.65f);
            }
            else
            {
                return map.GetSpawnBounds(0.6f, 0.7f, 0.35f, 0.65f);
            }
        }
    }

    public override List<GameObject> GetObjectiveTargets(int faction)
    {
        // The field's own list is returned, so pruning by CheckTreasures shows in a list a caller
        // holds, while the new list Cleanup assigns does not.
        return treasures;
    }

    public override string GetObjectiveDescription(int faction)
    {
        if (faction == attackingFaction)
        {
            return "Capture";
        }
        else
        {
            return "Defend";
        }
    }
}
