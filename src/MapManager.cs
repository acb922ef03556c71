/*
 * Builds a new battle map on the server, one step per frame, and sends each visible change to
 * every client through ClientRpc calls. GenerateNewMap stores the parameters and starts the
 * GenerateMap coroutine. The coroutine clears the old map, sizes the bounds, places the two spawn
 * points, then the capture points, then the terrain, and finally sends a pathfinding rescan. The
 * order matters because capture points and terrain check their distance to spawn points that must
 * already be placed. Each client appends spawned terrain to its own mapObjects list in the order
 * the RPCs arrive, so DestroyTerrain can refer to a terrain piece by its index in that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class MapManager : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds whichever MapManager woke most recently.
    /// </summary>
    public static MapManager instance;
    public MapController map;

    /// <summary>
    /// True from the start of GenerateMap until RpcFinishGeneration has been sent.
    /// </summary>
    public bool generating { get; private set; }

    /// <summary>
    /// Set by GenerateNewMap and read by every generation step, including a coroutine that is
    /// already running.
    /// </summary>
    private MapParameters parameters;

    private void Awake()
    {
        instance = this;
    }

    public void GenerateNewMap(MapParameters parameters, int conflictSize)
    {
        this.parameters = parameters;

        StartCoroutine(GenerateMap(conflictSize));
    }

    /// <summary>
    /// Each yield return null moves the next step to a later frame.
    /// </summary>
    private IEnumerator GenerateMap(int conflictSize)
    {
        generating = true;

        RpcClearOldMap();
        yield return null;

        RpcSetMapBoundSize(conflictSize);
        yield return null;
        GameStateManager.instance.gameMode.GenerateMissionPreTerrain(map, parameters);
        yield return null;

        GenerateSpawnPoints();
        yield return null;

        GenerateCapturePoints();
        yield return null;

        // Waits for the terrain coroutine to finish, which takes at least one frame for each
        // terrain slot.
        yield return StartCoroutine(GenerateTerrain());
        yield return null;
        GameStateManager.instance.gameMode.GenerateMissionPostTerrain(map, parameters);
        yield return null;

        // The scan comes after all terrain is placed so that the pathfinding graph includes it.
        RpcFinishGeneration();

        generating = false;


        var evt = new Dictionary<string, object>();
        evt.Add("size", conflictSize);
        evt.Add("type", parameters.mapName);
        UnityEngine.Analytics.Analytics.CustomEvent("battle_map_generation", evt);
    }

    /// <summary>
    /// The prefab is sent as a type and an index into the MapConfig table instead of as an object.
    /// The spawned copy is appended to mapObjects, which keeps each client's list in the same order
    /// as the spawn calls.
    /// </summary>
    [ClientRpc]
    public void RpcSpawnTerrain(int terrainType, int terrainIndex, Vector3 targetPos, float rotation)
    {
        GameObject terrainToSpawn = MapConfig.instance.terrainEntries[(TerrainInfo.Type)terrainType].entries[terrainIndex];
        var terrain = Instantiate(terrainToSpawn, targetPos, Quaternion.Euler(0, 0, rotation));
        terrain.transform.parent = map.transform;
        mapObjects.Add(terrain);
    }

    [ClientRpc]
    void RpcDestroyTerrainAtIndex(int index)
    {
        // Skips indexes past the end of the list and entries whose object has already been
        // destroyed.
        if ((mapObjects.Count > index) && (mapObjects[index] != null))
        {
            mapObjects[index].GetComponent<ITerrain>().HandleDestruction();
        }
    }

    /// <summary>
    /// Returns the live list, so callers see later spawns and resets.
    /// </summary>
    public List<GameObject> GetMapObjects()
    {
        return mapObjects;
    }

    List<GameObject> mapObjects = new List<GameObject>();

    /// <summary>
    /// Finds the index in the server's list and sends only that number; clients look it up in their
    /// own list. A null object or one that is not in the list sends nothing.
    /// </summary>
    public void DestroyTerrain(GameObject terrain)
    {
        if (terrain == null)
        {
            return;
        }
        int index = mapObjects.IndexOf(terrain);
        if (index != -1)
        {
            RpcDestroyTerrainAtIndex(index);
        }
    }

    /// <summary>
    /// The faction is used directly as an index into spawnPoints.
    /// </summary>
    public Vector3 GetSpawnPoint(int faction)
    {
        return map.spawnPoints[faction].transform.position;
    }

    [ClientRpc]
    public void RpcFinishGeneration()
    {
        AstarPath.active.Scan();
    }

    [ClientRpc]
    void RpcClearOldMap()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount stays the same while
        // this loop runs. Objects that are the level bounds or that carry a Spawnpoint are kept.
        for (int i = 0; i < map.transform.childCount; i++)
        {
            var child = map.transform.GetChild(i);
            if (child.gameObject != map.levelBounds
                && child.GetComponent<Spawnpoint>() == null)
            {
                Destroy(child.gameObject);
            }
        }
    }

    [ClientRpc]
    void RpcSetMapBoundSize(int conflictSize)
    {
        MapController.instance.SetBoundsScale(conflictSize);
    }

    [ClientRpc]
    void RpcResetMapObjects()
    {
        // Clients start a fresh list before the terrain RPCs, so the first spawned piece gets
        // index 0 on every machine.
        mapObjects = new List<GameObject>();
    }

    private void GenerateSpawnPoints()
    {
        Bounds spawnOne = GameStateManager.instance.gameMode.DetermineFactionSpawnArea(map, 0);
        Bounds spawnTwo = GameStateManager.instance.gameMode.DetermineFactionSpawnArea(map, 1);

        // Scales by the larger side of the level bounds; for example, 0.5 with a 100 by 60 level
        // gives 50.
        float minDist = parameters.minMapPercentBetweenSpawns * Mathf.Max(map.levelBounds.GetComponent<Collider2D>().bounds.size.x, map.levelBounds.GetComponent<Collider2D>().bounds.size.y);


        Vector3 teamOnes = map.spawnPoints[0].transform.position;
        Vector3 teamTwos = map.spawnPoints[1].transform.position;

        // Draws both points again until they are strictly farther apart than minDist; the
        // two-argument Vector3 leaves z at 0.
        bool legal = false;
        while (!legal)
        {
            teamOnes = new Vector3(UnityEngine.Random.Range(spawnOne.min.x, spawnOne.max.x), UnityEngine.Random.Range(spawnOne.min.y, spawnOne.max.y));
            teamTwos = new Vector3(UnityEngine.Random.Range(spawnTwo.min.x, spawnTwo.max.x), UnityEngine.Random.Range(spawnTwo.min.y, spawnTwo.max.y));

            legal = Vector3.Distance(teamOnes, teamTwos) > minDist;
        }

        map.spawnPoints[0].transform.position = teamOnes;
        map.spawnPoints[1].transform.position = teamTwos;

        map.spawnPoints[0].GetComponent<Spawnpoint>().facingAngle = GameStateManager.instance.gameMode.gameModeData.spawnPointRotations[0];
        map.spawnPoints[1].GetComponent<Spawnpoint>().facingAngle = GameStateManager.instance.gameMode.gameModeData.spawnPointRotations[1];
    }

    private void GenerateCapturePoints()
    {
        Bounds captureZone = GameStateManager.instance.gameMode.DetermineCaptureZoneBounds(map);

        float minDist = parameters.minMapPercentBetweenCapture * Mathf.Max(map.levelBounds.GetComponent<Collider2D>().bounds.size.x, map.levelBounds.GetComponent<Collider2D>().bounds.size.y); ;

        // A per-player count of 2 doubles to 4; a mode modifier of 1.5 then gives 6, and the
        // conflict-size factor is applied after that. The int Random.Range leaves out its maximum,
        // so 1 is added to let the maximum per player be drawn.
        int numCpts = Mathf.RoundToInt(Random.Range(parameters.minCapturePointsPerPlayer, parameters.maxCapturePointsPerPlayer + 1) * 2.0f * GameStateManager.instance.gameMode.CapturePointCountModifier());
        // This uses the conflict size from GameSetupData, not the conflictSize argument; for
        // example, 6 with a modifier of 0.5 rounds to 3.
        numCpts = Mathf.RoundToInt(numCpts * MapConfig.instance.capturePointConflictSizeMod[GameSetupData.instance.conflictSize]);
        if (numCpts == 0)
        {
            return;
        }

        Vector3[] points = new Vector3[numCpts];

        for (int i = 0; i < points.Length; i++)
        {
            // A point gets up to 20 draws. Each draw must be at least minDist from every earlier
            // point and must pass the spawn check with twice the clearing size.
            int numTries = 0;
            bool added = false;
            while (!added && numTries < 20)
            {
                added = true;
                numTries++;
                points[i] = new Vector3(UnityEngine.Random.Range(captureZone.min.x, captureZone.max.x), UnityEngine.Random.Range(captureZone.min.y, captureZone.max.y));

                // Earlier points that gave up sit at (0,0,1) and still count in this distance
                // check.
                for (int j = i - 1; j >= 0; j--)
                {
                    if (Vector3.Distance(points[i], points[j]) < minDist)
                    {
                        added = false;
                        break;
                    }
                }

                if (added)
                {
                    added = map.CheckDistanceToSpawns(points[i], parameters.spawnZoneClearingSize * 2.0f);
                }
            }

            if (!added)
            {
                // A z of 1 marks a point that found no place; points that were drawn have z equal
                // to 0.
                points[i] = new Vector3(0, 0, 1);
            }
        }

        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].z == 0)
            {
                GameObject point = Instantiate(MapConfig.instance.capturePointPrefab, points[i], Quaternion.identity);
                // Capture points are created through network spawning, unlike terrain, which each
                // client instantiates from an RPC.
                NetworkServer.Spawn(point);
                point.transform.parent = map.transform;

            }
        }
    }

    IEnumerator GenerateTerrain()
    {
        Bounds toSpawnIn = map.GetSpawnBounds(0.85f, 0.85f);
        // The count is the level area times the density; for example, 100 by 60 at 0.01 gives 60
        // slots.
        int numToSpawn = Mathf.RoundToInt(map.levelBounds.GetComponent<Collider2D>().bounds.size.x * map.levelBounds.GetComponent<Collider2D>().bounds.size.y * parameters.terrainDensity);

        RpcResetMapObjects();
        for (int i = 0; i < numToSpawn; i++)
        {
            bool legal = false;
            int numTries = 0;
            Vector3 targetPos = Vector3.zero;
            int terrainType = 0;
            int terrainIndex = 0;
            // Fills terrainType and terrainIndex for the RPC. A null result makes this slot place
            // nothing.
            var randomTerrain = MapConfig.instance.GetRandomTerrain(parameters, ref terrainType, ref terrainIndex);

            while (!legal && numTries < 20 && randomTerrain != null)
            {
                numTries++;

                targetPos = new Vector3(UnityEngine.Random.Range(toSpawnIn.min.x, toSpawnIn.max.x), UnityEngine.Random.Range(toSpawnIn.min.y, toSpawnIn.max.y));

                legal = CheckBounds(targetPos, randomTerrain.GetComponent<ITerrain>().GetRadius() + parameters.minDistanceBetweenTerrain);

                if (legal)
                {
                    // The spawn clearance is widened by the terrain's radius and the minimum gap.
                    legal = map.CheckDistanceToSpawns(targetPos, parameters.spawnZoneClearingSize + randomTerrain.GetComponent<ITerrain>().GetRadius() + parameters.minDistanceBetweenTerrain);
                }
            }

            // After 20 failed draws the slot is skipped, so fewer than numToSpawn pieces can
            // appear.
            if (legal && randomTerrain != null)
            {
                RpcSpawnTerrain(terrainType, terrainIndex, targetPos, randomTerrain.GetComponent<ITerrain>().GetRandomRotation());
            }
            yield return null;
        }
    }

    /// <summary>
    /// Returns true when no collider on the terrain-spawning layers overlaps the circle.
    /// </summary>
    public bool CheckBounds(Vector3 targetPos, float radius)
    {
        return Physics2D.OverlapCircle(targetPos, radius, LayerConfig.instance.terrainSpawningLayers) == null;
    }
}
