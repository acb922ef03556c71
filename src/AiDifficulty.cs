using UnityEngine;

/// <summary>
/// One level of battle AI difficulty.
/// </summary>
public class AiDifficulty : ScriptableObject {
	static readonly string[] difficultyNames = { "Easy", "Normal", "Hard", "Brutal" };

	/// <summary>
	/// Seconds the AI waits at match start before it acts.
	/// </summary>
	public float startGameDelay;
	/// <summary>
	/// Seconds between the AI's planning passes.
	/// </summary>
	public float thinkRate;
	/// <summary>
	/// Multiplier on the AI's fleet rebuilding.
	/// </summary>
	public float spawnRate = 1f;
	/// <summary>
	/// Chance per planning pass that the AI considers using a power.
	/// </summary>
	public float abilityUsageChance;

	public static string GetGameDifficultyText(int difficulty) {
		return difficultyNames[Mathf.Clamp(difficulty, 0, difficultyNames.Length - 1)];
	}
}
