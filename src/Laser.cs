/*
 * Runs a beam weapon projectile: each logic tick adds elapsed time, and every fifth tick casts a
 * 2D ray from the firer's shot point against enemy ship layers, damaging the hit target by the
 * share of lifetime built up since the last cast. The beam ends early when the firer or its target
 * is gone. The start and end points it sets are drawn through a pooled LaserRenderer, spawned on
 * first appearance and released on disable.
 */
using UnityEngine.Networking;
using UnityEngine;

public class Laser : ProjectileController {
	// player-specific constants
	private const int FRAMES_TO_SKIP = 4;

	/// <summary>
	/// SyncVar fields set on the server propagate to clients, where HandleProjectileAppearance
	/// draws from the endpoints.
	/// </summary>
	[SyncVar]
	public Vector3 startPoint;
	[SyncVar]
	public Vector3 endPoint;

	// handles damage modifying over time
	[SyncVar]
	public float damageRampMod;
	public AnimationCurve damageRamp;
	public bool useDamageRamp;

	public GameObject laserDrawerPrefab;
	public LaserRenderer laserDrawer { get; private set; }
	protected LayerMask hitLayers;
	private int skippedFrames;
	/// <summary>
	/// timeBuiltUp is cleared by every cast and scales that cast's damage, while timeExisted only
	/// resets in Init and drives the ramp curve.
	/// </summary>
	private float timeBuiltUp = 0;
	private float timeExisted = 0;

	public override void Init (float range, WeaponComponent firingWeapon = null)
	{
		base.Init (range, firingWeapon);
		hitLayers = FactionManager.instance.GetEnemyShipLayers(faction);
		timeBuiltUp = 0;
		skippedFrames = 0;
		timeExisted = 0;
		
		if(firingWeapon != null && firingWeapon.weapon != null) {
			damageRamp = firingWeapon.weapon.damageRamp;
			useDamageRamp = firingWeapon.weapon.useDamageRamp;
		}
		// The ramp is read after it is taken from the firing weapon, not from the last use of this pooled beam.
		damageRampMod = DetermineDamageRamp();
	}

	override protected void HandleProjectileLogic() {
		timeBuiltUp += Time.deltaTime;
		timeExisted += Time.deltaTime;

		if(firer == null || firer.fireTarget == null || !firer.fireTarget.HasShot()) {
			HandleOutOfTime(); // Destroy laser prematurely if target is dead
		}
		else if (skippedFrames >= FRAMES_TO_SKIP && firer != null) {
			FireLaser();
		} else {
			// With FRAMES_TO_SKIP at 4, the counter climbs 0 to 4 over four ticks and the fifth
			// tick casts, which resets it to 0.
			skippedFrames++;
		}
	}
	
	override protected void HandleProjectileAppearance() {
		DrawLaser(startPoint, endPoint);
	}

	private float DetermineDamageRamp() {
		float result = 1;

		if(useDamageRamp) {
			// The curve input is the fraction of lifetime elapsed, for example 0.5s into a 2s beam
			// evaluates it at 0.25.
			result = damageRamp.Evaluate(timeExisted/lifetime);
		}

		return result;
	}

	private void FireLaser() { 
		// only calculate damage ramp once per frame, because it's pointless to do it that many times per frame.
		if(useDamageRamp) {
			damageRampMod = DetermineDamageRamp();
		}

		startPoint = firer.shotPoint.position;
		RaycastHit2D hit = Physics2D.Raycast(firer.shotPoint.position, firer.GetFireDirection(), firer.range, hitLayers);
		if(hit.collider != null) {
			endPoint = hit.point;
			if(hit.collider.GetComponentInChildren<IDamageable>() != null) {
				if(weapon != null) {
					// Calculate effective damage based on weapon type
					float effectiveDamage = weapon.GetEffectiveDamage(hit.collider.GetComponentInChildren<IDamageable>().GetSizeClass());
					// Apply damage and statuses
					hit.collider.GetComponentInChildren<IDamageable>().ApplyStatuses(weapon.statuses);
					// With lifetime 2 and 0.1s built up, this cast deals 5% of hullDamage before
					// the other multipliers; extraEffective is flagged when the size-class
					// multiplier exceeds 1.
					DealDamage(hit.collider.GetComponentInChildren<IDamageable>(), weapon.hullDamage*(timeBuiltUp/lifetime)*weaponDamageMod*ShipConfig.instance.globalDamageMod*effectiveDamage*damageRampMod,
																				  weapon.shieldDamage*(timeBuiltUp/lifetime)*weaponDamageMod*ShipConfig.instance.globalDamageMod*effectiveDamage*damageRampMod, this.gameObject, hit.point, effectiveDamage > 1);

					if(weapon.movementApplied != 0) {
						hit.collider.GetComponentInChildren<IDamageable>().ApplyMovement(startPoint, weapon.movementApplied*(timeBuiltUp/lifetime)*damageRampMod);
					}

					if(firer != null && weapon.vampirism != 0) {
						// Healing equals the hull damage just dealt, times the vampirism fraction.
						firer.ship.HealDamage(weapon.hullDamage*(timeBuiltUp/lifetime)*weaponDamageMod*ShipConfig.instance.globalDamageMod*effectiveDamage*damageRampMod*weapon.vampirism);
					}
				} else {
					// Without weapon data the base damage goes to both hull and shields, with no
					// size-class bonus.
					DealDamage(hit.collider.GetComponentInChildren<IDamageable>(), damage*(timeBuiltUp/lifetime)*weaponDamageMod*ShipConfig.instance.globalDamageMod*damageRampMod,
																				  damage*(timeBuiltUp/lifetime)*weaponDamageMod*ShipConfig.instance.globalDamageMod*damageRampMod, this.gameObject, hit.point, false);
				}
			}
		} else {
			// On a miss the beam is drawn at full range, and the built-up time is still cleared
			// below, so that time never deals damage.
			endPoint = firer.shotPoint.position + firer.GetFireDirection()*firer.range;
		}
		timeBuiltUp = 0;
		skippedFrames = 0;
	}

	protected virtual void DealDamage(IDamageable target, float hullDamage, float shieldDamage, GameObject source, Vector3 location, bool extraEffective) {
		target.TakeDamage(hullDamage, shieldDamage, source, location, extraEffective);
	}

	private void DrawLaser(Vector3 start, Vector3 end) {
		if(laserDrawer != null) {
			laserDrawer.startPosition = start;
			laserDrawer.endPosition = end;
		}
	}

	override protected void AssignAppearance() {
		if(laserDrawer == null) {
			// The renderer is spawned once and reused; its colour is set on every call.
			laserDrawer = PoolManager.instance.SpawnPrefab(laserDrawerPrefab, transform.position, laserDrawerPrefab.transform.rotation).GetComponent<LaserRenderer>();
		}
        laserDrawer.SetColor(FactionManager.instance.GetFactionColor(faction));
	}

    void OnDisable() {
        if (laserDrawer != null)
        {
            laserDrawer.Cleanup(); 
            // Nulling it makes the next AssignAppearance spawn a fresh renderer.
            laserDrawer = null;
        }
    }


    public override Type GetProjectileType() {
        return Type.Laser;
    }
}
