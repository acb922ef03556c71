using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The root component of every ship, turret, base and mothership. It holds the ship's data, wires
/// up its sibling components when spawned, and takes damage (shield first, then hull) until it
/// dies.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class Ship : NetworkBehaviour, IDamageable, IOrderTarget, IFactionMember, IStrikeDamageable, IComparable<Ship> {

	// The order matters: larger classes sort behind smaller ones, shake harder, get the large
	// trail above Cruiser, and index UIConfig.shipClassIcons.
	public enum Class {
		Frigate,
		Cruiser,
		Battleship,
		Turret,
		Mothership
	}

	public enum SpeedClass {
		Normal,
		Fast,
		Slow
	}

	public enum Trait {
		Warpgate,
		Holofield,
		Spawned,
		SporeBomber,
		PermaStealth,
		Camoflauge,
		EmpImmunity,
		Scavenger,
		FoodSource
	}

	public string shipName;
	public string shipId;
	public string shipDescription;
	public string shipShortDescription;
	public Class shipClass;
	public SpeedClass speedClass;
	public List<Trait> traits = new List<Trait>();
	public float health;
	public int fleetCost;
	public Power power;
	public Transform forwardTransform;

	[SyncVar]
	public int faction;
	[SyncVar]
	public int playerNum;
	[SyncVar]
	public float currentHealth;
	[SyncVar]
	public bool cloaked;
	[SyncVar]
	public bool stealthed;

	public int experience;
	public int controlGroup;
	public float experienceBonus = 1;
	public DamageModifiers damageMods = new DamageModifiers();

	public Action<Ship> deathCallbacks = delegate(Ship s) { };

	public Player controllingPlayer { get; private set; }
	// Found on first use, so a prefab's Ship (which gets no Awake) answers too, as the fleet screens ask it.
	public ShipPathfinder pathfinder { get { return Sibling(ref _pathfinder); } }
	public PowerHandler powerHandler { get { return Sibling(ref _powerHandler); } }
	public ShipGraphics shipGraphics { get { return Sibling(ref _shipGraphics); } }
	public StatusHandler statusHandler { get { return Sibling(ref _statusHandler); } }
	public ShieldComponent shield { get { return Sibling(ref _shield); } }
	private ShipPathfinder _pathfinder;
	private PowerHandler _powerHandler;
	private ShipGraphics _shipGraphics;
	private StatusHandler _statusHandler;
	private ShieldComponent _shield;

	public bool initialized { get; private set; }
	public bool dead { get; private set; }

	private const float CAMO_CHECK_TIME = 0.5f;

	private bool respawned;
	private SelectionHandler selectionHandler;
	private GameObject display;
	private DisplayBar hullBar;
	private DisplayBar shieldBar;

	/// <summary>
	/// How the local player sees this ship: own and allied ships are always in sight, others read
	/// the local faction's sight blackboard.
	/// </summary>
	public SightInfo.State sightState {
		get {
			if (PlayerManager.instance == null || PlayerManager.instance.controllingPlayer == null) {
				return SightInfo.State.InSight;
			}
			return CheckSight(PlayerManager.instance.controllingPlayer.faction);
		}
	}

	T Sibling<T>(ref T component) where T : Component {
		if (component == null) {
			component = GetComponent<T>();
		}
		return component;
	}

	void Awake() {
		selectionHandler = GetComponentInChildren<SelectionHandler>(true);
		currentHealth = health;
	}

	/// <summary>
	/// Server side set-up, called right after the ship is instantiated and before it is spawned.
	/// </summary>
	public void ServerInit(int faction, int playerNum, bool respawned, int experience, int controlGroup) {
		this.faction = faction;
		this.playerNum = playerNum;
		this.respawned = respawned;
		this.experience = experience;
		this.controlGroup = controlGroup;
		currentHealth = health;
	}

	[ClientRpc]
	public void RpcInit() {
		Init();
	}

	/// <summary>
	/// Joins the ship to its player, faction and fleet, and initialises its sibling components.
	/// Runs once; the mothership handler runs here so the fleet knows its mothership at once.
	/// </summary>
	public void Init() {
		if (initialized) {
			return;
		}
		initialized = true;

		controllingPlayer = PlayerManager.instance.GetPlayer(playerNum);
		int shipLayer = LayerMask.NameToLayer("Ship" + faction);
		if (shipLayer >= 0) {
			gameObject.layer = shipLayer;
		}

		// Rank and the player's modifiers scale hull, shield and weapons, as the ship sheet shows.
		experienceBonus = RaceConfig.instance.GetBonusFromRank(RaceConfig.instance.DetermineRank(experience));
		damageMods = controllingPlayer.GetDamageMod();
		if (damageMods == null) {
			damageMods = new DamageModifiers();
		}
		health = health * experienceBonus * (1f + damageMods.hullMod);
		currentHealth = health;
		if (shield != null) {
			shield.Init(this);
		}
		CreateShipDisplay();

		stealthed = traits.Contains(Trait.PermaStealth);

		FactionManager.instance.RegisterShip(this);

		if (GetComponent<MothershipHandler>() != null) {
			GetComponent<MothershipHandler>().Init(this);
		}

		if (ShipConfig.instance != null) {
			ShipConfig.instance.SetShipSpeed(this);
		}
		if (GetComponent<AISteering_Vehicle>() != null) {
			GetComponent<AISteering_Vehicle>().SetupCurrentAsBase();
		}

		if (powerHandler != null) {
			powerHandler.Init(this);
			powerHandler.SetPowerDisplay(CreatePowerDisplay());
		}
		if (statusHandler != null) {
			statusHandler.Init(this, powerHandler);
		}
		if (shipGraphics != null) {
			shipGraphics.Init(this);
		}
		if (GetComponent<SightHandler>() != null) {
			GetComponent<SightHandler>().Init(this);
		}
		// Stealth dims the ship's own sight too; camouflage updates it as it comes and goes.
		if (stealthed && powerHandler != null) {
			powerHandler.UpdateSight();
		}
		if (GetComponent<WeaponComponentHandler>() != null) {
			GetComponent<WeaponComponentHandler>().Init(this);
		}
		if (GetComponent<CarrierBayHandler>() != null) {
			GetComponent<CarrierBayHandler>().Init(faction, playerNum, isServer, experienceBonus);
		}
		if (GetComponent<ShipPointDefense>() != null) {
			GetComponent<ShipPointDefense>().Init(this);
		}
		foreach (FlightPath flightPath in GetComponentsInChildren<FlightPath>()) {
			flightPath.Init(this);
		}

		// Only the local player's ships take taps and drags; others are ordered about, not selected.
		if (!controllingPlayer.IsControllingPlayer()) {
			foreach (ShipInputHandler input in GetComponentsInChildren<ShipInputHandler>()) {
				if (input.GetComponent<Collider2D>() != null) {
					input.GetComponent<Collider2D>().enabled = false;
				}
			}
		}

		controllingPlayer.fleet.AddShip(this, respawned);

		if (traits.Contains(Trait.Camoflauge) && isServer) {
			StartCoroutine(WatchCamoflauge());
		}
	}

	/// <summary>
	/// The power bar prefab follows the ship and shows its active power; without one the ship
	/// carries a display of its own.
	/// </summary>
	ActivePowerDisplay CreatePowerDisplay() {
		GameObject prefab = ShipConfig.instance != null ? ShipConfig.instance.shipPowerBarPrefab : null;
		if (prefab != null && prefab.GetComponentInChildren<ActivePowerDisplay>(true) != null) {
			GameObject display = Instantiate(prefab, transform.position, prefab.transform.rotation);
			display.transform.parent = transform;
			return display.GetComponentInChildren<ActivePowerDisplay>(true);
		}
		return gameObject.AddComponent<ActivePowerDisplay>();
	}

	/// <summary>
	/// The display prefab holds the hull bar, then the shield bar; a ship without a shield shows no shield bar.
	/// It is not a child of the ship, so the ship's fades leave the bars' own fading alone; it follows the ship
	/// and is shown only while the ship's sprite is drawn.
	/// </summary>
	void CreateShipDisplay() {
		GameObject prefab = ShipConfig.instance != null ? ShipConfig.instance.shipDisplayPrefab : null;
		if (prefab == null) {
			return;
		}
		display = Instantiate(prefab, transform.position, prefab.transform.rotation);
		DisplayBar[] bars = display.GetComponentsInChildren<DisplayBar>();
		hullBar = bars[0];
		hullBar.Init();
		hullBar.SetColor(ShipConfig.instance.healthColor);
		if (shield != null && shield.shieldHealth > 0) {
			shieldBar = bars[1];
			shieldBar.Init();
		} else {
			bars[1].gameObject.SetActive(false);
		}
		UpdateDisplay();
	}

	void LateUpdate() {
		if (display != null) {
			display.transform.position = transform.position;
			display.SetActive(shipGraphics.normalObject.GetComponent<SpriteRenderer>().enabled);
		}
	}

	void OnDestroy() {
		Destroy(display);
	}

	/// <summary>
	/// Sets the bars to the current hull and shield; a shield that is down and recharging keeps its bar in view.
	/// </summary>
	public void UpdateDisplay() {
		if (hullBar == null) {
			return;
		}
		hullBar.SetPercent(currentHealth / health);
		if (shieldBar != null) {
			shieldBar.SetPercent(shield.currentHealth / shield.shieldHealth);
			shieldBar.SetColor(shield.shieldOnline ? ShipConfig.instance.shieldColor : ShipConfig.instance.rechargingShieldColor);
			shieldBar.SetCanFade(shield.shieldOnline);
		}
	}

	/// <summary>
	/// Camoflauge hides the ship while it is within camoRange of terrain.
	/// </summary>
	IEnumerator WatchCamoflauge() {
		bool nearTerrain = false;
		while (true) {
			bool near = Physics2D.OverlapCircle(transform.position, ShipConfig.instance.camoRange, LayerConfig.instance.terrainLayers) != null;
			if (near != nearTerrain) {
				nearTerrain = near;
				stealthed = near || traits.Contains(Trait.PermaStealth);
				if (powerHandler != null) {
					powerHandler.UpdateSight();
				}
			}
			yield return new WaitForSeconds(CAMO_CHECK_TIME);
		}
	}

	#region damage
	/// <summary>
	/// The shield takes the shield damage first; only the share of the hit it could not absorb
	/// reaches the hull. Only the server changes health.
	/// </summary>
	public void TakeDamage(float hullDamage, float shieldDamage, GameObject source, Vector3 location, bool extraEffective = false) {
		if (dead || !isServer) {
			return;
		}

		bool shieldHit = false;
		float hullShare = 1f;
		if (shield != null && shield.shieldOnline) {
			// An online shield stops the whole hit, unless the hit empties it.
			shieldHit = true;
			hullShare = 0f;
			if (shieldDamage > 0) {
				float absorbed = shield.TakeDamage(shieldDamage);
				hullShare = 1f - absorbed / shieldDamage;
			}
		}

		if (hullShare > 0) {
			currentHealth -= hullDamage * hullShare;
		}

		ShowHitEffect(location, shieldHit, extraEffective);
		UpdateDisplay();
		if (controllingPlayer != null && controllingPlayer.IsControllingPlayer()) {
			if (shipClass == Class.Mothership) {
				GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(GameEvent.Type.MothershipAttacked, transform.position, "", null, gameObject));
				VocalManager.instance.PlayVocals(VocalEntry.LineName.MothershipAttacked);
			} else {
				VocalManager.instance.PlayVocals(VocalEntry.LineName.UnderAttack);
			}
		}

		if (pathfinder != null) {
			pathfinder.DisruptStrategicMove();
		}

		CheckDeath();
	}

	/// <summary>
	/// Strikecraft, bombers and point defence deal the same damage to shield and hull.
	/// </summary>
	public void TakeDamage(float damage) {
		TakeDamage(damage, damage, null, transform.position);
	}

	public void HealDamage(float health) {
		if (dead) {
			return;
		}
		currentHealth = Mathf.Min(this.health, currentHealth + health);
		UpdateDisplay();
	}

	/// <summary>
	/// A positive change heals, a negative one damages: the hull change goes to the hull and the
	/// shield change to the shield, without hit effects.
	/// </summary>
	public void ChangeHealthFromStatus(float hullChange, float shieldChange, Status.Type type) {
		if (dead) {
			return;
		}
		currentHealth = Mathf.Min(health, currentHealth + hullChange);
		if (shield != null && shieldChange != 0) {
			shield.ChangeHealth(shieldChange);
		}
		UpdateDisplay();
		if (hullChange < 0 && pathfinder != null) {
			pathfinder.DisruptStrategicMove();
		}
		CheckDeath();
	}

	public void ApplyStatuses(Status.Type[] statuses) {
		if (dead || statuses == null || statusHandler == null) {
			return;
		}
		bool shieldUp = shield != null && shield.shieldOnline;
		for (int i = 0; i < statuses.Length; i++) {
			statusHandler.AddStatus(statuses[i], shieldUp);
		}
	}

	/// <summary>
	/// Pushes the ship away from relativePoint by distance; a negative distance pulls it closer.
	/// </summary>
	public void ApplyMovement(Vector3 relativePoint, float distance) {
		Vector3 direction = transform.position - relativePoint;
		direction.z = 0;
		if (pathfinder != null) {
			pathfinder.RpcSetDisplacement(direction.normalized * distance);
		}
	}

	void ShowHitEffect(Vector3 location, bool shieldHit, bool extraEffective) {
		if (ShipConfig.instance == null || PoolManager.instance == null || sightState != SightInfo.State.InSight) {
			return;
		}
		GameObject effect;
		if (shieldHit) {
			effect = extraEffective ? ShipConfig.instance.effectiveShieldHitEffect : ShipConfig.instance.shieldHitEffect;
		} else {
			effect = extraEffective ? ShipConfig.instance.effectiveHullHitEffect : ShipConfig.instance.hullHitEffect;
		}
		if (effect != null) {
			PoolManager.instance.SpawnPrefab(effect, location, effect.transform.rotation);
		}
	}

	void CheckDeath() {
		if (currentHealth <= 0 && !dead) {
			Die();
		}
	}

	/// <summary>
	/// Death effects run on every peer; the server removes the ship from its fleet and faction and
	/// destroys it.
	/// </summary>
	void Die() {
		dead = true;
		currentHealth = 0;

		if (statusHandler != null) {
			statusHandler.CheckDeathEffects();
		}
		deathCallbacks(this);

		RpcShowDeath();

		if (traits.Contains(Trait.SporeBomber) && ShipConfig.instance.sporeExplosionRadius > 0) {
			List<Ship> ships = ShipHelper.GetShipsInRange(transform.position, ShipConfig.instance.sporeExplosionRadius);
			for (int i = 0; i < ships.Count; i++) {
				if (ships[i] != this && ships[i].faction != faction) {
					ships[i].TakeDamage(ShipConfig.instance.sporeExplosionDamage, ShipConfig.instance.sporeExplosionDamage, gameObject, transform.position);
				}
			}
		}

		if (controllingPlayer != null) {
			controllingPlayer.fleet.RemoveShip(this);
			if (controllingPlayer.IsControllingPlayer() && shipClass != Class.Turret) {
				GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(GameEvent.Type.ShipDestroyed, transform.position));
			}
		}
		FactionManager.instance.UnregisterShip(this);
		if (SelectionManager.instance != null && selectionHandler != null) {
			SelectionManager.instance.AttemptRemoveFromSelection(selectionHandler);
		}

		NetworkServer.Destroy(gameObject);
	}

	[ClientRpc]
	void RpcShowDeath() {
		if (shipGraphics != null) {
			shipGraphics.ShowDeathAnimation();
		}
		GameObject explosion = ShipConfig.instance.GetExplosionPrefab(this);
		if (explosion != null) {
			PoolManager.instance.SpawnPrefab(explosion, transform.position, explosion.transform.rotation);
		}
	}
	#endregion

	public void UseWeapon(WeaponComponent weapon) {
		// Firing gives the ship away: it leaves strategic movement.
		if (pathfinder != null) {
			pathfinder.DisruptStrategicMove();
		}
	}

	[ClientRpc]
	public void RpcSetCloaked() {
		cloaked = powerHandler != null && powerHandler.isCloaked;
	}

	[Command]
	public void CmdTeleport(Vector3 position) {
		position.z = 0;
		if (PowerConfig.instance != null && PowerConfig.instance.teleportEffectPrefab != null) {
			PoolManager.instance.SpawnPrefab(PowerConfig.instance.teleportEffectPrefab, transform.position, Quaternion.identity);
		}
		if (pathfinder != null) {
			pathfinder.StopMovement();
		}
		transform.position = position;
		gameObject.AddComponent<TeleportEffect>().Init();
	}

	#region queries
	public int GetFaction() {
		return faction;
	}

	public ShieldComponent GetShield() {
		return shield;
	}

	public Weapon.SizeClass GetSizeClass() {
		switch (shipClass) {
			case Class.Frigate:
				return Weapon.SizeClass.Small;
			case Class.Cruiser:
			case Class.Turret:
				return Weapon.SizeClass.Medium;
			default:
				return Weapon.SizeClass.Large;
		}
	}

	/// <summary>
	/// How the given faction sees this ship; its own faction always sees it.
	/// </summary>
	public SightInfo.State CheckSight(int viewingFaction) {
		if (viewingFaction == faction || SightBlackboard.instance == null) {
			return SightInfo.State.InSight;
		}
		return SightBlackboard.instance.GetStateFromFaction(gameObject.GetInstanceID(), viewingFaction);
	}

	public bool CheckVisible() {
		return sightState == SightInfo.State.InSight;
	}

	public bool IsSelected() {
		return selectionHandler != null && selectionHandler.selected;
	}

	/// <summary>
	/// Enemies can be attacked, and friendly ships healed by a ship with healing weapons. Other
	/// friendly ships, and the ship itself, give no order, so a tap on them selects them instead.
	/// </summary>
	public Order.Type[] GetOrderOptions(Ship orderUser) {
		if (orderUser == null || orderUser == this) {
			return new Order.Type[0];
		}
		if (orderUser.faction != faction) {
			return new Order.Type[] { Order.Type.Attack };
		}
		WeaponComponentHandler weapons = orderUser.GetComponent<WeaponComponentHandler>();
		if (weapons != null && weapons.targetsFriendlies) {
			return new Order.Type[] { Order.Type.Heal };
		}
		return new Order.Type[0];
	}

	public Vector3 GetDisplayScale() {
		if (shipGraphics != null && shipGraphics.normalObject != null && shipGraphics.normalObject.GetComponent<SpriteRenderer>() != null) {
			return shipGraphics.GetShipBounds().size;
		}
		return transform.localScale;
	}

	/// <summary>
	/// Ships sort by class, then cost, then name.
	/// </summary>
	public int CompareTo(Ship other) {
		if (other == null) {
			return 1;
		}
		if (shipClass != other.shipClass) {
			return shipClass.CompareTo(other.shipClass);
		}
		if (fleetCost != other.fleetCost) {
			return fleetCost.CompareTo(other.fleetCost);
		}
		return string.Compare(shipName, other.shipName, StringComparison.Ordinal);
	}
	#endregion
}
