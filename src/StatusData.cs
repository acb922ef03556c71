/*
 * Asset describing one status effect type: its duration, icon and text, the modifiers it applies,
 * and flags read elsewhere. CheckImmunity reports immunity only when hasImmunity is set and the
 * ship's traits contain immunityTrait.
 */
using UnityEngine;

public class StatusData : ScriptableObject {
	public Status.Type type;
	public string statusName;
	public float duration;
	public Sprite icon;
	public string description;

	public bool appliesThroughShields;

	public float healthPercentChanged;
	public float speedMod;
	public bool blinds;
	public float weaponRechargeRateMod;
	public float shieldRechargeRateMod;
	public float damageReductionMod;
    public bool specialInteractionOnApply;
    public bool specialInteractionOnDeath;
	public bool hasImmunity;
    public Ship.Trait immunityTrait;
	public bool isBuff;

	/// <summary>
	/// Checks whether the ship has immunity to this status effect
	/// </summary>
	public bool CheckImmunity(Ship ship) {
		return hasImmunity && ship.traits.Contains(immunityTrait);
	}
}
