/*
 * Holds a ship's planned path on its AISteering_Path and, for the controlling player only, draws
 * it as a green Vectrosity line while the ship is selected. Init decides whether a line exists and
 * subscribes to the ship's selection events. SetPath stores new nodes and redraws or clears the
 * line, and the line is destroyed with this object.
 */
using UnityEngine;
using Vectrosity;
using System.Linq;
using System.Collections.Generic;

public class FlightPath : MonoBehaviour {

    AISteering_Path path;

    Ship ship;

    SelectionHandler selectionHandler;

    VectorLine vectorLine;

    public float updateFreq = 5;

	// Use this for initialization
	void Awake () {
        path = GetComponent<AISteering_Path>();
	}

    void OnDestroy()
    {
        if (vectorLine != null) {
            VectorLine.Destroy(ref vectorLine);
        }
    }
	
    public void Init(Ship ship)
    {
        this.ship = ship;

        if (ship.controllingPlayer.IsControllingPlayer()) {
            selectionHandler = ship.GetComponentInChildren<SelectionHandler>();
            selectionHandler.OnSelect += ShowFlightPath;

            // Created only for the controlling player's ships, so each drawing path below first
            // checks that the line exists.
            vectorLine = new VectorLine("flightPath", new List<Vector3>(), 0.20f, LineType.Continuous); 
            vectorLine.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
        } 
    }

    public void SetPath(Vector3[] path)
    {
        this.path.pathNodes = path;

        if (vectorLine != null) {
            if (path.Length > 0) {
                ShowFlightPath(true);
            } else {
                ShowFlightPath(false);
            }
        }
    }

    public AISteering_Path GetPath()
    {
        return this.path;
    }

    void ShowFlightPath(bool show)
    {
        if (vectorLine == null) {
            return;
        }

        // The stored nodes are read here, so a later select event can draw a path that was set
        // while the ship was unselected.
        if (show && selectionHandler.selected) {
            vectorLine.points3 = path.pathNodes.ToList();
            vectorLine.SetColor(Color.green);
            vectorLine.Draw3DAuto();
        } else {
            vectorLine.points3 = new List<Vector3>();
            vectorLine.Draw3D();
        }
    }
}
