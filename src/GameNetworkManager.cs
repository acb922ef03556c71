using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The battle's network session. Reached from a lobby, the lobby's manager already holds the session
/// and its players; otherwise this hosts a local game: the human player and an AI opponent on one
/// machine, which is server for everything.
/// </summary>
public class GameNetworkManager : NetworkManager {
	public static GameNetworkManager instance;

	/// <summary>
	/// Made twice for a local game: player 0 the human, player 1 the AI.
	/// </summary>
	public GameObject gamePlayerPrefab;

	bool localGame;

	/// <summary>
	/// True while this manager hosts a local game; a manager kept after its session was shut down hosts nothing.
	/// </summary>
	public bool isLocalGame { get { return localGame && NetworkManager.singleton == this; } }

	void Awake() {
		// A manager kept from an earlier battle whose session has been shut down goes.
		if (instance != null && instance != this && NetworkManager.singleton != instance) {
			Destroy(instance.gameObject);
		}
		instance = this;
		localGame = NetworkManager.singleton == null;
		if (localGame) {
			StartHost();
		}
	}

	void Start() {
		if (isLocalGame && gamePlayerPrefab != null) {
			SpawnLocalPlayer(0, false);
			SpawnLocalPlayer(1, true);
		}
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	void SpawnLocalPlayer(int playerNum, bool isAi) {
		GameObject playerObject = Instantiate(gamePlayerPrefab);
		Player player = playerObject.GetComponent<Player>();
		player.Init(playerNum, playerNum);
		player.isAi = isAi;
		if (isAi) {
			NetworkServer.Spawn(playerObject);
		} else {
			NetworkServer.AddPlayerForConnection(new NetworkConnection(0), playerObject, 0);
		}
	}

	/// <summary>
	/// The server moves everything in a local game; online, each peer moves what it has authority over.
	/// </summary>
	public bool HasAuthority(NetworkBehaviour behaviour) {
		return isLocalGame ? behaviour.isServer : behaviour.hasAuthority;
	}

	public bool IsServer(Ship ship) {
		return ship != null && NetworkServer.active;
	}
}
