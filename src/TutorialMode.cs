/*
 * Runs an open-ended tutorial match whose scoring, winners and objectives come from ZoneManager's
 * capture zones rather than from state kept by the mode.
 */
using System.Collections.Generic;
using UnityEngine;

//mode for tutorial
//can capture all capture points
public class TutorialMode : GameMode {
    public TutorialMode(GameModeData data) {
        this.gameModeData = data;
    }

    public override bool CheckEndCondition() {
        // The mode itself never ends the match.
        return false;
    }

    public override List<Objective> GetObjectives(FleetAiHandler handler) {
        List<Objective> retval = new List<Objective>();
        AddBaseGameObjectives(retval, handler);
        return retval;
    }

    public override float GetScore(int faction) {
        // 1 for ZoneManager's current winner, 0 for every other faction.
        return ZoneManager.instance.winningFaction == faction ? 1 : 0;
    }

    public override List<int> GetWinningDescending() {
        List<int> factionsRemaining = CheckFactionsRemaining();
        List<int> retval = ZoneManager.instance.GetHighestFactions();
        // Keeps only leading factions that are still in play, walking backwards so removals don't
        // skip entries.
        for(int i = retval.Count - 1; i >= 0; i--) {
            if(!factionsRemaining.Contains(retval[i])) {
                retval.RemoveAt(i);
            }
        }
        return retval;
    }

    public override List<GameObject> GetObjectiveTargets(int faction) {
        List<GameObject> retval = new List<GameObject>();
        // Every capture zone is a target, whatever the faction.
        for(int i = 0; i < ZoneManager.instance.GetCaptureZones().Count; i++) {
            retval.Add(ZoneManager.instance.GetCaptureZones()[i].gameObject);
        }
        return retval;
    }

    public override string GetObjectiveDescription(int faction) {
        return "Capture";
    }

    public override Bounds DetermineFactionSpawnArea(MapController map, int faction) {
        // Both factions share the middle 30% horizontally; Left sits at 20-35% of the height and
        // the other at 65-80%, leaving the centre between them.
        if(faction == (int)Player.Faction.Left) {
            return map.GetSpawnBounds(0.35f, 0.65f, 0.2f, 0.35f);
        }
        else {
            return map.GetSpawnBounds(0.35f, 0.65f, 0.65f, 0.8f);
        }
    }

    public override float CapturePointCountModifier() {
        return 1.3f;
    }
}
