/*
 * Runs an untimed mode decided by capture zones held through ZoneManager: the match ends when all
 * zones are captured or when too few fleets remain. Score, winner order and objective targets are
 * read from ZoneManager's state rather than kept here, and this constructor sets neither faction
 * role nor timeLeft.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleMode : GameMode
{
    int targetScore;

    public BattleMode(GameModeData data)
    {
        this.gameModeData = data;
    }

    /// <summary>
    /// HasTime is not overridden, so the base false stands, and no time-out test is made here.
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

        if (ZoneManager.instance.capturedAll)
        {
            return true;
        }
        return false;
    }

    public override List<Objective> GetObjectives(FleetAiHandler handler)
    {
        List<Objective> objectives = new List<Objective>();
        AddBaseGameObjectives(objectives, handler);
        return objectives;
    }

    /// <summary>
    /// 1 only for the faction ZoneManager reports as winning, 0 for every other.
    /// </summary>
    public override float GetScore(int faction)
    {
        return ZoneManager.instance.winningFaction == faction ? 1 : 0;
    }

    /// <summary>
    /// Keeps ZoneManager's ranking order but drops any faction whose mothership is gone; a ranking
    /// [1, 0] with only faction 0 still alive becomes [0].
    /// </summary>
    public override List<int> GetWinningDescending()
    {
        List<int> factions = CheckFactionsRemaining();
        List<int> ordered = ZoneManager.instance.GetHighestFactions();

        for (int i = ordered.Count - 1; i >= 0; --i)
        {
            if (!factions.Contains(ordered[i]))
            {
                ordered.RemoveAt(i);
            }
        }

        return ordered;
    }

    public override List<GameObject> GetObjectiveTargets(int faction)
    {
        List<GameObject> targets = new List<GameObject>();
        for (int i = 0; i < ZoneManager.instance.GetCaptureZones().Count; ++i)
        {
            targets.Add(ZoneManager.instance.GetCaptureZones()[i].gameObject);
        }
        return targets;
    }

    public override string GetObjectiveDescription(int faction)
    {
        return "Capture";
    }

    /// <summary>
    /// Mirrored bands on the second range, 0.18–0.33 and 0.67–0.82, each 0.15 wide and 0.18 from
    /// its edge.
    /// </summary>
    public override Bounds DetermineFactionSpawnArea(MapController map, int faction)
    {
        if (faction == (int)Player.Faction.Left)
        {
            return map.GetSpawnBounds(0.35f, 0.65f, 0.18f, 0.33f);
        }
        else
        {
            return map.GetSpawnBounds(0.35f, 0.65f, 0.67f, 0.82f);
        }
    }

    /// <summary>
    /// 1.5 times the base value, the largest of the modes shown.
    /// </summary>
    public override float CapturePointCountModifier()
    {
        return 1.5f;
    }
}
