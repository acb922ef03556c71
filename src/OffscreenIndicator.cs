using UnityEngine;

/// <summary>
/// Points from the edge of the screen toward a target that is off-screen, for displayTime seconds
/// or until the target is gone. Its children are shown only while the target wants the indicator.
/// </summary>
public class OffscreenIndicator : MonoBehaviour {

	/// <summary>
	/// How far in from the screen edge the indicator sits, as a fraction of the view.
	/// </summary>
	const float EDGE_BUFFER = 0.05f;

	public SpriteRenderer icon;

	private IOffScreenUser user;
	private float timeLeft;

	public void Init(IOffScreenUser user, float displayTime) {
		this.user = user;
		timeLeft = displayTime;
		if (icon != null) {
			Sprite sprite = user != null ? user.GetSprite() : null;
			icon.sprite = sprite;
			icon.enabled = sprite != null;
		}
		SetShowing(false);
	}

	void Update() {
		if (user == null) {
			return;
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0 || user.GetGameObject() == null) {
			Finish();
			return;
		}
		bool show = user.ShowIndicator();
		SetShowing(show);
		if (show) {
			PointAt(user.GetTargetPosition());
		}
	}

	void PointAt(Vector3 targetPosition) {
		Camera cam = Camera.main;
		if (cam == null) {
			return;
		}
		Vector3 viewport = cam.WorldToViewportPoint(targetPosition);
		Vector3 clamped = new Vector3(Mathf.Clamp(viewport.x, EDGE_BUFFER, 1 - EDGE_BUFFER), Mathf.Clamp(viewport.y, EDGE_BUFFER, 1 - EDGE_BUFFER), viewport.z);
		Vector3 position = cam.ViewportToWorldPoint(clamped);
		position.z = 0;
		transform.position = position;

		Vector3 direction = targetPosition - position;
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
	}

	void SetShowing(bool show) {
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// A pooled indicator goes back to its pool; any other is destroyed.
	/// </summary>
	void Finish() {
		user = null;
		SetShowing(false);
		PoolObject poolObject = GetComponentInParent<PoolObject>();
		if (poolObject != null) {
			poolObject.Cleanup();
		}
		else {
			Destroy(transform.root.gameObject);
		}
	}
}
