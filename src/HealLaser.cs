using UnityEngine;

/// <summary>
/// A Laser fired by a Heal weapon: it hits friendly ships and mends their hull by the share of
/// damage a Laser would deal.
/// </summary>
public class HealLaser : Laser {

	public override void Init (float range, WeaponComponent firingWeapon = null)
	{
		base.Init (range, firingWeapon);
		hitLayers = FactionManager.instance.GetFriendlyShipLayers(faction);
	}

	protected override void DealDamage(IDamageable target, float hullDamage, float shieldDamage, GameObject source, Vector3 location, bool extraEffective) {
		target.HealDamage(hullDamage);
	}

	public override Type GetProjectileType() {
		return Type.Heal;
	}
}
