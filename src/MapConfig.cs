/*
 * Holds map prefabs and terrain tables, and picks terrain pieces by weighted chance. Awake indexes
 * terrainData by type, which GetRandomTerrain relies on for every TerrainEntry lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TerrainEntry {
    public TerrainInfo.Type type;
    public GameObject[] entries;

    public GameObject GetRandomEntry() {
        return entries[UnityEngine.Random.Range(0, entries.Length)];
    }
}

public class MapConfig : MonoBehaviour {

    public static MapConfig instance;
    public TerrainEntry[] terrainData;
    public Dictionary<TerrainInfo.Type, TerrainEntry> terrainEntries { get; private set; }
    public List<MapParameters> mapParameters;
    public float[] capturePointConflictSizeMod;

    public GameObject capturePointPrefab;
    public GameObject treasurePrefab;
    public GameObject ambushEscapePrefab;
    public GameObject escortEscapePrefab;

    private void Awake() {
        instance = this;
        terrainEntries = new Dictionary<TerrainInfo.Type, TerrainEntry>();
        for(int i = 0; i < terrainData.Length; i++) {
            // Dictionary.Add throws if two entries share a type.
            terrainEntries.Add(terrainData[i].type, terrainData[i]);
        }
    }

    /// <summary>
    /// Walks the chances, subtracting each miss from the roll: with chances 0.5 and 0.3, a roll of
    /// 0.6 fails the first, becomes 0.1, and picks the second. A roll past the sum of the chances
    /// returns null and leaves both refs unchanged.
    /// </summary>
    public GameObject GetRandomTerrain(MapParameters parameters, ref int terrainType, ref int terrainIndex) {
        float randomVal = UnityEngine.Random.value;
        for(int i = 0; i < parameters.terrainInfo.Count; i++) {
            if(randomVal < parameters.terrainInfo[i].chance) {
                terrainType = (int)parameters.terrainInfo[i].type;
                terrainIndex = UnityEngine.Random.Range(0, terrainEntries[parameters.terrainInfo[i].type].entries.Length);
                return terrainEntries[parameters.terrainInfo[i].type].entries[terrainIndex];
            }
            else {
                randomVal -= parameters.terrainInfo[i].chance;
            }
        }
        return null;
    }
}
