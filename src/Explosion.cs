using UnityEngine;

/// <summary>
/// Area damage. The calls work from the explosion prefab's component as well as from a spawned
/// one, since they use only their arguments: every ship of another faction within the range is
/// hit.
/// </summary>
public class Explosion : MonoBehaviour {

	/// <summary>
	/// Even an explosion without splash reaches what the projectile touched.
	/// </summary>
	const float CONTACT_RANGE = 0.5f;

	/// <summary>
	/// With hitsAllFactions, ships of the given faction are hit too.
	/// </summary>
	public void Init(int faction, float range, float hullDamage, float shieldDamage, Vector3 position, bool hitsAllFactions) {
		LayerMask layers = hitsAllFactions ? (LayerMask)LayerMask.GetMask("Ship0", "Ship1", "Ship2", "Ship3") : FactionManager.instance.GetEnemyShipLayers(faction);
		Collider2D[] hits = Physics2D.OverlapCircleAll(position, Mathf.Max(range, CONTACT_RANGE), layers);
		for (int i = 0; i < hits.Length; i++) {
			IDamageable target = hits[i].GetComponentInChildren<IDamageable>();
			if (target != null && (hitsAllFactions || target.GetFaction() != faction)) {
				target.TakeDamage(hullDamage, shieldDamage, gameObject, hits[i].bounds.ClosestPoint(position));
			}
		}
	}

	/// <summary>
	/// A weapon's explosion deals the weapon's damage, with its size class bonus and statuses, to
	/// each enemy ship within its explosive range.
	/// </summary>
	public void CheckWeaponExplosion(int faction, Weapon weapon, float damageMod, Vector3 position) {
		Collider2D[] hits = Physics2D.OverlapCircleAll(position, Mathf.Max(weapon.explosiveRange, CONTACT_RANGE), FactionManager.instance.GetEnemyShipLayers(faction));
		for (int i = 0; i < hits.Length; i++) {
			IDamageable target = hits[i].GetComponentInChildren<IDamageable>();
			if (target == null || target.GetFaction() == faction) {
				continue;
			}
			float effectiveDamage = weapon.GetEffectiveDamage(target.GetSizeClass());
			target.ApplyStatuses(weapon.statuses);
			target.TakeDamage(weapon.hullDamage * damageMod * ShipConfig.instance.globalDamageMod * effectiveDamage,
				weapon.shieldDamage * damageMod * ShipConfig.instance.globalDamageMod * effectiveDamage,
				gameObject, hits[i].bounds.ClosestPoint(position), effectiveDamage > 1);
			if (weapon.movementApplied != 0) {
				target.ApplyMovement(position, weapon.movementApplied);
			}
		}
	}
}
