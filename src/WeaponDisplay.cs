/*
 * Fills a weapon info card: title and type icon, stat bars whose rows depend on the weapon type,
 * effectiveness text, status slots and trait icons. DisplayWeapon hides the card for a null
 * weapon. Otherwise it adds the modifier bonus for the weapon's type to the given bonus and hands
 * both to ShowStats, which fills rows in order and hides the rest.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class WeaponDisplay : MonoBehaviour {

    public Text weaponText;
	public Text effectivenessText;
	public Image statusImage;
    public Text[] statusTexts;
	public Image[] statusImages;
    public Image weaponType;
    public GameObject[] statusEntries;
	public GameObject focusEffect;
	public GameObject scattershot;
	public GameObject tractorBeam;
	public GameObject repulsorBeam;
    public GameObject salvageBeam;
	public GameObject toSuppress;

    /// <summary>
    /// Gathered from children on the first call and reused, so the row order is fixed by the
    /// hierarchy at that time.
    /// </summary>
    private StatEntry[] statEntries;

    public void DisplayWeapon(Weapon weapon, float damageBonus, DamageModifiers damageMods) {
        if (statEntries == null) {
            statEntries = GetComponentsInChildren<StatEntry>();
        }
        if (weapon == null) {
			gameObject.SetActive(false);
		}
		else {
			toSuppress.SetActive(false);
			gameObject.SetActive(true);
            // E.g. a bonus of 0.1 plus a type bonus of 0.2 passes 0.3 to the damage rows.
            ShowStats(weapon, damageBonus + damageMods.GetBonusDamage(weapon.weaponType));
        }
    }

	private void ShowStats(Weapon weapon, float damageBonus) {
		if (weaponText != null) {
			weaponText.text = weapon.weaponName + " - " + WeaponConfig.instance.GetWeaponType(weapon);
		}
		if (weaponType != null) {
			// Both lookups index arrays by the weapon type number; the color is read from the
			// material's _EmisColor.
			weaponType.color = ShipConfig.instance.weaponTypeMaterials[(int)weapon.weaponType].GetColor("_EmisColor");
			weaponType.sprite = WeaponConfig.instance.weaponIcons[(int)weapon.weaponType];
		}

		int usedEntries = 0;
		//Start with the basics like Range, Edamage, Fdamage
		switch (weapon.weaponType) {
			case ProjectileController.Type.Laser:
				// Range and its maximum share globalRangeMod, so the bar ratio ignores it: range
				// 15 gives 1500 of 2000 at mod 1.
				statEntries[0].Init(weapon.range * 100 * ShipConfig.instance.globalRangeMod, 2000 * ShipConfig.instance.globalRangeMod, "Range", false, true);
                statEntries[1].Init(weapon.hullDamage * ShipConfig.instance.globalDamageMod, 1500, "Hull Damage", false, true, 0, damageBonus);
                statEntries[2].Init(weapon.shieldDamage * ShipConfig.instance.globalDamageMod, 1500, "Shield Damage", false, true, 0, damageBonus);
				statEntries[3].Init(weapon.rechargeRate, 8, "Recharge Rate", true, false);
				statEntries[4].Init(weapon.beamDuration, 5, "Beam Duration", false, false);
				usedEntries = 5;
                break;
			case ProjectileController.Type.Mass:
				statEntries[0].Init(weapon.range * 100 * ShipConfig.instance.globalRangeMod, 2000 * ShipConfig.instance.globalRangeMod, "Range", false, true);
                statEntries[1].Init(weapon.hullDamage * ShipConfig.instance.globalDamageMod, 1500, "Hull Damage", false, true, 0, damageBonus);
                statEntries[2].Init(weapon.shieldDamage * ShipConfig.instance.globalDamageMod, 1500, "Shield Damage", false, true, 0, damageBonus);
                statEntries[3].Init(weapon.rechargeRate, 8, "Recharge Rate", true, false);
				// A shot force of 3 shows as 30 of 40.
				statEntries[4].Init(weapon.shotForce * 10, 40, "Speed", false, false);
				usedEntries = 5;
                // The explosion radius takes a sixth row only when it is positive, e.g. 2 shows
                // 200 of 400; the array then needs at least six rows.
                if (weapon.explosiveRange > 0) {
					statEntries[5].Init(weapon.explosiveRange * 100, 400, "Explosion Radius", false, true);
					usedEntries = 6;
				}
				break;
			case ProjectileController.Type.Rocket:
				statEntries[0].Init(weapon.range * 100 * ShipConfig.instance.globalRangeMod, 2000 * ShipConfig.instance.globalRangeMod, "Range", false, true);
                statEntries[1].Init(weapon.hullDamage * ShipConfig.instance.globalDamageMod, 1500, "Hull Damage", false, true, 0, damageBonus);
                statEntries[2].Init(weapon.shieldDamage * ShipConfig.instance.globalDamageMod, 1500, "Shield Damage", false, true, 0, damageBonus);
                statEntries[3].Init(weapon.rechargeRate, 8, "Recharge Rate", true, false);
				// Speed comes from the projectile prefab's Rocket and steering components, which
				// must exist; a max velocity of 6 shows 300 of 500.
				statEntries[4].Init(weapon.projectilePrefab.GetComponent<Rocket>().GetComponent<AISteering_Vehicle>().max_velocity * 50, 500, "Speed", false, true);
				usedEntries = 5;
                if (weapon.explosiveRange > 0) {
					statEntries[5].Init(weapon.explosiveRange * 100, 400, "Explosion Radius", false, true);
					usedEntries = 6;
				}
				break;
			case ProjectileController.Type.Heal:
				statEntries[0].Init(weapon.range * 100 * ShipConfig.instance.globalRangeMod, 2000 * ShipConfig.instance.globalRangeMod, "Range", false, true);
                // Heal weapons reuse hull damage, with the bonus, as the heal amount.
                statEntries[1].Init(weapon.hullDamage * ShipConfig.instance.globalDamageMod, 1500, "Heal Amount", false, true, 0, damageBonus);
                statEntries[2].Init(weapon.rechargeRate, 8, "Recharge Rate", true, false);
				statEntries[3].Init(weapon.beamDuration, 5, "Beam Duration", false, false);
				usedEntries = 4;
				break;
			case ProjectileController.Type.Carrier:
				// Carriers show craft counts and no damage rows, so the bonus goes unused.
				statEntries[0].Init(weapon.range * 100 * ShipConfig.instance.globalRangeMod, 2000 * ShipConfig.instance.globalRangeMod, "Range", false, true);
				statEntries[1].Init(weapon.numFighters, 8, "Fighters", false, true);
				statEntries[2].Init(weapon.numBombers, 8, "Bombers", false, true);
				statEntries[3].Init(weapon.numAssaultCraft, 8, "Boarders", false, true);
				usedEntries = 4;
				break;
		}

		// Rows past the used count are hidden, e.g. a Laser fills five and hides the sixth onward;
		// a type missing from the switch hides all rows.
		for (int i = usedEntries; i < statEntries.Length; i++) {
			statEntries[i].gameObject.SetActive(false);
		}

		if (effectivenessText != null) {
			// The effectiveness box is the text's parent and shows only when the weapon lists
			// targets it is effective against.
			effectivenessText.transform.parent.gameObject.SetActive(weapon.effectiveAgainst.Count > 0);
			effectivenessText.text = weapon.GetEffectivenessText();
		}

        // The slot count comes from statusTexts; statusEntries and statusImages must be at least
        // as long, and statuses beyond the slots are not shown.
        for(int i = 0; i < statusTexts.Length; i++) {
            if (weapon.statuses.Length > i) {
                statusEntries[i].SetActive(true);
				statusTexts[i].text = weapon.GetStatusText(i);
				statusImages[i].sprite = weapon.GetStatusIcon(i);
            } else {
                statusEntries[i].SetActive(false);
            }
        }

		focusEffect.SetActive(weapon.useDamageRamp);
		scattershot.SetActive(weapon.numberOfShots > 1);
		// The sign of movementApplied picks tractor or repulsor; zero shows neither.
		tractorBeam.SetActive(weapon.movementApplied < 0);
		repulsorBeam.SetActive(weapon.movementApplied > 0);
        salvageBeam.SetActive(weapon.vampirism > 0);
	}
}
