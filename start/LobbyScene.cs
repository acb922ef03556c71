// The Lobby scene: the network lobby (its manager with the game's hook, seating two lobby players), the matchmaking
// toggle, the start button and the way back to the menu.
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
