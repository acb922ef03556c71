/*
 * Runs a salvage match in which treasures appear in waves near the map centre and factions score
 * by holding them. GenerateMissionPreTerrain must run before the first wave, since it sets the
 * area that SpawnTreasures samples from. HandleLogic counts a timer down and spawns a wave of up
 * to two treasures whenever the timer expires while below the cap. Each new treasure is also
 * handed to both factions' AI handlers as a capture objective. Interact adds a point to the
 * faction controlling a treasure, and the highest score wins, with ties going to the defender.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

public class SalvageMode : GameMode {
    /// <summary>
    /// One score per faction, indexed by faction number; GetScore and Interact expect 0 or 1.
    /// </summary>
    int[] scores;
    //set in GenerateMissionPreTerrain, used for treasure spawning
    Bounds treasureBounds;
    private const int NUM_TREASURES_PER_WAVE = 2;
    private const float NUM_SECONDS_BETWEEN_WAVES = 30f;
    private const float MIN_DISTANCE_BETWEEN_TREASURE = .1f;
    public List<GameObject> treasures = new List<GameObject>();
    /// <summary>
    /// Seconds until the next wave; it starts at 0, so the first HandleLogic call spawns at once.
    /// </summary>
    private float timePassed = 0;
    private int maxTreasures;

    public SalvageMode(GameModeData data, int attackingFaction, int defendingFaction, int conflictSize) {
        gameModeData = data;
        timeLeft = data.GetTime();
        scores = new int[2];
        this.defendingFaction = defendingFaction;
        this.attackingFaction = attackingFaction;

        // Cap on live treasures: conflict size 0 gives 2, size 1 (or a negative size) gives 3, and
        // 2 and above give 4.
        if (conflictSize == 0)
        {
            maxTreasures = NUM_TREASURES_PER_WAVE;
        }
        else if (conflictSize >= 2)
        {
            maxTreasures = NUM_TREASURES_PER_WAVE * 2;
        }
        else
        {
            maxTreasures = NUM_TREASURES_PER_WAVE + 1;
        }
    }

    public override bool CheckEndCondition() {
        // Prunes destroyed treasures first so the cap and AI objectives count only live ones.
        CheckTreasures();

        if (PlayerManager.instance.players.Count < 2) {
            return true;
        }


        //AI players
        if(CheckFactionsRemaining().Count <= 1) {
            return true;
        }

        if(timeLeft <= 0) {
            return true;
        }

        return false;
    }

    public override List<Objective> GetObjectives(FleetAiHandler handler) {
        List<Objective> retval = new List<Objective>();

        for(int i = 0; i < treasures.Count; i++)
        {
            // Each live treasure yields both a capture and a defend objective for the handler.
            retval.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), handler, treasures[i].gameObject));
            retval.Add(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), handler, treasures[i].gameObject));
        }

        AddBaseGameObjectives(retval, handler);

        return retval;
    }

    void CheckTreasures()
    {
        // Walks backwards so RemoveAt doesn't skip the next entry; Unity's == null is true for
        // destroyed objects.
        for(int i = treasures.Count -1; i >= 0; i--)
        {
            if (treasures[i] == null)
            {
                treasures.RemoveAt(i);
            }
        }
    }

    public override float GetScore(int faction) {
        return scores[faction];
    }

    public override bool HasTime() {
        return true;
    }

    public override List<int> GetWinningDescending() {
        // Picks the highest score among remaining factions, keeping the first one on a tie. If the
        // defender remains and matches that score, only the defender is returned: scores 3 and 3
        // with defender 1 give [1]. Otherwise every remaining faction at that score is returned: 5
        // and 3 give [0].
        int winningFaction = 0;
        List<int> factionsRemaining = CheckFactionsRemaining();
        float winningSalvage = -1;

        for (int i = 0; i < scores.Length; i++) {
            if(scores[i] > winningSalvage && factionsRemaining.Contains(i)) {
                winningSalvage = scores[i];
                winningFaction = i;
            }
        }

        List<int> returnVal = new List<int>();
        if(scores[winningFaction] == scores[defendingFaction] && factionsRemaining.Contains(defendingFaction)) {
            returnVal.Add(defendingFaction);
        }
        else {
            for(int i = 0; i < factionsRemaining.Count; i++) {
                if(scores[factionsRemaining[i]] >= winningSalvage) {
                    returnVal.Add(factionsRemaining[i]);
                }
            }
        }

        return returnVal;
    }

    public override int GetDefaultTurretController() {
        return -1;
    }

    public override void GenerateMissionPreTerrain(MapController map, MapParameters parameters)
    {
        treasureBounds = map.GetSpawnBounds(0.2f, 0.8f, 0.35f, 0.65f);
    }

    void SpawnTreasures()
    {

        // Spacing is 10% of the area's longer side, so a 60x15 area needs treasures 6 apart.
        float minDistance = MIN_DISTANCE_BETWEEN_TREASURE * Mathf.Max(treasureBounds.size.x, treasureBounds.size.y);

        Vector3[] captureSpawns = new Vector3[NUM_TREASURES_PER_WAVE];
        
        //setup capture points
        for (int i = 0; i < NUM_TREASURES_PER_WAVE; i++) {
            int attempts = 0;
            bool isValid = false;

            // Up to 20 tries per spot; spacing is checked only against earlier spots in this wave.
            while (!isValid && attempts < 20)
            {
                isValid = true;
                attempts++;
                captureSpawns[i] = new Vector3(UnityEngine.Random.Range(treasureBounds.min.x, treasureBounds.max.x),
                                                                UnityEngine.Random.Range(treasureBounds.min.y, treasureBounds.max.y));

                //avoid impassable terrain
                isValid = Physics2D.OverlapCircle(captureSpawns[i], 4, LayerConfig.instance.terrainSpawningLayers) == null;

                //avoid each other
                if (isValid) {
                    for (int u = 0; u < i; u++) {
                        if (i == u)
                            continue;

                        if (Vector3.Distance(captureSpawns[i], captureSpawns[u]) <= minDistance) {
                            isValid = false;
                            break;
                        }
                    }
                }
            }

            //if we failed to find a valid placement, don't deploy a treasure
            if(!isValid)
            {
                captureSpawns[i] = new Vector3(0, 0, 1);
            }
        }

        //spawn capture points
        for (int i = 0; i < captureSpawns.Length; i++) {

            //skipped placements are marked with z == 1; a wave stops at the cap
            if(captureSpawns[i].z == 0 && treasures.Count < maxTreasures)
            {
                GameObject treasure = GameObject.Instantiate(MapConfig.instance.treasurePrefab, captureSpawns[i], Quaternion.identity);
                // Configured, network-spawned, then reset before being tracked; a faction of -1
                // falls outside the score range Interact accepts.
                treasure.GetComponent<TreasureZone>().defaultControllingFaction = -1;
                NetworkServer.Spawn(treasure);
                treasure.GetComponent<TreasureZone>().Reset();
                treasures.Add(treasure);

                // Players without a FleetAiHandler are skipped, so only AI-driven factions get the
                // new capture objective.
                if(PlayerManager.instance.GetPlayerFromFaction(attackingFaction).GetComponent<FleetAiHandler>() != null) {
                    Objective cp = new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), PlayerManager.instance.GetPlayerFromFaction(attackingFaction).GetComponent<FleetAiHandler>(), treasure);
                    PlayerManager.instance.GetPlayerFromFaction(attackingFaction).GetComponent<FleetAiHandler>().AddObjective(cp);
                }

                if (PlayerManager.instance.GetPlayerFromFaction(defendingFaction).GetComponent<FleetAiHandler>() != null) {
                    Objective cp = new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), PlayerManager.instance.GetPlayerFromFaction(defendingFaction).GetComponent<FleetAiHandler>(), treasure);
                    PlayerManager.instance.GetPlayerFromFaction(defendingFaction).GetComponent<FleetAiHandler>().AddObjective(cp);
                }
            }
        }
    }

    public override void Cleanup() {
        for(int i = 0; i < treasures.Count; i++)
        {
            GameObject.Destroy(treasures[i]);
        }

        // Replaced with a new list, so later cap checks start from zero.
        treasures = new List<GameObject>();
    }

    public override float CapturePointCountModifier() {
        return 0.5f;
    }

    public override Bounds DetermineCaptureZoneBounds(MapController map) {
        // The central 20% of the map in each direction.
        return map.GetSpawnBounds(0.4f, 0.6f, 0.4f, 0.6f);
    }

    public override Bounds DetermineFactionSpawnArea(MapController map, int faction) {
        if (faction == (int)Player.Faction.Left) {
            // The left faction (0) spawns in the bottom band, 10% to 30% of height, reusing the spacing
            // constant as its lower edge; other factions spawn at 70% to 90%.
            return map.GetSpawnBounds(0.3f, 0.7f, MIN_DISTANCE_BETWEEN_TREASURE, 0.3f);
        }
        else {
            return map.GetSpawnBounds(0.3f, 0.7f, 0.7f, 0.9f);
        }
    }

    public override List<GameObject> GetObjectiveTargets(int faction) {
        return new List<GameObject>();
    }

    public override string GetObjectiveDescription(int faction) {
        return "Capture";
    }

    public override void HandleLogic(float timePassed) {
        // The parameter shadows the field, hence the this. prefix. While at the cap the countdown
        // keeps falling, so a slot freed by pruning is refilled on the next call.
        this.timePassed -= timePassed;

        if(this.timePassed <= 0 && treasures.Count < maxTreasures)
        {
            SpawnWave();
        }
    }

    void SpawnWave()
    {
        this.timePassed = NUM_SECONDS_BETWEEN_WAVES;
        SpawnTreasures();
    }

    public override void Interact(GameObject gameObject) {
        if(gameObject.GetComponent<TreasureZone>() != null) {
            int faction = gameObject.GetComponent<TreasureZone>().controllingFaction;

            // A neutral -1 or any other out-of-range faction scores nothing.
            if(faction >= 0 && faction < scores.Length) {
                scores[faction]++;
            }
        }
    }
}
