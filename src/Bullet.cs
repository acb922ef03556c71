using UnityEngine;

/// <summary>
/// A projectile that flies with the velocity its weapon gives it and hits the first ship of
/// another faction it touches. Splash weapons explode on the hit.
/// </summary>
public class Bullet : ProjectileController {

	protected bool fired;

	public override void Init(float range, WeaponComponent firingWeapon = null) {
		base.Init(range, firingWeapon);
		// Pooled bullets come back with the flags of their last flight.
		fired = false;
		exploded = false;
	}

	protected override void HandleCollision(Collider2D col) {
		if (fired || exploded) {
			return;
		}
		IDamageable target = col.GetComponentInChildren<IDamageable>();
		if (target == null || target.GetFaction() == faction) {
			return;
		}

		fired = true;
		if (GetExplosionRange() > 0 && explosionPrefab != null) {
			Explode();
			return;
		}

		if (weapon != null) {
			float effectiveDamage = weapon.GetEffectiveDamage(target.GetSizeClass());
			float hullDamage = weapon.hullDamage * weaponDamageMod * ShipConfig.instance.globalDamageMod * effectiveDamage;
			target.ApplyStatuses(weapon.statuses);
			target.TakeDamage(hullDamage,
				weapon.shieldDamage * weaponDamageMod * ShipConfig.instance.globalDamageMod * effectiveDamage,
				gameObject, transform.position, effectiveDamage > 1);
			if (weapon.movementApplied != 0) {
				target.ApplyMovement(startPos, weapon.movementApplied);
			}
			if (firer != null && firer.ship != null && weapon.vampirism != 0) {
				firer.ship.HealDamage(hullDamage * weapon.vampirism);
			}
		}
		else {
			float hitDamage = damage * weaponDamageMod * ShipConfig.instance.globalDamageMod;
			target.TakeDamage(hitDamage, hitDamage, gameObject, transform.position);
		}

		if (collisionPrefab != null) {
			PoolManager.instance.SpawnPrefab(collisionPrefab, transform.position, collisionPrefab.transform.rotation);
		}
		Cleanup();
	}
}
