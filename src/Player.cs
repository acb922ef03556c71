using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One side of a battle, on the player object beside its PlayerFleetController and FleetAiHandler.
/// In a 1v1 the faction and the player number are the same.
/// </summary>
public class Player : NetworkBehaviour {
	public enum Faction {
		Left,
		Right
	}

	public int faction;
	public int playerNum;

	public bool isAi;
	/// <summary>
	/// Autoplay: the fleet AI drives a human player's ships and the player's input is ignored.
	/// </summary>
	public bool aiControlled;
	/// <summary>
	/// True for the human player whose ships this machine commands.
	/// </summary>
	public bool canControl;

	[SyncVar]
	public bool finishedSetup;
	public bool reset;

	public float orderPool;

	public PlayerFleetController fleet;

	private DamageModifiers damageMods;

	void Awake() {
		if (fleet == null) {
			fleet = GetComponent<PlayerFleetController>();
		}
	}

	/// <summary>
	/// Registration waits for Start so that a lobby's Init and local-player assignment come first.
	/// </summary>
	void Start() {
		canControl = !isAi && (GameNetworkManager.instance == null || GameNetworkManager.instance.isLocalGame || isLocalPlayer);

		if (isAi || GetComponent<FleetAiHandler>() != null) {
			PrepareAiHandler();
		}

		if (PlayerManager.instance != null) {
			PlayerManager.instance.AddPlayer(this);
		}
		if (FactionManager.instance != null) {
			FactionManager.instance.AddPlayer(this);
		}
	}

	void OnDestroy() {
		if (PlayerManager.instance != null) {
			PlayerManager.instance.RemovePlayer(this);
		}
	}

	void Update() {
		// Order points build up during a match, on every peer, as RpcUsePower spends them on every peer.
		if (GameStateManager.instance != null && GameStateManager.instance.gameInProgress && PlayerConfig.instance != null) {
			orderPool = Mathf.Min(PlayerConfig.instance.maxOrderPool, orderPool + PlayerConfig.instance.orderPoolRate * Time.deltaTime);
		}
	}

	public void Init(int faction, int playerNum) {
		this.faction = faction;
		this.playerNum = playerNum;
	}

	/// <summary>
	/// Clears the player's ships and powers; reset turns true once the ships are gone.
	/// </summary>
	public void Reset() {
		reset = false;
		StartCoroutine(ResetPlayer());
	}

	IEnumerator ResetPlayer() {
		fleet.RpcCleanShips();
		orderPool = 0;
		// Destroy takes effect at the end of the frame.
		yield return null;
		reset = true;
	}

	/// <summary>
	/// Called at match start for human players: the fleet AI is made ready for autoplay but left
	/// off, so the player starts in control.
	/// </summary>
	public void AssignControlToAi() {
		FleetAiHandler handler = PrepareAiHandler();
		aiControlled = false;
		handler.SetOn(false);
	}

	/// <summary>
	/// The fleet choice has been sent; the player is set up once the server holds it.
	/// </summary>
	public void IdleUntilFleetSet() {
		StartCoroutine(WaitForFleetChoices());
	}

	IEnumerator WaitForFleetChoices() {
		yield return new WaitUntil(() => fleet.fleetChoices.Count > 0);
		finishedSetup = true;
	}

	public void SetDamageMod(DamageModifiers damageMods) {
		this.damageMods = damageMods;
	}

	public DamageModifiers GetDamageMod() {
		if (damageMods == null) {
			damageMods = new DamageModifiers();
		}
		return damageMods;
	}

	public bool IsControllingPlayer() {
		return PlayerManager.instance != null && PlayerManager.instance.controllingPlayer == this;
	}

	public bool CheckCanUsePower(Power power) {
		return power != null && orderPool >= power.orderCost;
	}

	/// <summary>
	/// AI players need an initialised FleetAiHandler from the start; humans get theirs at match start, for autoplay.
	/// </summary>
	FleetAiHandler PrepareAiHandler() {
		FleetAiHandler handler = GetComponent<FleetAiHandler>();
		if (handler == null) {
			handler = gameObject.AddComponent<FleetAiHandler>();
		}
		if (handler.player != this) {
			handler.Init(this);
		}
		return handler;
	}
}
