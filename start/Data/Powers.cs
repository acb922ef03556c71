// Command powers: the power assets (ids as Power.CalculateUtility names them, vocal lines as VocalEntry names them),
// which race and which ship class holds each, the mine, the effects and the power bar, and the battle's command panel
// with a button for each of PowerManager's powers and the order pool.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameData
{
	static Power[] Powers()
	{
		return new[]
		{
			// Commonwealth
			NewPower("maximum_shields", "Shields to Full", "A ship's shields take half damage and recharge three times as fast for a while.", 2, 10, VocalEntry.LineName.ComShieldsToFull,
				Gives(Power.Type.ShieldDamageReduction, 0.5f), Gives(Power.Type.ShieldRechargeRate, 2)),
			NewPower("weapons_to_full", "Weapons to Full", "A ship's weapons recharge twice as fast for a while.", 2, 10, VocalEntry.LineName.ComWeaponsToFull,
				Gives(Power.Type.WeaponCooldown, 1), Gives(Power.Type.WeaponSpeed, 0.5f)),
			NewPower("lay_minefield", "Lay Mines", "A ship lays four mines around itself.", 3, 0, VocalEntry.LineName.ComLayMines, Gives(Power.Type.LayMine)),
			// Deism
			NewPower("warp_gate", "Warp Gate", "A ship jumps through the nearest warp gate towards the point tapped next.", 1, 0, VocalEntry.LineName.DeiWarpGate, Gives(Power.Type.Teleport)),
			NewPower("emp_pulse", "EMP Pulse", "Knocks out the shields of enemies around a ship.", 3, 0, VocalEntry.LineName.DeiEmpPulse, Gives(Power.Type.EMPPulse)),
			NewPower("warp_gate_offensive", "Warp Assault", "A ship jumps beside the nearest enemy ship.", 2, 0, VocalEntry.LineName.DeiWarpAssault, Gives(Power.Type.OffensiveTeleport)),
			NewPower("concentrate_firepower", "Concentrate Firepower", "A ship deals half again as much damage for a while.", 2, 10, VocalEntry.LineName.DeiConcentrateFirepower,
				Gives(Power.Type.WeaponDamage, 0.5f)),
			// Drudge
			NewPower("mitosis", "Mitosis", "A ship buds a drone beside itself.", 2, 0, VocalEntry.LineName.ScrDrones, Gives(Power.Type.Mitosis)),
			NewPower("crystal_web", "Crystal Web", "Slows the enemies around a ship and tears their strikecraft apart.", 2, 0, VocalEntry.LineName.ScrSpreadingWeb, Gives(Power.Type.CrystalWeb)),
			NewPower("adrenal_glands", "Adrenal Glands", "Hastes every ship of the fleet.", 2, 0, VocalEntry.LineName.ScrAdrenalGlands, Gives(Power.Type.AdrenalGlands)),
			// Insurgency
			NewPower("hack_attack", "Hack", "Disrupts and blinds every enemy ship and downs the enemy strikecraft near a ship.", 3, 0, VocalEntry.LineName.InsHack, Gives(Power.Type.HackingAttack)),
			NewPower("sabotage", "Sabotage", "Blows up the terrain tapped next, near a ship, with all ships around it.", 2, 0, VocalEntry.LineName.InsSabotage, Gives(Power.Type.SabotageTerrain)),
			NewPower("dust_cloud", "Dust Cloud", "A ship leaves a dust cloud to hide in for a while.", 1, 0, VocalEntry.LineName.CommandReady, Gives(Power.Type.CreateDustcloud)),
			NewPower("vent_engines", "Vent Engines", "A ship moves half again as fast, at strategic speed, for a while.", 1, 8, VocalEntry.LineName.InsVentEngines,
				Gives(Power.Type.MoveSpeed, 0.5f), Gives(Power.Type.StratMove)),
			NewPower("stealth_generator", "Stealth Generator", "A ship cloaks for a while.", 2, 10, VocalEntry.LineName.CommandReady, Gives(Power.Type.StealthGenerator)),
		};
	}

	/// <summary>A power; one with no duration is instant.</summary>
	static Power NewPower(string id, string name, string description, float cost, float duration, VocalEntry.LineName vocal, params PowerEffect[] effects)
	{
		Power power = ScriptableObject.CreateInstance<Power>();
		power.name = name;
		power.id = id;
		power.powerName = name;
		power.description = description;
		power.effects = effects;
		power.requiredTraits = new List<Ship.Trait>();
		power.icon = Sprite.Blank(id);
		power.orderCost = cost;
		power.duration = duration;
		power.instantEffect = duration == 0;
		power.requiresSpecialInput = id == "warp_gate" || id == "sabotage";
		power.vocalLine = vocal;
		return power;
	}

	static PowerEffect Gives(Power.Type type, float value = 1)
	{
		return new PowerEffect { type = type, value = value };
	}

	static Power PowerOf(string id)
	{
		return System.Array.Find(powers, p => p.id == id);
	}

	/// <summary>The race's own powers, the first two shown on its info panel.</summary>
	static Power[] RacialPowers(int raceId)
	{
		string[][] ids =
		{
			new[] { "maximum_shields", "weapons_to_full" },
			new[] { "warp_gate", "emp_pulse" },
			new[] { "mitosis", "crystal_web" },
			new[] { "hack_attack", "sabotage", "dust_cloud" },
		};
		return System.Array.ConvertAll(ids[raceId], PowerOf);
	}

	/// <summary>The power each frigate and cruiser brings, which the fleet AI uses too; Deism's mothership and
	/// cruisers are warp gates.</summary>
	static void ShipPowers(Race race, GameObject mothership)
	{
		string[,] ids =
		{
			{ null, "lay_minefield" },
			{ "warp_gate_offensive", "concentrate_firepower" },
			{ "adrenal_glands", null },
			{ "vent_engines", "stealth_generator" },
		};
		for (int i = 0; i < ids.GetLength(1); i++)
			if (ids[race.raceId, i] != null) race.availableShips[i].GetComponent<Ship>().power = PowerOf(ids[race.raceId, i]);
		if (race.type == global::Race.Type.Deism)
		{
			mothership.GetComponent<Ship>().traits.Add(Ship.Trait.Warpgate);
			race.availableShips[1].GetComponent<Ship>().traits.Add(Ship.Trait.Warpgate);
		}
	}

	/// <summary>The powers' tuning, the mine, the effects, the power bar and the warp gate's range; call inside the
	/// Configs builder.</summary>
	static void PowerPrefabs(PowerConfig config, ShipConfig ships, UIConfig ui)
	{
		config.sabotageForgiveness = 1;
		config.sabotageRadius = 2;
		config.sabotageDamage = 60;
		config.droneFleetAmount = 2;
		Host.Assets(() =>
		{
			config.teleportEffectPrefab = Effect("WarpFlash", 1);
			config.empPulsePrefab = Effect("EmpPulse", 1);
			config.spiderPulsePrefab = Effect("CrystalWeb", 1);
			config.hackingAttackPrefab = Effect("HackPulse", 1);
			ships.hugeExplosionPrefab = Effect("HugeExplosion", 2);
			ships.hugeExplosionPrefab.AddComponent<Explosion>();

			// A mine: a shot that lies still until an enemy ship touches it.
			var mine = Shot<Bullet>("Mine", 0.3f, 60);
			mine.damage = 40;
			ships.minePrefab = mine.gameObject;

			var bar = Make.Object("PowerBar");
			var display = bar.AddComponent<ActivePowerDisplay>();
			display.icon = Make.Sprite(Make.Object("PowerIcon", bar.transform, new Vector3(0, 1, 0)), "PowerIcon");
			display.icon.enabled = false;
			ships.shipPowerBarPrefab = bar;

			ui.warpgateTeleportIndicatorPrefab = Make.Object("WarpGateRange");
			Make.Sprite(ui.warpgateTeleportIndicatorPrefab);
			ui.warpgateTeleportIndicatorPrefab.AddComponent<FollowTransform>();
		});
	}

	/// <summary>The command panel: a button for each of the player's powers, and the order pool.</summary>
	public static void CommandPanel(Transform canvas)
	{
		var go = Ui.Object("CommandPanel", canvas);
		var panel = go.AddComponent<CommandPanel>();
		panel.orderPoolText = Ui.Text(go.transform, "OrderPool");
		panel.grid = Ui.Object("PowerGrid", go.transform).transform;
		Host.Assets(() =>
		{
			Button button = Ui.Button(null, "PowerButton", "");
			var powerButton = button.gameObject.AddComponent<PowerButton>();
			powerButton.iconImage = Ui.Image(button.transform, "Icon");
			button.onClick.AddPersistentListener(powerButton, "OnClick");
			panel.powerButtonPrefab = button.gameObject;
		});
	}
}
