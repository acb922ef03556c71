/*
 * Holds tutorial positions, camera settings, prefabs and text entries set in the scene, and
 * exposes them through a static instance assigned in Awake.
 */
using System.Collections.Generic;
using UnityEngine;


public class TutorialConfig : MonoBehaviour 
{
    /// <summary>
    /// Null before this object awakes; if several exist, the last one to awake wins.
    /// </summary>
    public static TutorialConfig instance;

    public Vector3 initialSpawnPos;

    public Vector3 firstAsteroidPos;
    public Vector3 firstDustCloudPos;

    public Vector3 moveTutorialTarget;

    public Vector3 multiMoveTutorialTarget;

    public Vector3 captureZoneTarget;

    public Vector3 firstEnemyTarget;
    public Vector3 secondEnemyTarget;
    public Vector3 thirdEnemyTarget;
    public Vector3 fourthEnemyTarget;
    public Vector3 fifthEnemyTarget;

    public Vector3 captureTutorialCameraPos;
    public float captureTutorialCameraZoom;

    public Power attackPower;

    public GameObject firstShipPrefab;
    public GameObject laserShipPrefab;
    public GameObject repairShipPrefab;
    public GameObject carrierShipPrefab;
    public GameObject beaconPrefab;

    public GameObject firstEnemyShipPrefab;
    public GameObject secondEnemyShipPrefab;
    public GameObject thirdEnemyShipPrefab;

    public GameObject dragHintPrefab;
    public GameObject tapHintPrefab;
    public GameObject uiTapHintPrefab;
   
    public GameObject beaconIndicatorPrefab;

    public List<TutorialEntry> entries;

    #region Monobehaviour Functions

    void Awake()
    {
        instance = this;   
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Linear search that returns the first entry whose entryId matches exactly, or null when none
    /// does, so a later duplicate id is never returned.
    /// </summary>
    public TutorialEntry GetEntry(string id)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].entryId == id)
            {
                return entries[i];
            }
        }
            
        return null;
    }

    #endregion
}

/// <summary>
/// Serializable so entries can be edited as a list in the Inspector; pauseAction is only stored
/// here.
/// </summary>
[System.Serializable]
public class TutorialEntry
{
    public string entryId;

    public string descriptionText;
    public string taskText;

    public bool pauseAction;
}
