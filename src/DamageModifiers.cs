/// <summary>
/// A side's bonuses from research: hull and shield as added fractions, extra strikecraft per bay,
/// and extra damage per weapon type. New modifiers are all zero.
/// </summary>
[System.Serializable]
public class DamageModifiers {
	public float hullMod;
	public float shieldMod;
	public int strikecraftMod;

	public float laserMod;
	public float massMod;
	public float rocketMod;
	public float healMod;

	public float GetBonusDamage(ProjectileController.Type type) {
		switch (type) {
			case ProjectileController.Type.Laser:
				return laserMod;
			case ProjectileController.Type.Mass:
				return massMod;
			case ProjectileController.Type.Rocket:
				return rocketMod;
			case ProjectileController.Type.Heal:
				return healMod;
			default:
				return 0f;
		}
	}
}
