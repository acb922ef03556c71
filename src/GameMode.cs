/*
 * Defines the shared base for the match modes: subclass constructors fill the faction roles,
 * timeLeft and gameModeData, and the rest of the program calls the overrides for end tests,
 * scoring, winner order, spawn and capture-zone bounds, AI objectives and mission generation. Time
 * is kept only as a countdown that TickTime lowers and the timed modes test in CheckEndCondition.
 * CheckFactionsRemaining and AddBaseGameObjectives are the shared helpers the modes build winner
 * lists and AI objectives from, and GetEndReason turns a finished match into a result line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public abstract class GameMode
{
    /// <summary>
    /// Both roles stay at the int default of 0 in modes whose constructor does not set them, as in
    /// BattleMode.
    /// </summary>
    public int attackingFaction { get; protected set; }
    public int defendingFaction { get; protected set; }

    /// <summary>
    /// Counts down with no floor, so it can go below zero; the timed modes end the match at 0 or
    /// less.
    /// </summary>
    public float timeLeft { get; protected set; }

    public GameModeData gameModeData { get; protected set; }

    protected GameMode()
    {

    }

    public virtual bool HasTime()
    {
        return false;
    }

    public abstract bool CheckEndCondition();

    public virtual List<Objective> GetObjectives(FleetAiHandler handler)
    {
        return new List<Objective>();
    }

    public void TickTime(float timePassed)
    {
        timeLeft -= timePassed;
    }

    /// <summary>
    /// Lists each faction once, in player order, if at least one of its players still has a
    /// mothership. Players of factions 0 (alive), 1 (no mothership) and 1 (alive) give [0, 1]; an
    /// empty player list gives an empty list.
    /// </summary>
    public List<int> CheckFactionsRemaining()
    {
        List<int> factions = new List<int>();
        for (int i = 0; i < PlayerManager.instance.players.Count; ++i)
        {
            if (PlayerManager.instance.players[i].fleet.mothership != null && !factions.Contains(PlayerManager.instance.players[i].faction))
            {
                factions.Add(PlayerManager.instance.players[i].faction);
            }
        }

        return factions;
    }

    public abstract List<int> GetWinningDescending();

    public virtual int GetDefaultTurretController()
    {
        // No default
        return -1;
    }

    /// <summary>
    /// Every faction other than attackingFaction gets the defending rate; where attackingFaction
    /// was never set it is 0, so faction 0 gets the attacking rate.
    /// </summary>
    public virtual float GetSpawnRate(int faction)
    {
        if (faction == attackingFaction)
        {
            return gameModeData.attackingRespawnRate;
        }
        return gameModeData.defendingRespawnRate;
    }

    public virtual void Interact(GameObject gameObject)
    {

    }

    public virtual void Cleanup()
    {

    }

    public virtual void GenerateMissionPostTerrain(MapController map, MapParameters parameters)
    {

    }

    public virtual void GenerateMissionPreTerrain(MapController map, MapParameters parameters)
    {

    }

    public abstract float GetScore(int faction);

    public virtual Bounds DetermineCaptureZoneBounds(MapController map)
    {
        return map.GetSpawnBounds(0.65f, 0.42f);
    }

    public virtual Bounds DetermineFactionSpawnArea(MapController map, int faction)
    {
        return map.GetSpawnBounds(0.2f, 0.55f);
    }

    public virtual List<GameObject> GetObjectiveTargets(int faction)
    {
        return new List<GameObject>();
    }

    public virtual Bounds GetZoneSpawnArea(Bounds baseBounds)
    {
        return new Bounds();
    }

    /// <summary>
    /// Adds one fleet-attack and one scout objective with no target, then a capture and a defend
    /// objective for each capture zone; with 3 zones that makes 2 + 6 = 8 objectives.
    /// </summary>
    protected void AddBaseGameObjectives(List<Objective> objectives, FleetAiHandler handler)
    {
        objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.AttackFleet), handler));
        objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Scout), handler));
        
        for (int i = 0; i < ZoneManager.instance.GetCaptureZones().Count; ++i)
        {
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), handler, ZoneManager.instance.GetCaptureZones()[i].gameObject));
            objectives.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), handler, ZoneManager.instance.GetCaptureZones()[i].gameObject));
        }
    }

    public virtual int GetNumberOfCaptureZones(int numberOfPlayers)
    {
        return 0;
    }

    public virtual string GetObjectiveDescription(int faction)
    {
        return string.Empty;
    }

    public virtual float CapturePointCountModifier()
    {
        return 1;
    }

    /// <summary>
    /// GetEndReason casts an int to this enum, so member positions matter: Battle is 0, Assault 1
    /// and so on, and reordering the members changes which reason an int maps to.
    /// </summary>
    public enum Type
    {
        Battle,
        Assault,
        Escort,
        Raid,
        PlanetaryAssault,
        Salvage,
        Ambush,
        WaveDefence,
        Tutorial
    }

    public virtual void HandleLogic(float timePassed)
    {

    }

    /// <summary>
    /// Returns 0 as soon as any player's mothership is gone, in every mode, and 1 only when every
    /// player still has one; an empty player list yields 1.
    /// </summary>
    public int GetWinningType()
    {
        // 0 for mothership
        // 1 for score
        for (int i = 0; i < PlayerManager.instance.players.Count; ++i)
        {
            if (PlayerManager.instance.players[i].fleet.mothership == null)
            {
                return 0;
            }
        }
        return 1;
    }

    /// <summary>
    /// A mothership loss (winType 0) takes precedence over the mode's own text. Otherwise the mode
    /// picks a pair of texts, by role where roles differ; Battle and Salvage ignore playerAttacker,
    /// and types with no case fall through to the general line. For example, an Assault attacker
    /// who lost gets "Time Ran Out".
    /// </summary>
    public static string GetEndReason(bool won, bool playerAttacker, int gameModeType, int winType)
    {
        if (winType == 0)
        {
            return won ? "Enemy Mothership Destroyed" : "Mothership Lost";
        }
        switch ((Type)gameModeType)
        {
            case Type.Ambush:
                if (playerAttacker)
                {
                    return won ? "Successfully Escaped" : "Failed to Escape";
                }
                else
                {
                    return won ? "Enemy Mothership Destroyed" : "Enemy Mothership Escaped";
                }

            case Type.Assault:
                if (playerAttacker)
                {
                    return won ? "Enemy Base Destroyed" : "Time Ran Out";
                }
                else
                {
                    return won ? "Base Successfully Defended" : "Failed to Defend Base";
                }

            case Type.Battle:
                return won ? "All Points Captured" : "Enemy Captured All Points";

            case Type.Escort:
                if (playerAttacker)
                {
                    return won ? "Enemy Convoy Destroyed" : "Enemy Convoy Escaped";
                }
                else
                {
                    return won ? "Convoy Escaped" : "Convoy Failed to Escape";
                }

            case Type.Raid:
                if (playerAttacker)
                {
                    return won ? "Captured Enemy Mines" : "Time Ran Out";
                }
                else
                {
                    return won ? "Protected Mines Successfully" : "Enemy Captured Mines";
                }

            case Type.Salvage:
                return won ? "Captured More Salvage" : "Failed to Capture Enough Salvage";
        }
        return won ? "The Battle is Yours!" : "Your Fleet is Defeated";
    }
}
