using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The ship's shield. It absorbs damage before the hull, goes offline when emptied or hit by an
/// EMP, recharges all the time, and comes back online once full again.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class ShieldComponent : NetworkBehaviour {

	public float shieldHealth;
	public float shieldRechargeRate;

	[SyncVar]
	public float currentHealth;
	[SyncVar]
	public bool shieldOnline = true;

	private Ship ship;
	private float damageReduction = 0;
	private float rechargeModifier = 1;

	void Awake() {
		currentHealth = shieldHealth;
	}

	/// <summary>
	/// Rank and the player's shield modifier scale the shield, as the ship sheet shows.
	/// </summary>
	public void Init(Ship ship) {
		this.ship = ship;
		shieldHealth = shieldHealth * ship.experienceBonus * (1f + ship.damageMods.shieldMod);
		currentHealth = shieldHealth;
		shieldOnline = shieldHealth > 0;
	}

	void Update() {
		if (!isServer || currentHealth >= shieldHealth) {
			return;
		}
		float globalMod = ShipConfig.instance != null ? ShipConfig.instance.globalShieldRechargeMod : 1f;
		currentHealth = Mathf.Min(shieldHealth, currentHealth + shieldRechargeRate * rechargeModifier * globalMod * Time.deltaTime);
		if (!shieldOnline && currentHealth >= shieldHealth) {
			shieldOnline = true;
		}
		ship.UpdateDisplay();
	}

	/// <summary>
	/// Returns how much of the damage the shield absorbed: all of it while the shield holds, the
	/// part that emptied it when it breaks. Damage reduction makes the shield take less.
	/// </summary>
	public float TakeDamage(float damage) {
		if (!shieldOnline || damage <= 0) {
			return 0;
		}
		float taken = damage * Mathf.Max(0, 1f - damageReduction);
		if (taken < currentHealth) {
			currentHealth -= taken;
			return damage;
		}
		float absorbed = taken > 0 ? damage * currentHealth / taken : damage;
		currentHealth = 0;
		shieldOnline = false;
		return absorbed;
	}

	public void ChangeHealth(float change) {
		currentHealth = Mathf.Clamp(currentHealth + change, 0, shieldHealth);
		if (currentHealth <= 0) {
			shieldOnline = false;
		}
	}

	/// <summary>
	/// An EMP empties the shield unless the ship is immune.
	/// </summary>
	public void SufferEmp() {
		if (ship != null && ship.traits.Contains(Ship.Trait.EmpImmunity)) {
			return;
		}
		currentHealth = 0;
		shieldOnline = false;
	}

	public void SetShieldModifiers(float damageReduction, float rechargeModifier) {
		this.damageReduction = damageReduction;
		this.rechargeModifier = rechargeModifier;
	}
}
