using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skirmish setup screen. GameStateManager asks for it through OnStartGameChoice; the choices
/// (game mode, map type, conflict size, game size, difficulty) go into GameSetupData, and starting
/// the battle finishes the setup.
/// </summary>
public class GameSetupPanel : MonoBehaviour
{
	public Text gameModeText;

	public Text mapTypeText;

	public Text conflictSizeText;

	public Text gameSizeText;

	public Text difficultyText;

	public GameMode.Type[] gameModes;

	/// <summary>
	/// Indices into MapConfig.mapParameters that a skirmish can use.
	/// </summary>
	public int[] mapTypes;

	public string[] conflictSizeNames;

	public int[] gameSizes;

	int gameMode;

	int mapType;

	int gameSize;

	void Awake()
	{
		GameStateManager.OnStartGameChoice += Show;

		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		GameStateManager.OnStartGameChoice -= Show;

		// Leaving the battle clears the setup, so the next skirmish asks for it again; a restart
		// stays in the scene and keeps it.
		if (GameSetupData.instance != null)
		{
			GameSetupData.instance.finishedSetup = false;
		}
	}

	/// <summary>
	/// Starts from the last choices that GameSetupData holds.
	/// </summary>
	void Show()
	{
		GameSetupData data = GameSetupData.instance;

		if (System.Array.IndexOf(gameSizes, data.gameSize) < 0)
		{
			// The first skirmish starts from the middle sizes at the second difficulty.
			data.gameSize = gameSizes[gameSizes.Length / 2];
			data.conflictSize = conflictSizeNames.Length / 2;
			data.difficulty = 1;
		}

		gameMode = Mathf.Max(0, System.Array.IndexOf(gameModes, data.gameModeType));
		mapType = Mathf.Max(0, System.Array.IndexOf(mapTypes, data.mapTypeIndex));
		gameSize = Mathf.Max(0, System.Array.IndexOf(gameSizes, data.gameSize));
		data.conflictSize = Mathf.Clamp(data.conflictSize, 0, conflictSizeNames.Length - 1);
		data.difficulty = Mathf.Clamp(data.difficulty, 0, AiConfig.instance.aiDifficulty.Length - 1);

		gameObject.SetActive(true);

		ShowChoices();
	}

	public void ChangeGameMode(int direction)
	{
		gameMode = Step(gameMode, direction, gameModes.Length);

		ShowChoices();
	}

	public void ChangeMapType(int direction)
	{
		mapType = Step(mapType, direction, mapTypes.Length);

		ShowChoices();
	}

	public void ChangeConflictSize(int direction)
	{
		GameSetupData.instance.conflictSize = Step(GameSetupData.instance.conflictSize, direction, conflictSizeNames.Length);

		ShowChoices();
	}

	public void ChangeGameSize(int direction)
	{
		gameSize = Step(gameSize, direction, gameSizes.Length);

		ShowChoices();
	}

	public void ChangeDifficulty(int direction)
	{
		GameSetupData.instance.difficulty = Step(GameSetupData.instance.difficulty, direction, AiConfig.instance.aiDifficulty.Length);

		ShowChoices();
	}

	public void FinishSetup()
	{
		SoundConfig.instance.PlayUiSound(SoundConfig.Type.GameStart);

		gameObject.SetActive(false);

		GameSetupData.instance.finishedSetup = true;
	}

	static int Step(int index, int direction, int count)
	{
		return (index + direction + count) % count;
	}

	/// <summary>
	/// Writes the choices into GameSetupData and shows them.
	/// </summary>
	void ShowChoices()
	{
		GameSetupData data = GameSetupData.instance;

		data.gameModeType = gameModes[gameMode];
		data.mapTypeIndex = mapTypes[mapType];
		data.gameSize = gameSizes[gameSize];

		gameModeText.text = data.gameModeType.ToString();
		mapTypeText.text = MapConfig.instance.mapParameters[data.mapTypeIndex].mapName;
		conflictSizeText.text = conflictSizeNames[data.conflictSize];
		gameSizeText.text = data.gameSize + " Fleet Points";
		difficultyText.text = AiDifficulty.GetGameDifficultyText(data.difficulty);
	}
}
