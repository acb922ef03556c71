using UnityEngine;

/// <summary>
/// A ship's carrier module: its weapon gives the number of fighters and bombers, and it hands
/// each of its bays their count and the flight paths the player draws.
/// </summary>
public class CarrierBayHandler : ShipComponent {

	public Weapon weapon;

	public int maxBombers { get; private set; }
	public float maxRange { get; private set; }

	/// <summary>
	/// The player's strikecraft modifier adds craft to every bay type the weapon carries.
	/// </summary>
	public override void Init(int faction, int playerNum, bool hasControl, float experienceBonus) {
		base.Init(faction, playerNum, hasControl);

		int bonusCraft = ship != null ? ship.damageMods.strikecraftMod : 0;
		maxBombers = weapon.numBombers > 0 ? Mathf.Max(0, weapon.numBombers + bonusCraft) : 0;
		maxRange = weapon.range * ShipConfig.instance.globalRangeMod;

		foreach (CarrierBay bay in GetComponentsInChildren<CarrierBay>()) {
			if (bay.type == CarrierBay.Type.Bomber) {
				bay.Init(ship, maxBombers);
			}
			else {
				bay.Init(ship, weapon.numFighters > 0 ? Mathf.Max(0, weapon.numFighters + bonusCraft) : 0);
			}
		}
	}

	/// <summary>
	/// The type is a CarrierBay.Type value; only bays of that type take the path.
	/// </summary>
	public void SetFlightPath(int type, Vector3[] path) {
		foreach (CarrierBay bay in GetComponentsInChildren<CarrierBay>()) {
			if ((int)bay.type == type) {
				bay.SetFlightPath(path);
			}
		}
	}

	public override ShipComponent.Type GetComponentType() {
		return ShipComponent.Type.Carrier;
	}

	public override string GetDisplayName() {
		return weapon.weaponName;
	}
}
