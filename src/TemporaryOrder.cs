using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using Vectrosity;

/// <summary>
/// The order a player is drawing for a ship: the drawn points, drawn as a line styled by the order
/// type, and the target under the end of the line. A drag that crossed a blocker is filled in
/// with a path around it. Once input finishes and any fill-in is done, choiceFinished is set and
/// the order is handed to ShipBehaviourHandler.GiveOrder.
/// </summary>
public class TemporaryOrder : MonoBehaviour {

	public List<Vector3> drawnPath = new List<Vector3>();
	public Order.Type orderType = Order.Type.Move;
	public GameObject target;
	public bool choiceFinished;

	public Ship ship { get; private set; }
	public bool inputFinished { get; private set; }

	private Seeker seeker;
	private Vector3 offset;
	private bool fillingIn;
	private List<Vector3> pendingPoints = new List<Vector3>();
	private VectorLine line;
	private LineInfo lineInfo;

	public void Init(Ship ship, Seeker seeker, int faction) {
		this.ship = ship;
		this.seeker = seeker;

		lineInfo = UIConfig.instance.GetLineType(orderType);
		line = new VectorLine("temporaryOrder", new List<Vector3>(), lineInfo.lineWidth, LineType.Continuous, Joins.None);
		line.endCap = lineInfo.endCap;
		line.textureScale = lineInfo.textureScale;
		line.SetColor(lineInfo.color);
		line.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
	}

	void OnDestroy() {
		if (line != null) {
			VectorLine.Destroy(ref line);
		}
	}

	/// <summary>
	/// Points added while a fill-in is being searched wait until it arrives, so the path keeps its
	/// order.
	/// </summary>
	public void AddPoint(Vector3 point) {
		point.z = 0;
		if (fillingIn) {
			pendingPoints.Add(point);
			return;
		}
		drawnPath.Add(point);
		Redraw();
	}

	/// <summary>
	/// Routes the path from its last point to the new point around whatever blocked the drag.
	/// Without a seeker the point is joined directly.
	/// </summary>
	public void StartFillIn(Vector3 point) {
		point.z = 0;
		if (fillingIn) {
			pendingPoints.Add(point);
			return;
		}
		if (seeker == null || drawnPath.Count == 0) {
			AddPoint(point);
			return;
		}
		fillingIn = true;
		seeker.StartPath(GetTargetedPosition(), point, OnFillInComplete);
	}

	void OnFillInComplete(Path p) {
		if (this == null) {
			return;
		}
		fillingIn = false;
		if (!p.error && p.vectorPath != null) {
			// The first path point is the start, which is already the last drawn point.
			for (int i = 1; i < p.vectorPath.Count; i++) {
				Vector3 point = p.vectorPath[i];
				point.z = 0;
				drawnPath.Add(point);
			}
		}
		List<Vector3> waiting = new List<Vector3>(pendingPoints);
		pendingPoints.Clear();
		for (int i = 0; i < waiting.Count; i++) {
			AddPoint(waiting[i]);
		}
		Redraw();
		TryFinishChoice();
	}

	/// <summary>
	/// A follower ship keeps this offset from the leader's drawn path.
	/// </summary>
	public void AddOffset(Vector3 offset) {
		this.offset += offset;
	}

	public Vector3 GetOffset(Vector3 targetPoint) {
		return offset;
	}

	public Vector3 GetTargetedPosition() {
		if (drawnPath.Count > 0) {
			return drawnPath[drawnPath.Count - 1];
		}
		return ship != null ? ship.transform.position : transform.position;
	}

	/// <summary>
	/// The order target is whatever can take an order at the end of the line; with none the order
	/// is a move.
	/// </summary>
	public void SetTarget(GameObject newTarget) {
		target = newTarget;
		Order.Type type = Order.Type.Move;
		if (newTarget != null && newTarget.GetComponent<IOrderTarget>() != null) {
			Order.Type[] options = newTarget.GetComponent<IOrderTarget>().GetOrderOptions(ship);
			if (options != null && options.Length > 0) {
				type = options[0];
			}
			else {
				target = null;
			}
		}
		SetOrderType(type);
	}

	public void SetOrderType(Order.Type type) {
		if (type == orderType) {
			return;
		}
		orderType = type;
		if (line != null) {
			lineInfo = UIConfig.instance.GetLineType(type);
			line.endCap = lineInfo.endCap;
			line.textureScale = lineInfo.textureScale;
			line.lineWidth = lineInfo.lineWidth;
			line.SetColor(lineInfo.color);
			Redraw();
		}
	}

	/// <summary>
	/// The player let go: the target under the end of the line is taken, and the choice finishes
	/// once any fill-in has arrived.
	/// </summary>
	public void FinishInput() {
		inputFinished = true;
		if (InputManager.instance != null) {
			SetTarget(InputManager.instance.GetPossibleOrderTarget(GetTargetedPosition(), ship));
		}
		TryFinishChoice();
	}

	/// <summary>
	/// A follower's copy takes the leader's target and order type.
	/// </summary>
	public void FinishPassedOrder(TemporaryOrder leaderOrder) {
		if (leaderOrder != null) {
			target = leaderOrder.target;
			SetOrderType(leaderOrder.orderType);
		}
		inputFinished = true;
		choiceFinished = true;
	}

	void TryFinishChoice() {
		if (inputFinished && !fillingIn) {
			choiceFinished = true;
		}
	}

	void Redraw() {
		if (line == null) {
			return;
		}
		line.points3 = new List<Vector3>(drawnPath);
		line.Draw3D();
	}
}
