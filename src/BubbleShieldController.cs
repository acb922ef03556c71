using UnityEngine;

/// <summary>
/// Shows a bubble around the ship while its shield is online, and a burst when the shield falls.
/// </summary>
public class BubbleShieldController : MonoBehaviour {

	private ShieldComponent shield;
	private GameObject bubble;
	private bool showing;

	void Start() {
		shield = GetComponent<ShieldComponent>();
		if (ShipConfig.instance.bubbleShieldPrefab != null) {
			bubble = Instantiate(ShipConfig.instance.bubbleShieldPrefab, transform.position, transform.rotation);
			bubble.transform.parent = transform;
		}
		showing = true;
	}

	void Update() {
		if (shield == null) {
			return;
		}
		if (shield.shieldOnline != showing) {
			showing = shield.shieldOnline;
			if (bubble != null) {
				bubble.SetActive(showing);
			}
			if (!showing && ShipConfig.instance.bubbleShieldDeathPrefab != null) {
				PoolManager.instance.SpawnPrefab(ShipConfig.instance.bubbleShieldDeathPrefab, transform.position, Quaternion.identity);
			}
		}
	}
}
