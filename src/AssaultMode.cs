/*
 * Runs a timed mode in which the attacker must destroy a base spawned for the defender before time
 * runs out. GenerateMissionPreTerrain asks the defending player's fleet to spawn the base at a
 * random point in a band on the defender's side and keeps it in spaceBase. Unity's overloaded null
 * comparison makes spaceBase read as null once the base is destroyed, and the end check, score and
 * winner list all hinge on that test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssaultMode : GameMode
{
    /// <summary>
    /// Null until GenerateMissionPreTerrain runs, and reads as null again once the base object is
    /// destroyed.
    /// </summary>
    public GameObject spaceBase;

    public AssaultMode(GameModeData data, int attackingFaction, int defendingFaction)
    {
        this.gameModeData = data;
        timeLeft = data.GetTime();
        this.defendingFaction = defendingFaction;
        this.attackingFaction = attackingFaction;
    }

    /// <summary>
    /// The first test that holds ends the match: fewer than two players, at most one faction with a
    /// mothership, base gone, then time out.
    /// </summary>
    public override bool CheckEndCondition()
    {
        if (PlayerManager.instance.players.Count < 2)
        {
            return true;
        }

        List<int> winners = CheckFactionsRemaining();
        if (winners.Count <= 1)
        {
            return true;
        }

        if (spaceBase == null)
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
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Attack), handler, spaceBase));
        }
        else
        {
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), handler, spaceBase));
        }

        return objectives;
    }

    /// <summary>
    /// Base gone: attacker 1, defender 0; base standing: the reverse.
    /// </summary>
    public override float GetScore(int faction)
    {
        if (faction == defendingFaction)
        {
            return spaceBase == null ? 0 : 1;
        }
        return spaceBase == null ? 1 : 0;
    }

    public override bool HasTime()
    {
        return true;
    }

    /// <summary>
    /// Starts from the factions that still have a mothership and removes the loser. With both
    /// factions alive and the base standing, the attacker is removed, leaving only the defender; a
    /// destroyed base or a defender without a mothership leaves the defender out instead.
    /// </summary>
    public override List<int> GetWinningDescending()
    {
        List<int> factions = CheckFactionsRemaining();

        List<int> ordered = new List<int>(factions);
        if (spaceBase == null)
        {
            ordered.Remove(defendingFaction);
        }
        else if (!factions.Contains(defendingFaction))
        {
            ordered.Remove(defendingFaction);
        }
        else
        {
            ordered.Remove(attackingFaction);
        }

        for (int i = ordered.Count - 1; i >= 0; --i)
        {
            if (!factions.Contains(ordered[i]))
            {
                ordered.RemoveAt(i);
            }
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

        Bounds bounds = DetermineBaseBounds(map);

        spaceBase = defendingPlayer.fleet.SpawnBase(new Vector3(UnityEngine.Random.Range(bounds.min.x, bounds.max.x), UnityEngine.Random.Range(bounds.min.y, bounds.max.y)));
    }

    /// <summary>
    /// The base band mirrors across the second range: 0.08–0.17 for a Left defender, 0.83–0.92 for
    /// a Right one, each 0.09 wide and 0.08 from its edge.
    /// </summary>
    private Bounds DetermineBaseBounds(MapController map)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.4f, 0.6f, 0.08f, 0.17f);
        }

        return map.GetSpawnBounds(0.4f, 0.6f, 0.83f, 0.92f);
    }

    public override void Cleanup()
    {
        GameObject.Destroy(spaceBase);
    }

    /// <summary>
    /// Capture zones fill the stretch between the defender's base and the middle: 0.22–0.5 for
    /// Left, 0.5–0.78 for Right.
    /// </summary>
    public override Bounds DetermineCaptureZoneBounds(MapController map)
    {
        if (defendingFaction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.25f, 0.75f, 0.22f, 0.5f);
        }
        return map.GetSpawnBounds(0.25f, 0.75f, 0.5f, 0.78f);
    }

    /// <summary>
    /// The band depends on both side and role. On the same side the attacker spawns farther out
    /// than the defender would (0.15–0.25 against 0.3–0.4 on Left, 0.75–0.85 against 0.6–0.7 on
    /// Right), and the Right bands mirror the Left ones.
    /// </summary>
    public override Bounds DetermineFactionSpawnArea(MapController map, int faction)
    {
        if (faction == (int)Player.Faction.Left)
        {
            if (faction == attackingFaction)
            {
                return map.GetSpawnBounds(0.3f, 0.7f, 0.15f, 0.25f);
            }
            else
            {
                return map.GetSpawnBounds(0.3f, 0.7f, 0.3f, 0.4f);
            }
        }
        else
        {
            if (faction == attackingFaction)
            {
                return map.GetSpawnBounds(0.3f, 0.7f, 0.75f, 0.85f);
            }
            else
            {
                return map.GetSpawnBounds(0.3f, 0.7f, 0.6f, 0.7f);
            }
        }
    }

    public override List<GameObject> GetObjectiveTargets(int faction)
    {
        List<GameObject> targets = new List<GameObject>();
        targets.Add(spaceBase);
        return targets;
    }

    public override string GetObjectiveDescription(int faction)
    {
        if (faction == attackingFaction)
        {
            return "Destroy";
        }
        else
        {
            return "Defend";
        }
    }
}
