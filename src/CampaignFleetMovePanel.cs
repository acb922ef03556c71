/*
 * Shows a fleet's possible moves on the campaign map and turns clicks into move orders.
 * DisplayMove stores the fleet, and DisplayNodeMove collects the discovered nodes within the
 * fleet's speed of a start node, then redraws a range marker, one animated line per candidate and
 * fixed lines along any plotted path. In single mode a click on a candidate issues a move order at
 * once; in multi-move mode each click appends the node to selectedMoves and redraws from it, and
 * FinishMulti orders the first step and passes the later steps on as planned moves. CleanVisuals
 * rebuilds all visuals on each redraw, and Cleanup resets state and hides the panel once the fleet
 * is no longer a selected, unacted fleet on the player's turn.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CampaignFleetMovePanel : MonoBehaviour, IPointerClickHandler, IDragHandler {

  /// <summary>
  /// Multiplier applied to the drag delta, measured as a screen percentage, when panning the camera
  /// in OnDrag.
  /// </summary>
  public float moveRate;
  public AnimationCurve forgivenessRate;

  public GameObject multiMoveUi;
  /// <summary>
  /// Objects hidden while a multi-move path is being plotted; Cleanup shows them again.
  /// </summary>
  public GameObject[] multiSuppressed;

  /// <summary>
  /// Nodes the fleet may move to next from currentNode; a click only counts when it hits one of
  /// these.
  /// </summary>
  private List<MapNode> possibleMoves = new List<MapNode>();
  /// <summary>
  /// Plotted multi-move path: index 0 is the node the fleet starts on and each later entry is a
  /// chosen step, so Count &gt; 1 means at least one step has been picked.
  /// </summary>
  private List<MapNode> selectedMoves = new List<MapNode>();

  /// <summary>
  /// Candidate lines, which Update shows or hides by suppression; drawnPath holds the plotted path
  /// lines, which it never toggles.
  /// </summary>
  private List<VectorLine> lines = new List<VectorLine>();
  private List<VectorLine> drawnPath = new List<VectorLine>();

  CampaignFleet current;

  GameObject moveRangeDisplay;

  public bool displaying {
    get;
    private set;
  }

  /// <summary>
  /// Counter rather than a flag, so several callers can suppress at once; visuals show only while
  /// it is zero or below, e.g. two Suppress(true) calls need two Suppress(false) calls.
  /// </summary>
  private int suppression;

  private MapNode currentNode;

  private bool multiMoving;

  private List<GameObject> popups = new List<GameObject>();

  void OnDisable() {
    Cleanup();
  }

  /// <summary>
  /// Runs only while the panel is active; any failed condition ends the display, and Cleanup
  /// deactivates the object, which stops these checks.
  /// </summary>
  void Update() {
    if (current == null
       || current.hasActed
       || CampaignOrderManager.instance.processing
       || !current.GetComponentInChildren<CampaignFleetSelection>().selected
       || !CampaignTurnManager.instance.IsPlayersTurn()) {

      Cleanup();
    }
    else {
      moveRangeDisplay.gameObject.SetActive(suppression <= 0);
      for (int i = 0; i < lines.Count; i++) {
        lines[i].active = suppression <= 0;
      }
    }
  }

  public void DisplayMove(CampaignFleet fleet, MapNode targetNode = null) {
    // && binds tighter than ||: an earlier display is cleared unless a multi-move is in progress,
    // and a null fleet always clears it.
    if (displaying && !multiMoving || displaying && fleet == null) {
      Cleanup();
    }

    // A fleet that has already acted gets no display.
    if (fleet != null && !fleet.hasActed) {
      displaying = true;
      gameObject.SetActive(true);
      current = fleet;
      // A target node lets a multi-move draw from the last plotted node instead of the fleet's own
      // position.
      if (targetNode == null) {
        DisplayNodeMove(current.currentNode);
      }
      else {
        DisplayNodeMove(targetNode);
      }
    }
  }

  public void DisplayNodeMove(MapNode mapNode) {
    // The start node is removed because it is not a move.
    possibleMoves = mapNode.GetNearby(current.speed);
    possibleMoves.Remove(mapNode);
    currentNode = mapNode;
    // Iterates backwards so RemoveAt does not skip the entry that shifts into the removed slot.
    for (int i = possibleMoves.Count - 1; i >= 0; i--) {
      if (possibleMoves[i].mapNodeObject.GetSightStatus() == CampaignSightInfo.SightStatus.Undiscovered) {
        possibleMoves.RemoveAt(i);
      }
    }
    // Nodes already on the plotted path are dropped, so the path cannot return to them.
    for (int i = 0; i < selectedMoves.Count; i++) {
      possibleMoves.Remove(selectedMoves[i]);
    }
    // Visuals are cleared first because the Show methods only add to the line and popup lists.
    CleanVisuals();
    ShowMoveRange();
    ShowAvailableMoves();
    ShowUsedMoves();
    multiMoveUi.SetActive(multiMoving);
  }

  /// <summary>
  /// With an empty path this starts multi-move mode: Cleanup resets everything, the suppressed
  /// objects are hidden, and the path is seeded with the fleet's node. multiMoving is set before
  /// DisplayMove, so the later calls in the else branch keep the path instead of clearing it.
  /// </summary>
  public void DisplayMultiMove(CampaignFleet fleet) {
    if (selectedMoves == null || selectedMoves.Count == 0) {
      Cleanup();
      for (int i = 0; i < multiSuppressed.Length; i++) {
        multiSuppressed[i].SetActive(false);
      }

      multiMoving = true;
      selectedMoves.Add(fleet.currentNode);
      DisplayMove(fleet, null);
    }
    else {
      DisplayMove(fleet, selectedMoves[selectedMoves.Count - 1]);
    }
  }

  public void StepBackMulti() {
    if (current == null) {
      return;
    }

    // The seed node is never removed: [A,B,C] becomes [A,B] and redraws from B, while [A] stays as
    // it is and redraws from A.
    if (selectedMoves.Count > 1) {
      selectedMoves.RemoveAt(selectedMoves.Count - 1);
    }
    DisplayMultiMove(current);
  }

  void ShowMoveRange() {
    if (moveRangeDisplay == null) {
      moveRangeDisplay = Instantiate(CampaignConfig.instance.campaignSightRangePrefab);
    }
    moveRangeDisplay.transform.position = currentNode.position;
    // Scale is twice the speed on each axis, e.g. speed 3 gives 6.
    moveRangeDisplay.transform.localScale = current.speed * Vector3.one * 2;
  }

  public void Suppress(bool suppress) {
    suppression = suppress ? suppression + 1 : suppression - 1;
  }

  void ShowAvailableMoves() {
    for (int i = 0; i < possibleMoves.Count; ++i) {
      CreateLine(possibleMoves[i]);
    }
  }

  void ShowUsedMoves() {
    // One segment per consecutive pair: path [A,B,C] draws A→B and B→C.
    if (selectedMoves.Count > 1) {
      for (int i = 0; i < selectedMoves.Count - 1; ++i) {
        CreateUsedLine(selectedMoves[i], selectedMoves[i + 1]);
      }
    }
  }

  void CreateLine(MapNode targetNode) {
    List<Vector3> points = new List<Vector3>();
    // dir points from the target back toward the start, and both ends are pulled inward by
    // lineOffset so the line stops short of each node.
    var dir = (currentNode.position - targetNode.position).normalized;
    points.Add(currentNode.position - dir * CampaignUiConfig.instance.lineOffset);
    points.Add(targetNode.position + dir * CampaignUiConfig.instance.lineOffset);

    LineInfo info;
    // The node's own race, or an empty, undefended node, gets the plain move style; any other node
    // gets the attack style.
    if (targetNode.owner == current.race
       || targetNode.defensiveStrength == 0
       && targetNode.occupiers.Count == 0) {

      info = CampaignUiConfig.instance.campaignMoveLineInfo;
    }
    else {
      info = CampaignUiConfig.instance.campaignMoveAttackInfo;
    }

    VectorLine line = new VectorLine(
      "movePath",
      points,
      info.GetWidth(false),
      LineType.Continuous,
      Joins.Fill
    );
    info.SetupLine(line);
    line.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);

    // This is the exact negation of the style test above, so green lines always have the move
    // style and red lines the attack style.
    bool enemyOccupiersInLocation = targetNode.owner != current.race
                                    && !(targetNode.defensiveStrength == 0
                                    && targetNode.occupiers.Count == 0);

    if (!enemyOccupiersInLocation) {
      line.color = Color.green;
    }
    else {
      line.color = Color.red;
    }

    line.Draw3D();
    lines.Add(line);

    // Unity cannot start a coroutine on an inactive object; DisplayMove activates the panel before
    // drawing.
    if (gameObject.activeSelf) {
      StartCoroutine(
        DrawLine(
          line,
          points[0],
          points[1],
          enemyOccupiersInLocation,
          targetNode.position,
          !enemyOccupiersInLocation && targetNode.hasDistressSignal
        )
      );
    }
  }

  /// <summary>
  /// Path segments always use the move style, are coloured cyan or red by the target node, are not
  /// animated and are not affected by suppression.
  /// </summary>
  void CreateUsedLine(MapNode start, MapNode target) {
    List<Vector3> points = new List<Vector3>();
    var dir = (start.position - target.position).normalized;
    points.Add(start.position - dir * CampaignUiConfig.instance.lineOffset);
    points.Add(target.position + dir * CampaignUiConfig.instance.lineOffset);

    LineInfo info;
    info = CampaignUiConfig.instance.campaignMoveLineInfo;

    VectorLine line = new VectorLine(
      "usedPath",
      points,
      info.GetWidth(false),
      LineType.Continuous,
      Joins.Fill
    );
    info.SetupLine(line);
    line.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);

    bool enemyOccupiersInLocation = target.owner != current.race
                                    && !(target.defensiveStrength == 0
                                    && target.occupiers.Count == 0);

    if (!enemyOccupiersInLocation) {
      line.color = Color.cyan;
    }
    else {
      line.color = Color.red;
    }

    line.Draw3D();
    drawnPath.Add(line);
  }

  /// <summary>
  /// Grows the line from startPos toward endPos over lineDrawSpeed seconds, shaped by
  /// lineDrawCurve, then starts again from zero, looping until CleanVisuals stops all coroutines. A
  /// battle popup appears once progress passes 0.6 and hides when the cycle restarts; a distress
  /// popup is shown for the whole time.
  /// </summary>
  IEnumerator DrawLine(
    VectorLine line,
    Vector3 startPos,
    Vector3 endPos,
    bool battle,
    Vector3 nodePos,
    bool distress = false) {
    Vector3 currentPos = startPos;

    float timePassed = 0;

    GameObject popup = null;
    bool showPopupAlways = false;
    if (battle) {
      popup = Instantiate(
        CampaignUiConfig.instance.battlePopup,
        nodePos,
        Quaternion.identity
      );
      popups.Add(popup);
      popup.SetActive(false);
    }

    if (distress) {
      popup = Instantiate(
        CampaignUiConfig.instance.distressPopup,
        nodePos,
        Quaternion.identity
      );
      popups.Add(popup);
      showPopupAlways = true;
      popup.SetActive(true);
    }

    while (line != null) {
      while (line != null && timePassed < CampaignUiConfig.instance.lineDrawSpeed) {
        // Unscaled time keeps the animation running even when the time scale is zero.
        timePassed += Time.unscaledDeltaTime;
        currentPos = Vector3.Lerp(
          startPos,
          endPos,
          CampaignUiConfig.instance.lineDrawCurve.Evaluate(timePassed / CampaignUiConfig.instance.lineDrawSpeed)
        );

        var newPoints = new List<Vector3>();
        if (popup != null && !showPopupAlways) {
          popup.SetActive(timePassed / CampaignUiConfig.instance.lineDrawSpeed > 0.6f);
        }
        newPoints.Add(startPos);
        newPoints.Add(currentPos);
        line.points3 = newPoints;
        line.Draw3D();

        yield return null;
      }
      timePassed = 0;
    }
  }

  /// <summary>
  /// Coroutines are stopped before the lines are destroyed, so no DrawLine keeps writing to a
  /// destroyed line.
  /// </summary>
  void CleanVisuals() {
    Destroy(moveRangeDisplay);
    moveRangeDisplay = null;
    // The running DrawLine coroutines are stopped with their lines.
    StopAllCoroutines();
    VectorLine.Destroy(drawnPath);
    VectorLine.Destroy(lines);
    lines = new List<VectorLine>();
    drawnPath = new List<VectorLine>();
    for (int i = 0; i < popups.Count; i++) {
      Destroy(popups[i]);
    }
    popups.Clear();
  }

  /// <summary>
  /// The suppressed objects are restored only if multi-move mode was on; current is left set.
  /// </summary>
  void Cleanup() {
    if (multiMoving) {
      for (int i = 0; i < multiSuppressed.Length; i++) {
        multiSuppressed[i].SetActive(true);
      }
    }
    displaying = false;
    multiMoving = false;
    CleanVisuals();
    gameObject.SetActive(false);
    currentNode = null;
    selectedMoves.Clear();
  }

  public void CancelMove() {
    Cleanup();
  }

  /// <summary>
  /// A single move sends no planned path, only the order to the chosen node.
  /// </summary>
  void UseMove(MapNode mapNode) {
    // sloppy way of getting around multi-moves. Since they don't need to plot the first move, they
    // don't send along the planned moves
    current.SetPlannedMoves(null);
    CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), current, mapNode);

    Cleanup();
  }

  /// <summary>
  /// Needs at least one chosen step: for [A,B,C] the planned moves are [B,C] and the order targets
  /// B. Without a step, this only cancels.
  /// </summary>
  public void FinishMulti() {
    if (selectedMoves.Count > 1 && current != null) {
      if (selectedMoves.Count > 1) {
        current.SetPlannedMoves(selectedMoves.GetRange(1, selectedMoves.Count - 1));
      }
      CampaignOrderManager.instance.UseOrder(
        CampaignConfig.instance.GetOrder("move"),
        current,
        selectedMoves[1]
      );
    }
    Cleanup();
  }

  /// <summary>
  /// The new node becomes the last path entry, so DisplayMultiMove redraws the candidates from it.
  /// </summary>
  void UseMultiMove(MapNode mapNode) {
    selectedMoves.Add(mapNode);
    DisplayMultiMove(current);
  }

  public void OnPointerClick(PointerEventData eventData) {
    // don't do anything if we were dragging
    if (eventData.dragging || TouchManager.instance.state == TouchManager.State.DoubleTouch) {
      return;
    }

    // Converts the screen point to a map point on the z = 0 plane, then looks for a node object
    // within a radius that depends on the camera zoom.
    Vector3 touchPos = Camera.main.ScreenToWorldPoint(eventData.position);
    touchPos.z = 0;

    float forgivenessAmount = CampaignUiConfig.instance.forgivenessRate.Evaluate(CameraRig.instance.currentZoom);

    System.Type[] returnTypes = new System.Type[] { typeof(MapNodeObject) };

    GameObject selection = CampaignUiConfig.instance.CheckOverlapInput(touchPos, forgivenessAmount, returnTypes);

    MapNode target = null;

    if (selection != null) {
      MapNodeObject view = selection.GetComponent<MapNodeObject>();
      if (possibleMoves.Contains(view.mapNode)) {
        target = selection.GetComponent<MapNodeObject>().mapNode;
      }
    }

    // A miss in multi-move mode is ignored; in single mode it cancels the move, releases the
    // selection and passes the click on to the background map input.
    if (multiMoving) {
      if (target != null) {
        UseMultiMove(target);
      }
    }
    else {
      if (target != null) {
        UseMove(target);
      }
      else {
        CancelMove();
        CampaignUIManager.instance.ReleaseSelection();
        CampaignMapHandler.instance.GetComponent<BackgroundMapInput>().OnScreenPointerClick(eventData);
      }
    }
  }

  /// <summary>
  /// Dragging pans the camera only with a single touch.
  /// </summary>
  public void OnDrag(PointerEventData eventData) {
    if (TouchManager.instance.state == TouchManager.State.SingleTouch) {
      CameraRig.instance.Move(MathHelper.ScreenPercent(eventData.delta) * moveRate);
    }
  }
}
