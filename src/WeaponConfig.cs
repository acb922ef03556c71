using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene registry of every weapon, looked up by weaponId, and the weapon type icons, indexed by
/// ProjectileController.Type.
/// </summary>
public class WeaponConfig : MonoBehaviour {
	public static WeaponConfig instance;

	public Weapon[] weapons;
	public Sprite[] weaponIcons;

	Dictionary<string, Weapon> weaponDict = new Dictionary<string, Weapon>();

	void Awake() {
		instance = this;
		for (int i = 0; i < weapons.Length; i++) {
			weaponDict[weapons[i].weaponId] = weapons[i];
		}
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public Weapon GetWeapon(string weaponId) {
		Weapon weapon;
		if (weaponId != null && weaponDict.TryGetValue(weaponId, out weapon)) {
			return weapon;
		}
		return null;
	}

	public string GetWeaponType(Weapon weapon) {
		return weapon.weaponType.ToString();
	}
}
