// Stand-in for the Unity lobby sample's LobbyHook (Prototype.NetworkLobby): the game's hook, called by the local
// LobbyManager for each lobby player once the game scene has loaded.
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
	public abstract class LobbyHook : MonoBehaviour
	{
		public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer) { }
	}
}
