/*
 * Drives the lobby scene through its console commands. It checks the matchmaking toggle's label,
 * colour and search flag. It then follows a hosted two-seat game from the start, through fleet
 * choice, to the main menu and a skirmish afterwards. Each check reads the scene's singletons and
 * objects after a click or a timed wait, so later steps rely on the state that earlier ones left
 * behind.
 */
using System.Collections.Generic;
using System.Linq;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : EngineTest
{
	/// <summary>
	/// Every test starts from a freshly loaded lobby scene.
	/// </summary>
	public LobbyTests() { Host.LoadScene(Scenes.Lobby); }

	static string State() { return Find("State").GetComponent<Text>().text; }

	[Fact]
	public void MatchmakingToggleFlipsItsState()
	{
		Assert.Equal("Off", State());
		ConsoleScreen.Execute("click Matchmaking");
		Assert.Equal("On", State());
		Assert.Equal(Color.green, Find("State").GetComponent<Text>().color);
		Assert.True(CheckMatchmakingManager.searchingForMatch);
		ConsoleScreen.Execute("click Matchmaking");
		Assert.Equal("Off", State());
		Assert.False(CheckMatchmakingManager.searchingForMatch);
	}

	[Fact]
	public void LobbyStartsTheGameWithItsPlayersAndBackToMenuCleansItUp()
	{
		// One frame first, so the lobby's objects have started before StartGame is clicked.
		Host.Frame();
		GameSetupData.instance.gameSize = 18;
		var log = new List<string>();
		var output = Debug.output;
		// Log lines are captured only around the start. The finally block puts the previous writer
		// back even when a command throws, so the capture never reaches later tests.
		Debug.output = log.Add;
		try
		{
			ConsoleScreen.Execute("click StartGame");
			ConsoleScreen.Execute("wait 0.2");
		}
		finally { Debug.output = output; }

		Assert.Equal(Scenes.Game, Host.activeScene);
		Assert.False(GameNetworkManager.instance.isLocalGame);
		// There is one hook line per seat, in seat order 0 then 1.
		Assert.Equal(new[] { "hooking for player: 0", "hooking for player: 1" }, log.FindAll(l => l.StartsWith("hooking")));
		var players = Object.FindObjectsOfType<Player>().OrderBy(p => p.playerNum).ToArray();
		Assert.Equal(new[] { 0, 1 }, players.Select(p => p.playerNum));
		Assert.Equal(new[] { 0, 1 }, players.Select(p => p.faction));
		// The 18 set before the start reaches both fleets as their maximum size.
		Assert.All(players, p => Assert.Equal(18, p.fleet.maxFleetSize));
		Assert.True(players[0].isLocalPlayer && players[0].canControl);
		Assert.False(players[1].canControl);
		Assert.Same(players[0], PlayerManager.instance.controllingPlayer);

		// At 12 points the local player chooses a fleet; the remote seat's stand-in sends its own, and both fleets spawn.
		ConsoleScreen.Execute("click PrevGameSizeButton");
		ConsoleScreen.Execute("click StartBattleButton");
		BattleTest.RunUntil(() => Find("ChooseFleetPanel") != null, 5);
		BattleTest.ChooseNewFleet();
		BattleTest.RunUntil(() => GameStateManager.instance.gameInProgress, 5);
		foreach (Player player in players)
		{
			Ship[] ships = player.fleet.ships.ToArray();
			// Each fleet has exactly one mothership, and it is the object the fleet records.
			Assert.Same(player.fleet.mothership, ships.Single(s => s.shipClass == Ship.Class.Mothership).gameObject);
			Assert.Equal(12, ships.Sum(s => s.fleetCost));
			Assert.All(ships, s => Assert.Equal(player.faction, s.faction));
		}
		Assert.False(players[1].aiControlled);
		// The second seat is not AI-driven, so its ships hold no order of their own.
		Assert.All(players[1].fleet.ships, s => Assert.IsType<OrderNone>(s.GetComponent<ShipBehaviourHandler>().currentOrder));

		// The game's Main Menu button: the lobby's session is cleaned up and destroyed, then the menu loads.
		SceneStateManager.instance.LoadMainMenu();
		ConsoleScreen.Execute("wait 0.3");
		Assert.Equal(Scenes.MainMenu, Host.activeScene);
		Assert.Null(LobbyManager.s_Singleton);
		Assert.Null(NetworkManager.singleton);
		Assert.Empty(Object.FindObjectsOfType<LobbyManager>());
		Assert.Empty(Object.FindObjectsOfType<LobbyPlayer>());
		// The return flag is cleared once the menu has loaded.
		Assert.False(SceneStateManager.returningToMainMenu);

		// With the lobby gone, a skirmish hosts its own local game.
		ConsoleScreen.Execute("click SingleplayerButton");
		ConsoleScreen.Execute("wait 0.1");
		Assert.Equal(Scenes.Game, Host.activeScene);
		Assert.True(GameNetworkManager.instance.isLocalGame);
	}
}
