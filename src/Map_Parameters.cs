using System.Collections.Generic;
using UnityEngine;

public class MapParameters : ScriptableObject
{
    public string mapName;

    public float spawnZoneClearingSize;

    /// <summary>
    /// Example: a minimum of 2 per player allows 4 points in total before any mode or size
    /// modifiers.
    /// </summary>
    public int minCapturePointsPerPlayer;                                       // The minimum amount of capture points to place in the generated map. Multiplied by 2.0f to get total count
    public int maxCapturePointsPerPlayer;                                       // The maximum amount of capture points to place in the generated map. Multiplied by 2.0f to get total count
    public float minMapPercentBetweenCapture;                                   // The minimum percent of the map that capture points should be spread. Scaled by bigger of X and Y

    /// <summary>
    /// Fraction of the larger level side that the two team spawns must be apart.
    /// </summary>
    public float minMapPercentBetweenSpawns;

    public float minDistanceBetweenTerrain;
    /// <summary>
    /// Terrain pieces per unit of level area.
    /// </summary>
    public float terrainDensity;

    // Config of the amount of each type of terrain that can spawn
    public List<TerrainInfo> terrainInfo;
}

[System.Serializable]
public class TerrainInfo
{
    public enum Type
    {
        Asteroid,
        Dust,
        AsteroidField,
        Tutorial,
    }

    public Type type;
    public float chance;
}
