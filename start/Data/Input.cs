// The battle's input: the touch manager, the camera's touch controls with the box selection panel, the background
// that takes every tap and drag and hands those on a ship to it, the order input, the order buttons and control groups,
// and the order prefabs (the order being drawn, the order popup).
using UnityEngine;
using UnityEngine.UI;

public static partial class GameData
{
	/// <summary>The Game scene's input objects; call after the managers, the configs, the camera rig and the battle
	/// canvas are built.</summary>
	public static void BattleInput(GameObject managers)
	{
		Transform canvas = GameObject.Find("BattleCanvas").transform;

		var input = Make.Object("Input");
		var touch = input.AddComponent<TouchManager>();
		touch.doubleTouchDelay = 0.1f;
		touch.zoomSpeed = 5;
		input.AddComponent<InputManager>().orderTargetRange = 0.5f;

		var camera = GameObject.Find("CameraRig").AddComponent<CameraTouchControls>();
		camera.screenPercentForSelectDrag = 0.15f;
		camera.moveRate = 1;
		camera.zoomRate = 3.3f;
		camera.zoomMoveRate = 1;
		camera.multiSelectPanel = Ui.Image(canvas, "MultiSelectPanel").gameObject.AddComponent<MultiSelectPanel>();
		camera.multiSelectPanel.gameObject.SetActive(false);

		// The background lies over the whole map, in front of it, so every tap and drag on the map comes to it.
		var background = Make.Object("Background", null, new Vector3(0, 0, -1));
		background.layer = LayerMask.NameToLayer("Background");
		var area = background.AddComponent<BoxCollider2D>();
		area.size = new Vector2(200, 200);
		area.isTrigger = true;
		var backgroundInput = background.AddComponent<BackgroundInput>();
		backgroundInput.moveRate = 1;
		backgroundInput.forgivenessSize = 0.5f;
		backgroundInput.selectShipOverOrderRange = 0.5f;

		Host.Assets(() =>
		{
			var order = Make.Object("TemporaryOrder");
			order.AddComponent<TemporaryOrder>();
			managers.GetComponent<GameConfig>().tempOrderPrefab = order;
			GameObject.Find("Configs").GetComponent<UIConfig>().orderAlertPrefab = OrderAlert();
		});

		OrderButtons(canvas);
	}

	/// <summary>The order popup: the order's icon and name over the ship or the group, for a moment.</summary>
	static GameObject OrderAlert()
	{
		var go = Ui.Object("OrderAlert", null);
		var indicator = go.AddComponent<OrderIndicator>();
		indicator.icon = Ui.Image(go.transform, "OrderIcon");
		indicator.text = Ui.Text(go.transform, "OrderText");
		go.AddComponent<PoolAfterDelay>().timeToLive = 1.5f;
		var pulse = go.AddComponent<PulseOnEnable>();
		pulse.timeToPulse = 0.3f;
		pulse.pulseCurve = Pulse(1.3f);
		return go;
	}

	/// <summary>The buttons for the selection: deselect, cancel its orders, the ship sheet, and the control groups.</summary>
	static void OrderButtons(Transform canvas)
	{
		var go = Ui.Object("OrderButtons", canvas);
		var handler = go.AddComponent<SpecialOrderUIHandler>();
		SelectionManager selection = Object.FindObjectOfType<SelectionManager>();
		handler.deselectButton = Ui.Button(go.transform, "DeselectButton", "Deselect", selection, "Deselect").gameObject;
		handler.cancelButton = Ui.Button(go.transform, "CancelOrderButton", "Cancel Order", selection, "CancelOrder").gameObject;
		handler.shipInfoButton = Ui.Button(go.transform, "ShipInfoButton", "Ship Info", handler, "DisplaySelectedShip").gameObject;
		handler.autoplayButton = canvas.Find("Hud/AutoplayButton").gameObject;
		handler.multiSelectButton = Ui.Image(go.transform, "MultiSelectButton").gameObject;
		handler.aiControllingInfo = Ui.Text(go.transform, "AiControllingText", "Autoplay is in control").gameObject;
		handler.aiControllingInfo.AddComponent<PulseContinousOpacityOnEnable>().pulseCurve = Pulse(0.4f);
		// Held, the multi-select button shows how to use it.
		var hint = Ui.Text(handler.multiSelectButton.transform, "MultiSelectHint", "Drag over your ships to select them").gameObject;
		hint.SetActive(false);
		handler.multiSelectButton.AddComponent<TemporaryEnableOnPointerDown>().toEnable = hint;
		handler.shipDisplayPanel = ShipSheet(canvas, null);

		handler.controlGroupObj = Ui.Object("ControlGroups", go.transform);
		handler.controlGroups = new GameObject[4];
		for (int i = 0; i < handler.controlGroups.Length; i++)
			handler.controlGroups[i] = Ui.Button(handler.controlGroupObj.transform, "ControlGroup" + (i + 1) + "Button", (i + 1).ToString(), handler, "SelectControlGroup", i + 1).gameObject;
		foreach (GameObject group in handler.controlGroups) group.AddComponent<ChangeColorOnPointerDown>().colorToUse = Color.cyan;
	}
}
