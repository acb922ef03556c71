using UnityEngine;

/// <summary>
/// Game speed: 0 pauses, 1 is normal.
/// </summary>
public class TimeManager : MonoBehaviour {
	public static TimeManager instance;

	public static float gameSpeed = 1f;

	public static System.Action<float> OnChangeTime = (float a) => {};

	void Awake() {
		instance = this;
		// The speed carries over from the last scene only as far as the time scale did.
		gameSpeed = Time.timeScale;
	}

	public void SetTime(float speed) {
		gameSpeed = speed;
		Time.timeScale = speed;
		OnChangeTime(speed);
	}
}
