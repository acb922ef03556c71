using UnityEngine;

/// <summary>
/// Shared battle UI settings: line styles, order looks, event templates, prefabs and the curves that
/// scale touch areas and world UI with the camera's zoom.
/// </summary>
public class UIConfig : MonoBehaviour {
	public static UIConfig instance;

	/// <summary>
	/// Path line styles by Order.Type.
	/// </summary>
	public LineInfo[] lineInfo;
	public LineInfo selectionInfo;
	public float selectionBoxSize;

	/// <summary>
	/// Order alert looks by Order.Type.
	/// </summary>
	public OrderInfo[] orderInfo;
	public GameObject orderAlertPrefab;

	/// <summary>
	/// One template per GameEvent.Type.
	/// </summary>
	public GameEvent[] gameEvents;
	public GameObject gameEventAlertPrefab;

	/// <summary>
	/// Icons by Ship.Class.
	/// </summary>
	public Sprite[] shipClassIcons;
	public GameObject shipWeaponEntryPrefab;
	public GameObject shipModuleEntryPrefab;
	public GameObject enemyShipInfoPrefab;
	public GameObject warpgateTeleportIndicatorPrefab;

	public AnimationCurve shipTouchScaleCurve;
	public AnimationCurve selectionBoxCurve;
	public AnimationCurve shipDisplayCurve;
	public AnimationCurve shipUITouchScaleCurve;

	void Awake() {
		instance = this;

		selectionInfo.SetupEndCap();
		for (int i = 0; i < lineInfo.Length; i++) {
			lineInfo[i].SetupEndCap();
		}
	}

	public LineInfo GetLineType(Order.Type type) {
		return lineInfo[(int)type];
	}

	public OrderInfo GetOrderInfo(Order.Type type) {
		return orderInfo[(int)type];
	}

	/// <summary>
	/// A new event from the type's template, at a position, with the text, icon and target given in
	/// place of the template's.
	/// </summary>
	public GameEvent GetGameEvent(GameEvent.Type type, Vector3 position, string text = "", Sprite icon = null, GameObject target = null) {
		for (int i = 0; i < gameEvents.Length; i++) {
			if (gameEvents[i].type == type) {
				return new GameEvent(gameEvents[i], position, text, icon, target);
			}
		}
		Debug.LogError("---couldn't find game event of type: " + type);
		return null;
	}

	/// <summary>
	/// The touch scale at the camera's current zoom; 1 without a camera rig.
	/// </summary>
	public float GetUITouchScale() {
		if (CameraRig.instance == null) {
			return 1f;
		}
		return shipUITouchScaleCurve.Evaluate(CameraRig.instance.currentZoom);
	}

	/// <summary>
	/// The touchable object nearest a touch within the radius (which follows the zoom), or null.
	/// </summary>
	public GameObject CheckOverlapInput(Vector3 worldPos, float radius) {
		Collider2D[] overlaps = Physics2D.OverlapCircleAll(worldPos, CameraRig.instance.ConvertToShipZoom(radius), LayerConfig.instance.touchLayer);
		GameObject closest = null;
		float distance = float.MaxValue;

		for (int i = 0; i < overlaps.Length; i++) {
			// Ranked by the nearest point of the collider bounds, so large colliders win when touched
			// near an edge.
			float newDist = Vector3.Distance(overlaps[i].bounds.ClosestPoint(worldPos), worldPos);
			if (newDist < distance) {
				distance = newDist;
				closest = overlaps[i].gameObject;
			}
		}

		return closest;
	}
}
