/*
 * Keeps layer masks and layer names, set in the Unity inspector, in one component that Awake
 * publishes through a static reference for other code.
 */
using UnityEngine;

public class LayerConfig : MonoBehaviour {

    /// <summary>
    /// Null until some LayerConfig runs Awake; if several exist, the last one to wake stays here.
    /// </summary>
    public static LayerConfig instance;

    public LayerMask losBlockingLayers;
    public LayerMask movementBlockingLayers;
    public LayerMask movementDragCollisionLayers;
    public LayerMask touchLayer;
    public LayerMask orderLayers;
    public LayerMask spawnBlockingLayers;
    public LayerMask zoneLayers;
    public LayerMask pointDefenseLayers;
    public LayerMask terrainSpawningLayers;
    public LayerMask terrainLayers;
    public LayerMask strikecraftLayers;

    public string alwaysVisibleUILayerName;
    public string fogLayerName;
    public string mapVisibleLayerName;
    public string ordnanceLayerName;

    public LayerMask moveRaycastLayers;
    public LayerMask shipLayers;

    void Awake()
    {
        instance = this;
    }
}
