using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Pathfinding;

/// <summary>
/// Handles inputs for moving and rotating the ship.
/// </summary>
public class ShipInputHandler : InputHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
	#region variables
	private const float FORMATION_OFFSET = 3f;
	private const float MIN_SCREEN_PERCENT = 0.014f;
	public int framesToSkip;
	public float rotateDistance;
	public float uiOffset; // the offset to generate movement from in UI
	public float minDistanceForMovement; // the minimum distance a calc'ed movement needs to be in order to not be considered rotation

	private Ship ship;
	private bool dragging;
	private bool hitObstacle;
	private Vector2 lastScreenPos;
	private Vector2 lastPointAddedPos = Vector2.zero;
	private TemporaryOrder potentialOrder;
	private GameObject orderLeader;
	#endregion

	private void Awake() {
		ship = GetComponentInParent<Ship>();
	}

	/// <summary>
	/// On start, adds a listener for when it is the selected unit.
	/// </summary>
	private void Start() {
		selectionHandler = GetComponentInParent<SelectionHandler>();

		selectionHandler.OnSelect += AddMovementOverlays;
	}

	private void AddMovementOverlays(bool selected) {
		if (selected) {
		}
	}

	/// <summary>
	/// Trigger event to select ship if tapped on.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData) {
		if (!ship.CheckVisible()) {
			return;
		}
		SelectionManager.instance.SetSelected(selectionHandler, true, true);
	}

	/// <summary>
	/// Prepare for a drag.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData) {
		dragging = false;
		StartCoroutine(WatchForSingleTouch());
	}

	/// <summary>
	/// Confirm this ship has been selected. Move to the drag location based on input.
	/// </summary>
	/// <param name="eventData">Coordinates of the pointer based on the screen.</param>
	public void OnDrag(PointerEventData eventData) {
		lastScreenPos = eventData.position;

		// if this is the first spot in the drag
		if (!dragging) {
			CheckDragging(eventData.position);
		}
		if (dragging) {
			AddPoint(eventData);
		}
	}

	/// <summary>
	/// Gives the ship an order to move where dragged.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData) {
		if (validInput) {
			if (dragging) {
				StartCoroutine(FinishOrder(potentialOrder));
			}
			dragging = false;
		}
	}

	private IEnumerator FinishOrder(TemporaryOrder possible) {
		possible.FinishInput();
		// Waits until the order's choice is finished; the order is handed to the ship and passed
		// on to the group only after that.
		while (possible != null && !possible.choiceFinished) {
			yield return null;
		}

		if (possible != null) {
			ship.GetComponent<ShipBehaviourHandler>().GiveOrder(possible);
			SelectionManager.instance.FinishPassOrder(this, possible);
			Destroy(possible.gameObject);
		}
	}

	/// <summary>
	/// Creates the path for the ship to follow.
	/// </summary>
	/// <param name="eventData">Coordinates of the pointer based on the screen.</param>
	private void AddPoint(PointerEventData eventData) {
		if (potentialOrder == null) {
			CreatePotentialOrder();
		}

		// The first two points are always kept so the order has a start and a direction; after
		// that a point is added only once the pointer has moved more than MIN_SCREEN_PERCENT of
		// the screen since the last one.
		if (potentialOrder.drawnPath.Count < 2 || CheckMinDistance(eventData.position)) {
			lastPointAddedPos = eventData.position;
			Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
			worldPos.z = 0;
			AddPoint(worldPos);
			SelectionManager.instance.PassOrder(potentialOrder, this, worldPos, (worldPos - potentialOrder.GetTargetedPosition()).magnitude);
		}
	}

	private void AddPoint(Vector3 worldPos, bool overrideConstraints = false) {
		if (potentialOrder == null) {
			CreatePotentialOrder();
		}

		RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector2.zero, 0f, LayerConfig.instance.movementDragCollisionLayers);
		if (hit.collider == null) {
			// This should not happen in gameplay, and should only happen in tutorial if you're trying to break it.
			return;
		}

		// A copied group order may land on any non-blocker layer, but a drawn path only accepts
		// points on the background.
		if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Background") || (overrideConstraints && hit.collider.gameObject.layer != LayerMask.NameToLayer("MovementBlocker"))) {
			worldPos.z = 0;
			// Points within uiOffset of the ship are dropped unless constraints are overridden, so
			// a drag that starts on the ship does not add a point under it.
			if (Vector3.Distance(worldPos, transform.position) > uiOffset || overrideConstraints) {
				// After the drag crossed a blocker, the next valid point starts a fill-in rather
				// than a plain append, so the path can be routed around the obstacle.
				if (hitObstacle) {
					hitObstacle = false;
					potentialOrder.StartFillIn(worldPos);
				}
				else {
					potentialOrder.AddPoint(worldPos);
				}
			}
		}
		else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("MovementBlocker")) {
			hitObstacle = true;
		}
	}

	/// <summary>
	/// Sets dragging if the input is valid.
	/// </summary>
	/// <param name="pointerPos">Screen position of the drag.</param>
	private void CheckDragging(Vector2 pointerPos) {
		if (!validInput) {
			return;
		}

		dragging = true;
		CreatePotentialOrder();
		StartCoroutine(WatchForEdgeOfScreen());
	}

	/// <summary>
	/// Gives the ship the command to rotate toward the world position.
	/// </summary>
	public void SetRotation(Vector3 worldPos) {
		Vector3 direction = worldPos - transform.position;
		direction.z = 0;
		List<Vector3> vecs = new List<Vector3> {
			direction
		};
		ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.Rotate, vecs);
	}

	private IEnumerator WatchForEdgeOfScreen() {
		// Pans the camera each frame while dragging near the edge, using the last pointer
		// position.
		while (dragging) {
			CameraRig.instance.CheckMoveCamera(lastScreenPos);
			yield return null;
		}
	}

	private void CreatePotentialOrder(bool watch = true, GameObject leader = null) {
		// Set far off-screen so the first CheckMinDistance after a new order always passes.
		lastPointAddedPos = new Vector2(-100, -100);
		if (potentialOrder != null) {
			Destroy(potentialOrder.gameObject);
		}

		// Any running order and movement are cleared before a new path is drawn, so the ship does
		// not keep moving along the old one.
		ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.None, null);
		ship.pathfinder.StopMovement();

		potentialOrder = Instantiate(GameConfig.instance.tempOrderPrefab).GetComponent<TemporaryOrder>();
		potentialOrder.transform.parent = transform;
		potentialOrder.Init(ship, ship.GetComponent<Seeker>(), ship.faction);

		potentialOrder.AddPoint(ship.transform.position);


		if (watch) {
			InputManager.instance.StartWatchForOrder(potentialOrder);
		}

		if (leader != null) {
			// Each follower is offset FORMATION_OFFSET units from the leader, in the direction
			// from the leader to itself, so the copied paths do not stack.
			potentialOrder.AddOffset((ship.transform.position - leader.transform.position).normalized * FORMATION_OFFSET);
		}
	}

	public override void PassOrder(TemporaryOrder orderToCopy, Vector3 targetPoint, float length, GameObject leader) {
		if (potentialOrder == null) {
			// Copied orders are not registered with InputManager, so only the leader's order is
			// watched for input.
			CreatePotentialOrder(false, leader); // change behavior on drags
		}
		if (orderLeader == null) {
			StartCoroutine(WatchOrderLeader(leader, orderToCopy));
		}

		// calc position as an addendum of target position by order target position plus r * (targetPoint - target position)
		AddPoint(
			potentialOrder.GetTargetedPosition() +
			(targetPoint + potentialOrder.GetOffset(targetPoint) - potentialOrder.GetTargetedPosition()).normalized * length,
			true);
	}

	private IEnumerator WatchOrderLeader(GameObject leader, TemporaryOrder orderToCopy) {
		orderLeader = leader;

		// The copied target and order type follow the leader's every frame; once the leader is
		// gone, the copied order is dropped.
		while (orderLeader != null) {
			if (orderToCopy != null && potentialOrder != null) {
				potentialOrder.target = orderToCopy.target;
				potentialOrder.SetOrderType(orderToCopy.orderType);
			}
			
			yield return null;
		}

		CleanupGroupOrder();
	}

	public void CleanupGroupOrder() {
		if (potentialOrder != null) {
			Destroy(potentialOrder.gameObject);
		}
		orderLeader = null;
	}

	public override void FinishPassOrder(TemporaryOrder orderToCopy) {
		if (potentialOrder == null) {
			return;
		}

		potentialOrder.FinishPassedOrder(orderToCopy);
		ship.GetComponent<ShipBehaviourHandler>().GiveOrder(potentialOrder);
		CleanupGroupOrder();
	}

	/// <summary>
	/// Check if the new drag position is close enough to the last.
	/// </summary>
	private bool CheckMinDistance(Vector2 screenPos) {
		// Distance is measured in screen fractions, so the spacing is the same at any resolution.
		return TouchHelper.ScreenPercent(screenPos - lastPointAddedPos).magnitude > MIN_SCREEN_PERCENT;
	}
}
