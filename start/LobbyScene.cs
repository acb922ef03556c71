// The Lobby scene: the network lobby (its manager with the game's hook, seating two lobby players), the matchmaking
// toggle, the start button and the way back to the menu; and RemoteClient, the other seat's machine.
using Prototype.NetworkLobby;
using UnityEngine;

public static class LobbyScene
{
	public static void Build()
	{
		Persistent.Build();
		Make.MainCamera();
		Make.SceneState(false);
		GameData.Build();

		var lobby = Make.Component<LobbyManager>("LobbyManager");
		lobby.playScene = Scenes.Game;
		lobby.maxPlayers = 2;
		lobby.gamePlayerPrefab = GameData.playerPrefab;
		lobby.gameObject.AddComponent<NetworkLobbyHook>();
		lobby.gameObject.AddComponent<RemoteClient>();

		var canvas = Ui.Canvas("LobbyCanvas").transform;
		Ui.Text(canvas, "Title", "Multiplayer");
		var matchmaking = Ui.Button(canvas, "Matchmaking", "Matchmaking");
		var toggle = matchmaking.gameObject.AddComponent<CheckMatchmakingToggle>();
		toggle.stateText = Ui.Text(matchmaking.transform, "State");
		matchmaking.onClick.AddPersistentListener(toggle, "ToggleState");
		Ui.Button(canvas, "StartGame", "Start", lobby, "StartGame");
		var back = Ui.Button(canvas, "Back", "Back");
		back.onClick.AddPersistentListener(back.gameObject.AddComponent<SceneStateButton>(), "OnClick");
	}
}

/// <summary>Stands in for the remote client, the copy of the game at the other lobby seat: when player setup starts it
/// sends a race and a random fleet of the game size as that client's ChooseFleetPanel would, then leaves its ships
/// unplayed.</summary>
public class RemoteClient : MonoBehaviour
{
	void OnEnable() { GameStateManager.OnGameStartSetup += ChooseFleet; }

	void OnDisable() { GameStateManager.OnGameStartSetup -= ChooseFleet; }

	void ChooseFleet()
	{
		foreach (Player player in PlayerManager.instance.players)
		{
			if (player.isLocalPlayer || player.isAi) continue;
			Race race = RaceConfig.instance.GetRace((Race.Type)Random.Range(0, (int)Race.Type.None));
			player.fleet.CmdSetRace(race.raceId);
			player.fleet.SetFleetChoices(CustomFleet.GenerateCustomFleet(race, player.fleet.maxFleetSize));
			player.IdleUntilFleetSet();
		}
	}
}
