/*
 * When the server loads the game scene for a player, copies the lobby slot number and the chosen
 * game size onto that player's game object.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using Prototype.NetworkLobby;

public class NetworkLobbyHook : LobbyHook
{
	public override void OnLobbyServerSceneLoadedForPlayer (NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
	{
		LobbyPlayer lobby = lobbyPlayer.GetComponent <LobbyPlayer> ();
		Player player = gamePlayer.GetComponent <Player> ();
		// The lobby playerNum is passed as both Init arguments.
		player.Init(lobby.playerNum,lobby.playerNum);
		player.fleet.maxFleetSize = GameSetupData.instance.gameSize;
		Debug.Log("hooking for player: "+lobby.playerNum);
	}
}
