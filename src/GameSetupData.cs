using UnityEngine;

/// <summary>
/// The next battle's settings, chosen in skirmish setup or taken from the campaign. Kept across scene
/// loads; a copy in a later scene gives way to the first.
/// </summary>
public class GameSetupData : MonoBehaviour {
	public static GameSetupData instance;

	/// <summary>
	/// Fleet strengths up to these values give conflict levels 0 and 1; anything larger is level 2.
	/// </summary>
	static readonly int[] conflictLevelStrengths = { 6, 12 };

	public bool isTutorial;
	public bool finishedSetup;
	public bool dataLoaded;

	public GameMode.Type gameModeType;
	public int attackingFaction = 1;
	public int defendingFaction = 0;

	/// <summary>
	/// Index into MapConfig.mapParameters.
	/// </summary>
	public int mapTypeIndex;
	/// <summary>
	/// 0 small, 1 medium, 2 large: map scale, capture points, turrets and bases.
	/// </summary>
	public int conflictSize;
	/// <summary>
	/// Index into AiConfig.aiDifficulty.
	/// </summary>
	public int difficulty;
	/// <summary>
	/// The fleet points each side fields.
	/// </summary>
	public int gameSize;

	/// <summary>
	/// The map type for a campaign battle, by the node's MapNode.TerrainType.
	/// </summary>
	public int[] campaignTerrainMaps;

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public GameMode GetGameMode() {
		GameModeData data = GameConfig.instance.GetGameModeData(gameModeType);
		switch (gameModeType) {
			case GameMode.Type.Assault:
				return new AssaultMode(data, attackingFaction, defendingFaction);
			case GameMode.Type.Ambush:
				return new AmbushMode(data, attackingFaction, defendingFaction);
			case GameMode.Type.Raid:
				return new RaidMode(data, attackingFaction, defendingFaction);
			case GameMode.Type.Escort:
				return new EscortMode(data, attackingFaction, defendingFaction);
			case GameMode.Type.Salvage:
				return new SalvageMode(data, attackingFaction, defendingFaction, conflictSize);
			case GameMode.Type.Tutorial:
				return new TutorialMode(data);
			default:
				return new BattleMode(data);
		}
	}

	/// <summary>
	/// Takes the battle's mode, sides, map, size and difficulty from the campaign conflict.
	/// </summary>
	public void SetCampaignBattle(SceneData sceneData) {
		isTutorial = false;
		gameModeType = DetermineCampaignMode(sceneData);

		// As GameStateManager.SetupFleetsForCampaign deals the fleets: player 0 attacks only when it
		// is the controlling player and the campaign says the player attacks.
		bool playerZeroAttacks = sceneData.playerIsAttacker;
		if (PlayerManager.instance != null && PlayerManager.instance.GetPlayer(0) != null) {
			playerZeroAttacks &= PlayerManager.instance.GetPlayer(0) == PlayerManager.instance.controllingPlayer;
		}
		attackingFaction = playerZeroAttacks ? 0 : 1;
		defendingFaction = playerZeroAttacks ? 1 : 0;

		int terrain = (int)sceneData.terrainType;
		mapTypeIndex = campaignTerrainMaps != null && terrain < campaignTerrainMaps.Length ? campaignTerrainMaps[terrain] : 0;

		gameSize = Mathf.Max(sceneData.attackingFleet.size, sceneData.defendingFleet.size);
		conflictSize = DetermineConflictLevel(gameSize);
		difficulty = sceneData.aiDifficulty;

		finishedSetup = true;
	}

	static GameMode.Type DetermineCampaignMode(SceneData sceneData) {
		if (sceneData.isAmbush) {
			return GameMode.Type.Ambush;
		}
		if (sceneData.isEscort) {
			return GameMode.Type.Escort;
		}
		switch (sceneData.nodeType) {
			case MapNode.Type.Base:
			case MapNode.Type.Homeworld:
			case MapNode.Type.Planet:
				return GameMode.Type.Assault;
			case MapNode.Type.Mine:
				return GameMode.Type.Raid;
			case MapNode.Type.Graveyard:
				return GameMode.Type.Salvage;
			default:
				return GameMode.Type.Battle;
		}
	}

	/// <summary>
	/// The conflict level a fleet of that strength fights at, e.g. 12 points is level 1.
	/// </summary>
	public static int DetermineConflictLevel(int fleetStrength) {
		for (int i = 0; i < conflictLevelStrengths.Length; i++) {
			if (fleetStrength <= conflictLevelStrengths[i]) {
				return i;
			}
		}
		return conflictLevelStrengths.Length;
	}
}
