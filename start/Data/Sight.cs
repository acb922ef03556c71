// The ships that hide (the Insurgency's frigate in lasting stealth, its cruiser camouflaged near terrain and its
// cruiser whose holofield throws off the enemy's aim) and the blip that marks an enemy seen on radar only.
using System.Linq;
using UnityEngine;

public static partial class GameData
{
	/// <summary>The ships given with the Insurgency's hiding ships, made like the others and given their traits.</summary>
	static GameObject[] SightShips(string n, GameObject[] ships)
	{
		GameObject stealth = ShipPrefab(n + " Infiltrator", n.ToLower() + "_infiltrator", global::Ship.Class.Frigate, ShipAi.ShipRole.Scout, 2, 50, 20, 0.5f);
		stealth.GetComponent<Ship>().traits.Add(global::Ship.Trait.PermaStealth);
		GameObject camo = ShipPrefab(n + " Raider", n.ToLower() + "_raider", global::Ship.Class.Cruiser, ShipAi.ShipRole.Tank, 4, 110, 50, 0.8f);
		camo.GetComponent<Ship>().traits.Add(global::Ship.Trait.Camoflauge);
		GameObject holo = ShipPrefab(n + " Phantom", n.ToLower() + "_phantom", global::Ship.Class.Cruiser, ShipAi.ShipRole.Artillery, 4, 100, 60, 0.8f);
		holo.GetComponent<Ship>().traits.Add(global::Ship.Trait.Holofield);
		holo.AddComponent<HolofieldHandler>();
		return ships.Concat(new[] { stealth, camo, holo }).ToArray();
	}

	/// <summary>RadarManager's blip; call inside a scene builder.</summary>
	public static GameObject RadarBlip()
	{
		GameObject blip = null;
		Host.Assets(() => Make.Sprite(blip = Make.Object("RadarBlip"), "RadarBlip"));
		blip.AddComponent<PulseSpriteContinousOpacityOnEnable>().pulseCurve = Pulse(0.4f);
		return blip;
	}
}
