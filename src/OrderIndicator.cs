using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short popup naming an order or a status, with its icon and colour, shown at a point or above
/// a ship it follows.
/// </summary>
public class OrderIndicator : MonoBehaviour {

	public Image icon;
	public Text text;

	private static readonly Vector3 shipOffset = Vector3.up;

	private Transform target;

	/// <summary>
	/// Shows the order's popup above the ship and plays its vocal line when it has one.
	/// </summary>
	public void Init(Ship ship, Order.Type type) {
		OrderInfo info = UIConfig.instance.GetOrderInfo(type);
		Init(ship, info.color, info.icon, info.actionText);
		if (info.useVocals) {
			VocalManager.instance.PlayVocals(info.vocalLine);
		}
	}

	public void Init(Vector3 position, Color color, Sprite sprite, string actionText) {
		target = null;
		transform.position = position;
		Show(color, sprite, actionText);
	}

	public void Init(Ship ship, Color color, Sprite sprite, string actionText) {
		target = ship != null ? ship.transform : null;
		if (target != null) {
			transform.position = target.position + shipOffset;
		}
		Show(color, sprite, actionText);
	}

	void Show(Color color, Sprite sprite, string actionText) {
		if (icon != null) {
			icon.sprite = sprite;
			icon.color = color;
		}
		if (text != null) {
			text.text = actionText;
			text.color = color;
		}
	}

	void LateUpdate() {
		if (target != null) {
			transform.position = target.position + shipOffset;
		}
	}
}
