/*
 * Holds the level's spawn points and playable area, and derives spawn rectangles from that area.
 * Awake caches the bounds collider's box, which every GetSpawnBounds call reads. SetBoundsScale
 * resizes the level for a conflict size and refreshes that cache.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class MapController : MonoBehaviour {

    public static MapController instance;
    public Vector3[] conflictScales;
    public Spawnpoint[] spawnPoints;
    public GameObject levelBounds;
    private Bounds bounds;
    private Vector3 startBoundsScale;

    void Awake() {
        instance = this;
        bounds = levelBounds.GetComponent<Collider2D>().bounds;
        startBoundsScale = levelBounds.transform.localScale;

    }

    public Spawnpoint GetSpawnPoint(int playerNum) {
        return spawnPoints[playerNum];
    }

    public Bounds GetSpawnBounds(float xPercent, float yPercent) {
        return new Bounds(bounds.center, new Vector3(bounds.size.x * xPercent, bounds.size.y * yPercent));
    }

    /// <summary>
    /// Fractions map across the cached bounds: with min (0,0) and size 100x50, ranges 0.2 to 0.8
    /// and 0.35 to 0.65 give a 60x15 box centred at (50,25).
    /// </summary>
    public Bounds GetSpawnBounds(float minX, float maxX, float minY, float maxY) {
        Vector3 spawnSizes = new Vector3(bounds.size.x * (maxX - minX), bounds.size.y * (maxY - minY), 0);
        Vector3 center = new Vector3(bounds.min.x + (maxX + minX) / 2 * bounds.size.x, bounds.min.y + (maxY + minY) / 2 * bounds.size.y, 0);
        return new Bounds(center, spawnSizes);
    }

    /// <summary>
    /// True only when every spawn point lies at least the given distance away.
    /// </summary>
    public bool CheckDistanceToSpawns(Vector3 targetPos, float spawnZoneClearingSize) {
        for(int i = 0; i < spawnPoints.Length; i++) {
            if((Vector3.Distance(spawnPoints[i].transform.position, targetPos)) < spawnZoneClearingSize) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Samples uniformly until a point passes the spawn check with twice the clearing size plus the
    /// buffer; for example, 5 and 2 give 12.
    /// </summary>
    public Vector3 FindLegalPositionNotInSpawn(Bounds bounds, MapParameters parameters, float additionalBuffer = 0) {
        bool isValid = false;
        Vector3 targetPos = Vector3.zero;

        while(!isValid) {
            isValid = true;
            targetPos = new Vector3(UnityEngine.Random.Range(bounds.min.x, bounds.max.x),
                                               UnityEngine.Random.Range(bounds.min.y, bounds.max.y));
            isValid = CheckDistanceToSpawns(targetPos, parameters.spawnZoneClearingSize * 2 + additionalBuffer);
        }

        return targetPos;
    }

    public void SetBoundsScale(int conflictSize) {
        if(conflictSize < conflictScales.Length) {
            // Scales from the size captured in Awake, so repeated calls don't compound; an
            // out-of-range size leaves the level unchanged.
            levelBounds.transform.localScale = new Vector3(conflictScales[conflictSize].x * startBoundsScale.x, conflictScales[conflictSize].y * startBoundsScale.y, 1);
            bounds = levelBounds.GetComponent<Collider2D>().bounds;
        }
    }
}
