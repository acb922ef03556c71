using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the battle's players, ordered by player number, and the one this machine controls.
/// </summary>
public class PlayerManager : MonoBehaviour {
	public static PlayerManager instance;

	public static System.Action OnAiSwitched = () => {};

	public List<Player> players = new List<Player>();

	/// <summary>
	/// Shown to the controlling player to choose a fleet when a skirmish's player setup starts.
	/// </summary>
	public ChooseFleetPanel chooseFleetPanel;

	public Player controllingPlayer { get; private set; }

	void Awake() {
		instance = this;
		GameStateManager.OnGameStartSetup += ShowFleetChoice;
		GameStateManager.OnCampaignStartSetup += ApplyGameSize;
	}

	void OnDestroy() {
		GameStateManager.OnGameStartSetup -= ShowFleetChoice;
		GameStateManager.OnCampaignStartSetup -= ApplyGameSize;
	}

	public void AddPlayer(Player player) {
		if (players.Contains(player)) {
			return;
		}
		players.Add(player);
		players.Sort((a, b) => a.playerNum.CompareTo(b.playerNum));

		if (controllingPlayer == null && player.canControl) {
			controllingPlayer = player;
		}
	}

	public void RemovePlayer(Player player) {
		players.Remove(player);
		if (controllingPlayer == player) {
			controllingPlayer = null;
		}
	}

	public Player GetPlayer(int playerNum) {
		for (int i = 0; i < players.Count; i++) {
			if (players[i].playerNum == playerNum) {
				return players[i];
			}
		}
		return null;
	}

	public Player GetPlayerFromFaction(int faction) {
		for (int i = 0; i < players.Count; i++) {
			if (players[i].faction == faction) {
				return players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The first player of another faction.
	/// </summary>
	public Player GetOpposingPlayer(Player player) {
		for (int i = 0; i < players.Count; i++) {
			if (players[i] != player && (player == null || players[i].faction != player.faction)) {
				return players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Both sides of the battle have joined.
	/// </summary>
	public bool ReadyToStart() {
		return players.Count >= 2;
	}

	public bool AllPlayersSetup() {
		for (int i = 0; i < players.Count; i++) {
			if (!players[i].finishedSetup) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Every player's mothership is in play.
	/// </summary>
	public bool PlayersReady() {
		for (int i = 0; i < players.Count; i++) {
			if (players[i].fleet.mothership == null) {
				return false;
			}
		}
		return true;
	}

	public void SpawnPlayers() {
		for (int i = 0; i < players.Count; i++) {
			players[i].fleet.Spawn();
		}
	}

	/// <summary>
	/// Server side: the AI players build their own fleets to the game size.
	/// </summary>
	public void SetupAiPlayers() {
		ApplyGameSize();
		for (int i = 0; i < players.Count; i++) {
			if (players[i].isAi) {
				players[i].GetComponent<FleetAiHandler>().SetupStartingFleet();
			}
		}
	}

	/// <summary>
	/// The autoplay button: hands the controlling player's ships to the fleet AI, or takes them back.
	/// </summary>
	public void SwitchAiControl() {
		if (controllingPlayer == null) {
			return;
		}
		controllingPlayer.aiControlled = !controllingPlayer.aiControlled;
		FleetAiHandler handler = controllingPlayer.GetComponent<FleetAiHandler>();
		if (handler != null) {
			handler.SetOn(controllingPlayer.aiControlled);
		}
		OnAiSwitched();
	}

	void ApplyGameSize() {
		for (int i = 0; i < players.Count; i++) {
			players[i].fleet.maxFleetSize = GameSetupData.instance.gameSize;
		}
	}

	void ShowFleetChoice() {
		if (controllingPlayer != null && !controllingPlayer.isAi && chooseFleetPanel != null) {
			chooseFleetPanel.SetPlayer(controllingPlayer);
		}
	}
}
