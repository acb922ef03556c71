using System.Collections;
using UnityEngine;

/// <summary>
/// The box selection: active from the drag's start until the pointer is released, it stretches
/// its rectangle between the two screen points and then selects the friendly ships inside.
/// </summary>
public class MultiSelectPanel : MonoBehaviour {

	private Vector2 startScreenPos;
	private Vector2 currentScreenPos;
	private bool selecting;

	public void OnBeginDrag(Vector2 screenPos) {
		startScreenPos = screenPos;
		currentScreenPos = screenPos;
		gameObject.SetActive(true);
		UpdateBox();
		if (!selecting) {
			selecting = true;
			StartCoroutine(WatchForRelease());
		}
	}

	public void OnDrag(Vector2 screenPos) {
		currentScreenPos = screenPos;
		UpdateBox();
	}

	IEnumerator WatchForRelease() {
		yield return null;
		while (Input.GetMouseButton(0) || Input.touchCount > 0) {
			yield return null;
		}
		FinishSelection();
	}

	void FinishSelection() {
		selecting = false;
		Vector3 start = Camera.main.ScreenToWorldPoint(startScreenPos);
		Vector3 end = Camera.main.ScreenToWorldPoint(currentScreenPos);
		start.z = 0;
		end.z = 0;
		SelectionManager.instance.SelectBox(start, end);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The rectangle is in screen pixels, centred between the two points.
	/// </summary>
	void UpdateBox() {
		RectTransform rect = GetComponent<RectTransform>();
		if (rect == null) {
			return;
		}
		rect.position = (startScreenPos + currentScreenPos) / 2f;
		rect.sizeDelta = new Vector2(Mathf.Abs(currentScreenPos.x - startScreenPos.x), Mathf.Abs(currentScreenPos.y - startScreenPos.y));
	}
}
