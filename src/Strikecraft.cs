/*
 * A damageable faction member tied to a CarrierBay. On the server it burns fuel each frame, sets
 * returningToBase when fuel runs out, asks its bay to refuel it once close, and calls Die at zero
 * health, which unregisters it and sends the explosion RPC that destroys it on the server. Every
 * instance tints itself by faction, and a coroutine hides its visuals unless a ship of the local
 * player's fleet has it within vision range.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

[NetworkSettings(channel = 3, sendInterval = 0.2f)]
public class Strikecraft : NetworkBehaviour, IFactionMember, IStrikeDamageable {

	private const float VISUAL_UPDATE_TIME = 0.5f;
	//the target on the other side of the wormhole
	//saved in the craft to maintain continuity with command
	public GameObject target;
	public CarrierBay.Type type;
	/// <summary>
	/// Clients receive the server's value; Start applies it on clients to set colours, sensors and
	/// weapon.
	/// </summary>
	[SyncVar]
	public int faction;
	public float fuel;

	public float health;

	public bool returningToBase;

	public float carrierPickupRange;

	public GameObject visuals;
	public Sprite[] factionSpecificSprites;

	/// <summary>
	/// Seeded from fuel and health in Awake; fuel counts down in seconds of Time.deltaTime.
	/// </summary>
	private float currentFuel;
	private float currentHealth;

	public float sightRange = 4;

	//server only @{
	public StrikecraftPathfinder pathfinder { get; private set; }
	public StrikecraftWeapon weapon { get; private set; }
	public CarrierBay carrierBay { get; private set; }
	//end @}

	//called on every instance
	private void Awake() {
		pathfinder = GetComponent<StrikecraftPathfinder> ();
		weapon = GetComponent<StrikecraftWeapon> ();
		currentFuel = fuel;
		currentHealth = health;
	}

	private void Start() {
		// Start runs SetFaction only on clients, so on the server the tint, sensor layers and
		// weapon Init happen only through an explicit SetFaction call.
		if (!isServer) {
			SetFaction (faction);
		}

		StartCoroutine(UpdateVisuals());
	}

	private void Update() {
		if (!isServer)
			return;
		// Die disables the component, so Update stops after the first zero-health frame.
		if (currentHealth <= 0) {
			Die();
			return;
		}

		//also server
		if (currentFuel > 0) {
			currentFuel -= Time.deltaTime;
		} else {
			returningToBase = true;
		}

		// This reads carrierBay.transform whenever returningToBase is true, so SetCarrier must
		// have run first; StartRefuel is repeated every frame in range.
		if (returningToBase && Vector3.Distance (transform.position, carrierBay.transform.position) < carrierPickupRange) {
			carrierBay.StartRefuel (this);
		}
	}

	public void SetCarrier(CarrierBay carrierBay) {
		this.carrierBay = carrierBay;
		// The fleet's raceId indexes factionSpecificSprites on every client, so the array needs an
		// entry for each race id used.
		RpcUpdateAppearance (carrierBay.ship.controllingPlayer.fleet.raceId);
	}

	[ClientRpc]
	private void RpcUpdateAppearance(int raceId) {
		GetComponentInChildren<SpriteRenderer> (true).sprite = factionSpecificSprites [raceId];
	}

	public void TakeDamage(float damageTaken) {
		currentHealth -= damageTaken;
	}

	public void SetFaction(int faction) {
		this.faction = faction;
		SetupFaction ();
	}

	private void SetupFaction() {
		// Two parts faction colour to one part white, e.g. red (1,0,0) becomes (1, 1/3, 1/3).
		GetComponentInChildren<SpriteRenderer> ().color = (FactionManager.instance.GetFactionColor (faction)*2+Color.white)/3;
		GetComponentInChildren<TrailRenderer> ().startColor = FactionManager.instance.GetFactionColor (faction);
		if (type == CarrierBay.Type.Bomber) {
			GetComponent<StrikecraftSensors> ().layersToCheck = FactionManager.instance.GetEnemyShipLayers (faction);
		}
		GetComponent<StrikecraftWeapon> ().Init (this);
	}

	public void Die() {
		if (carrierBay != null)
			carrierBay.RemoveCraft (this);
		// Update stops, so the death is not repeated while the RPC that destroys the craft is on its way.
		enabled = false;
		RpcShowDeath ();
	}

	public int GetFaction() {
		return this.faction;
	}

	[ClientRpc]
	private void RpcShowDeath() {
		PoolManager.instance.SpawnPrefab (ShipConfig.instance.smallDeathExplosionPrefab, transform.position, Quaternion.identity);
		if (isServer)
			Destroy (this.gameObject);
	}

	private IEnumerator UpdateVisuals() {
		while (true) {
			CheckVisible();
			// A jittered 0.45–0.55 second interval keeps many craft from checking on the same
			// frame.
			yield return new WaitForSeconds (Random.Range(VISUAL_UPDATE_TIME-0.05f,VISUAL_UPDATE_TIME+0.05f));
		}
	}

	private void CheckVisible() {
		Player owner  =  PlayerManager.instance.GetPlayerFromFaction (faction);

		// Craft owned by the local player are never hidden.
		if (owner == PlayerManager.instance.controllingPlayer) {
			return;
		}

		bool shouldBeVisible = false;
		for (int i = 0; i < PlayerManager.instance.controllingPlayer.fleet.ships.Count; i++) {
			Ship ship = PlayerManager.instance.controllingPlayer.fleet.ships [i];
			if (ship.GetComponent<SightHandler> ().sightRange * ship.GetComponent<SightHandler> ().sightModifier >= 
				Vector3.Distance (ship.transform.position, transform.position)) {
				shouldBeVisible = true;
				break;
			}
		}

		if (shouldBeVisible) {
			visuals.SetActive (true);
		} else {
			visuals.SetActive (false);
		}
	}
}
