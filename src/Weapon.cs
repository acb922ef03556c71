/*
 * Holds one weapon's stats as an asset: damage, firing, status and craft-count values. It derives
 * a damage multiplier from the size classes listed in effectiveAgainst, and builds display text
 * and icons for its statuses through StatusConfig.instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weapon's data, looked up by weaponId through WeaponConfig. The weapon type is the type of
/// projectile it fires.
/// </summary>
public class Weapon : ScriptableObject {

	public enum SizeClass {
		Small,
		Medium,
		Large
	}

	/// <summary>
	/// Damage multiplier against the size classes in effectiveAgainst.
	/// </summary>
	const float EFFECTIVE_DAMAGE = 1.5f;

	public string weaponId;
	public string weaponName;
	public ProjectileController.Type weaponType;
	public GameObject projectilePrefab;

	public float range;
	public float hullDamage;
	public float shieldDamage;
	public float rechargeRate;
	public float beamDuration;
	public float shotForce;
	public float shotAngles;
	public int numberOfShots = 1;
	public bool rotates;
	public float explosiveRange;

	public Status.Type[] statuses = new Status.Type[0];
	public WeaponComponent.TargetRule[] rules;
	public List<SizeClass> effectiveAgainst = new List<SizeClass>();

	public float vampirism;
	public float movementApplied;
	public bool useDamageRamp;
	public AnimationCurve damageRamp;

	public int numFighters;
	public int numBombers;
	public int numAssaultCraft;

	/// <summary>
	/// Gives 1.5 for a listed size class and 1 otherwise; with effectiveAgainst {Large}, Large
	/// gives 1.5 and Small gives 1.
	/// </summary>
	public float GetEffectiveDamage(SizeClass sizeClass) {
		return effectiveAgainst.Contains(sizeClass) ? EFFECTIVE_DAMAGE : 1f;
	}

	public string GetEffectivenessText() {
		if (effectiveAgainst.Count == 0) {
			return string.Empty;
		}
		// The enum values join by name, so {Small, Large} gives "Effective against Small, Large
		// ships".
		return "Effective against " + string.Join(", ", effectiveAgainst) + " ships";
	}

	/// <summary>
	/// The index must lie within statuses, or the lookup throws.
	/// </summary>
	public string GetStatusText(int index) {
		return StatusConfig.instance.GetStatusData(statuses[index]).statusName;
	}

	/// <summary>
	/// Looks up the sprite by the status enum's integer value.
	/// </summary>
	public Sprite GetStatusIcon(int index) {
		return StatusConfig.instance.GetStatusSprite((int)statuses[index]);
	}
}
