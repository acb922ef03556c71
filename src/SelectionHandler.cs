/*
 * Marks a ship as selectable and shows that state: selecting tints its map sprite and fires
 * OnSelect, and a rectangle line is drawn around the ship while it is selected or highlighted for
 * a power. SelectionManager calls Select and Deselect and is told when this object is destroyed;
 * the rectangle exists only for ships of the controlling player that are not turrets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SelectionHandler : MonoBehaviour
{
	public GameObject highlight;

	/// <summary>
	/// Called with true on select and false on deselect; starts as an empty delegate so it can be
	/// invoked without a null check.
	/// </summary>
	public Action<bool> OnSelect = (a) => { };

	public bool selected { get; protected set; }
    public Ship ship { get; private set; }

    private ShipGraphics shipGraphics;
    protected GameObject cursor;
    private InputHandler inputHandler;
    private bool powerDisplay;
    private bool selectionDisplay;
    private Color selectionColor;
    private Vectrosity.VectorLine vectorLine;
    private LineInfo lineInfo;
    private bool showingLine;

    /// <summary>
    /// Looks up the ship, its graphics and input handler in the hierarchy, then decides on the line
    /// one frame later.
    /// </summary>
    IEnumerator Start()
    {
        ship = GetComponentInParent<Ship>();
        shipGraphics = GetComponentInParent<ShipGraphics>();
        selectionColor = FactionManager.instance.GetFactionColor(ship.faction);
        inputHandler = GetComponentInChildren<InputHandler>();

        yield return null;

        if (ship.controllingPlayer.IsControllingPlayer() && ship.shipClass != Ship.Class.Turret)
        {
            SetupVectorline();
            ShowHighlight();
        }
    }

    void OnDestroy()
    {
        // Leaves the selection list first so SelectionManager keeps no destroyed handler, then
        // releases the line.
        SelectionManager.instance.AttemptRemoveFromSelection(this);
        if (vectorLine != null)
        {
            vectorLine.StopDrawing3DAuto();
            Vectrosity.VectorLine.Destroy(ref vectorLine);
        }
        vectorLine = null;
    }

    void Update()
    {
        if (vectorLine == null)
        {
            return;
        }
        // The line's active flag mirrors showingLine every frame.
        vectorLine.active = showingLine;
        if (showingLine)
        {
            // Boxes the map sprite in map view and the normal sprite otherwise, padded by
            // selectionBoxSize on each side and moved one unit along -z. For bounds at z 0 from
            // (0,0) to (2,1) and size .5, the rectangle runs from (-.5,-.5,-1) to (2.5,1.5,-1).
            Bounds shipBounds = ((CameraRig.instance.inMapView) ? ship.shipGraphics.mapObject.GetComponent<SpriteRenderer>().bounds : ship.shipGraphics.normalObject.GetComponent<SpriteRenderer>().bounds);

            vectorLine.MakeRect(shipBounds.min + new Vector3(-1, -1) * UIConfig.instance.selectionBoxSize + Vector3.back, shipBounds.max + new Vector3(1, 1) * UIConfig.instance.selectionBoxSize + Vector3.back);
            vectorLine.Draw3D();
        }
    }

    public virtual void Select()
    {
        // Does nothing when already selected, so OnSelect fires once per change.
        if (selected)
        {
            return;
        }

        selected = true;
        OnSelect(true);
        HandleSelection();
        SetShowSelected(true);
    }

    protected virtual void HandleSelection()
    {
        // Multiplying the faction color by highlightedAmount scales alpha as well; deselection
        // sets alpha back to 1.
        shipGraphics.mapObject.GetComponent<SpriteRenderer>().color = FactionManager.instance.GetFactionColor(GetComponentInParent<Ship>().faction) * ShipConfig.instance.highlightedAmount;
    }

    public virtual void Deselect()
    {
        if (!selected)
        {
            return;
        }
        selected = false;
        OnSelect(false);
        HandleDeselection(); SetShowSelected(false);
    }

    protected virtual void HandleDeselection()
    {
        Color color = FactionManager.instance.GetFactionColor(GetComponentInParent<Ship>().faction) * ShipConfig.instance.dimmedAmount;
        color.a = 1;
        shipGraphics.mapObject.GetComponent<SpriteRenderer>().color = color;
    }

    public virtual InputHandler GetInputHandler()
    {
        return inputHandler;
    }

    public void ShowHighlight()
    {
        // The line shows while a power is targeting this ship or it is selected; the two flags are
        // set independently.
        showingLine = powerDisplay || selectionDisplay;
    }

    public void SetShowPowerSelect(bool powerOn)
    {
        powerDisplay = powerOn;
        ShowHighlight();
    }

    public void SetShowSelected(bool selected)
    {
        selectionDisplay = selected;
        ShowHighlight();
    }

    public string GetSelectedText()
    {
        //name is a hold over for weapon describing ships
        return ship.GetComponent<WeaponComponentHandler>().GetInGameWeaponDescription();
    }

    private void SetupVectorline()
    {
        lineInfo = UIConfig.instance.selectionInfo;
        List<Vector3> points = new List<Vector3>(5);
        vectorLine = new Vectrosity.VectorLine("selection", points, lineInfo.GetWidth(true), Vectrosity.LineType.Continuous, Vectrosity.Joins.Fill);
        lineInfo.SetupLine(vectorLine, false);
        vectorLine.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
        vectorLine.color = selectionColor;
    }
}
