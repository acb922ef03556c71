using UnityEngine;

/// <summary>
/// The tuning of one game mode, handed to its GameMode by GameConfig.
/// </summary>
public class GameModeData : ScriptableObject {
	public GameMode.Type type;

	/// <summary>
	/// Fleet points per second that each side's respawning grows by.
	/// </summary>
	public float attackingRespawnRate;
	public float defendingRespawnRate;

	/// <summary>
	/// The match's time limit in minutes.
	/// </summary>
	public float timeLimit;

	/// <summary>
	/// Facing of the spawn points of player 0 and player 1, in degrees.
	/// </summary>
	public float[] spawnPointRotations = new float[2];

	/// <summary>
	/// The time limit in seconds.
	/// </summary>
	public float GetTime() {
		return timeLimit * 60f;
	}
}
