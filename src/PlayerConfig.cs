using UnityEngine;

/// <summary>
/// Battle rules for players.
/// </summary>
public class PlayerConfig : MonoBehaviour {
	public static PlayerConfig instance;

	/// <summary>
	/// Extra respawn rate per capture point held: 0.1 with 3 points rebuilds 1.3 times as fast.
	/// </summary>
	public float fleetPointsPerCapturePoint;

	/// <summary>
	/// Order points a player gains per second of a match, up to maxOrderPool; powers spend them.
	/// </summary>
	public float orderPoolRate;
	public float maxOrderPool;

	void Awake() {
		instance = this;
	}
}
