// Stand-in for the Unity lobby sample's LobbyManager (Prototype.NetworkLobby), written for this project's headless
// build: a local lobby that hosts on the one local host, seats maxPlayers lobby players, and on StartGame loads
// playScene, makes a game player for each lobby player from gamePlayerPrefab, calls the LobbyHook on its object for
// each, and adds each as its seat's player (seat 0's is the local player).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Prototype.NetworkLobby
{
	public class LobbyManager : NetworkManager
	{
		public static LobbyManager s_Singleton;

		public string playScene;
		public int maxPlayers = 2;
		public GameObject gamePlayerPrefab;

		readonly List<LobbyPlayer> players = new List<LobbyPlayer>();
		bool starting;

		static LobbyManager() { Host.ResetStatics += () => s_Singleton = null; }

		void Start()
		{
			s_Singleton = this;
			StartHost();
			while (players.Count < maxPlayers) AddLobbyPlayer();
		}

		void OnDestroy()
		{
			if (ReferenceEquals(s_Singleton, this)) s_Singleton = null;
		}

		LobbyPlayer AddLobbyPlayer()
		{
			var go = new GameObject("LobbyPlayer");
			go.transform.SetParent(transform, false);
			LobbyPlayer player = go.AddComponent<LobbyPlayer>();
			player.playerNum = players.Count;
			go.name = "LobbyPlayer " + player.playerNum;
			players.Add(player);
			return player;
		}

		/// <summary>The lobby's start: loads playScene, then sets up a game player for each lobby player.</summary>
		public void StartGame()
		{
			if (starting) return;
			if (gamePlayerPrefab == null) { Debug.LogError("LobbyManager: no gamePlayerPrefab to start the game with."); return; }
			starting = true;
			Debug.Log("Lobby: starting " + playScene + " with " + players.Count + " players");
			SceneManager.LoadScene(playScene);
			StartCoroutine(SpawnGamePlayers());
		}

		IEnumerator SpawnGamePlayers()
		{
			while (SceneManager.GetActiveScene().name != playScene) yield return null;
			starting = false;
			LobbyHook hook = GetComponent<LobbyHook>();
			foreach (LobbyPlayer lobbyPlayer in players.ToArray())
			{
				if (lobbyPlayer == null) continue;
				GameObject gamePlayer = Instantiate(gamePlayerPrefab);
				if (hook != null) hook.OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer.gameObject, gamePlayer);
				NetworkServer.AddPlayerForConnection(new NetworkConnection(lobbyPlayer.playerNum), gamePlayer, 0);
			}
		}

		/// <summary>Closes the lobby: stops the host and lets its players go.</summary>
		public void Cleanup()
		{
			StopAllCoroutines();
			starting = false;
			StopHost();
			foreach (LobbyPlayer player in players)
				if (player != null) Destroy(player.gameObject);
			players.Clear();
		}
	}
}
