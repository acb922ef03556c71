/*
 * Tracks per-race fog of war over the map's nodes. Entries are created after map setup, and at the
 * start of every race's order phase sight is recomputed for all four races. Afterward, listeners
 * are told through OnSightChanged. A node is Visible when it is owned with non-empty terrain or
 * lies within sight range of an owned structure or fleet. It is Hidden but detected when within
 * the range scaled by the hidden sensor factor or already discovered, and plain Hidden otherwise.
 * Queries report the player race's status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CampaignSightManager : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty delegate so it can be invoked with no subscribers and no null check.
    /// </summary>
    public static System.Action OnSightChanged = () => { };
    public static CampaignSightManager instance;

    public CampaignSightVisualHandler visualHandler;

    /// <summary>
    /// Filled from the map's node list at setup; a node added later gets its entry at the next
    /// sight pass and reads as Undiscovered until then.
    /// </summary>
    Dictionary<MapNode, CampaignSightInfo> sightMap = new Dictionary<MapNode, CampaignSightInfo>();

    void Awake()
    {
        instance = this;
        CampaignMapManager.OnFinishMapSetup += SetupMapVision;
        // Both handlers are removed in OnDestroy, because static events would otherwise keep
        // calling a destroyed manager.
        CampaignTurnManager.OnStartOrderPhase += CheckDetermineSight;
    }

    void OnDestroy()
    {
        CampaignMapManager.OnFinishMapSetup -= SetupMapVision;
        CampaignTurnManager.OnStartOrderPhase -= CheckDetermineSight;
    }

    void SetupMapVision()
    {
        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
        {
            // Dictionary.Add throws on a duplicate key, so each node may appear only once and
            // setup may run only once.
            sightMap.Add(CampaignMapManager.instance.mapNodes[i], new CampaignSightInfo());
        }
    }

    /// <summary>
    /// The race argument is ignored; any race's order phase recomputes sight for every race.
    /// </summary>
    public void CheckDetermineSight(Race.Type type)
    {
        DetermineCurrentSight();
    }

    public void DetermineCurrentSight()
    {
        // Covers the Race.Type values 0 through 3.
        for(int i = 0; i < 4; i++)
        {
            DetermineFactionSight((Race.Type)i);
        }

        OnSightChanged();
    }

    void DetermineFactionSight(Race.Type race)
    {
        List<MapNode> visibleNodes = new List<MapNode>();
        List<MapNode> detectableNodes = new List<MapNode>();
        List<MapNode> emptyNodes = new List<MapNode>();
        List<MapNode> structures = new List<MapNode>();
        List<MapNode> planets = new List<MapNode>();
        float visualRange = CampaignMapManager.instance.GetCampaignRace(race).research.GetSightRange();
        
        List<CampaignFleet> fleets = CampaignMapManager.instance.GetCampaignRace(race).raceAi.GetFleets();

        // The first pass collects sight sources. Owned nodes with a structure, meaning a type
        // other than Empty or Graveyard, go to structures. Owned Empty or Graveyard nodes with
        // non-empty terrain go to planets, which are used only for the light display.
        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
        {
            if (CampaignMapManager.instance.mapNodes[i].owner == race)
            {
                if (CampaignMapManager.instance.mapNodes[i].type != MapNode.Type.Empty && CampaignMapManager.instance.mapNodes[i].type != MapNode.Type.Graveyard)
                {
                    structures.Add(CampaignMapManager.instance.mapNodes[i]);
                }
                else
                {
                    if (CampaignMapManager.instance.mapNodes[i].terrain != MapNode.TerrainType.Empty)
                    {
                        planets.Add(CampaignMapManager.instance.mapNodes[i]);
                    }
                }
            }
        }

        for (int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
        {
            if (!sightMap.ContainsKey(CampaignMapManager.instance.mapNodes[i]))
            {
                sightMap.Add(CampaignMapManager.instance.mapNodes[i], new CampaignSightInfo());
            }
            // Tests run in priority order: ownership, then full range, then scaled range or the
            // discovered flag. For example, with visualRange 10 and hiddenSensorRange 2, a node 15
            // from the nearest source is detectable, and one 25 away is plain hidden unless
            // discovered. Owned nodes with Empty terrain still go through the distance tests.
            if (CampaignMapManager.instance.mapNodes[i].owner == race && CampaignMapManager.instance.mapNodes[i].terrain != MapNode.TerrainType.Empty)
            {
                visibleNodes.Add(CampaignMapManager.instance.mapNodes[i]);                
            }
            else if(CheckVisible(CampaignMapManager.instance.mapNodes[i], structures, fleets, visualRange))
            {
                visibleNodes.Add(CampaignMapManager.instance.mapNodes[i]);
            }
            else if (CheckVisible(CampaignMapManager.instance.mapNodes[i], structures, fleets, visualRange * CampaignConfig.instance.hiddenSensorRange) || CampaignMapManager.instance.mapNodes[i].discovered)
            {
                detectableNodes.Add(CampaignMapManager.instance.mapNodes[i]);
            }
            else
            {
                emptyNodes.Add(CampaignMapManager.instance.mapNodes[i]);                
            }
        }

        for (int i = 0; i < visibleNodes.Count; i++)
        {
            sightMap[visibleNodes[i]].SetSightStatus(CampaignSightInfo.SightStatus.Visible, race);
        }
        for (int i = 0; i < detectableNodes.Count; i++)
        {
            // The extra true argument is what separates detected nodes from the group below, which
            // also gets Hidden.
            sightMap[detectableNodes[i]].SetSightStatus(CampaignSightInfo.SightStatus.Hidden, race, true);
        }
        for (int i = 0; i < emptyNodes.Count; i++)
        {
            sightMap[emptyNodes[i]].SetSightStatus(CampaignSightInfo.SightStatus.Hidden, race);
        }

        // Only the player's race drives the light display, so computing sight for AI races has no
        // visual effect.
        if (race == CampaignPlayerManager.instance.playerRace)
        {
            visualHandler.Display(structures, planets, fleets, visualRange);
        }
    }

    public CampaignSightInfo.SightStatus GetVisualSightState(MapNode mapNode)
    {

        // Nodes without an entry, such as those added after the last sight pass, report
        // Undiscovered.
        if (!sightMap.ContainsKey(mapNode))
        {
            return CampaignSightInfo.SightStatus.Undiscovered;
        }

        return sightMap[mapNode].GetSightStatus(CampaignPlayerManager.instance.playerRace);
    }

    /// <summary>
    /// Uses a strict less-than, so a node exactly at sightRange is not seen. Null fleets are
    /// skipped, and fleets are measured from their current node's position.
    /// </summary>
    bool CheckVisible(MapNode mapNode, List<MapNode> structures, List<CampaignFleet> fleets, float sightRange)
    {
        for(int i = 0; i < structures.Count; i++)
        {
            if(Vector3.Distance(structures[i].position, mapNode.position) < sightRange)
            {
                return true;
            }
        }

        for (int i = 0; i < fleets.Count; i++)
        {
            if(fleets[i] != null && Vector3.Distance(fleets[i].currentNode.position, mapNode.position) < sightRange)
            {
                return true;
            }
        }

        return false;
    }
    

}
