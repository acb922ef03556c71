// The fleet building screens and the ship sheet in a skirmish's fleet choice: the saved-fleet list, the fleet editor,
// the ship sheet with its stats, weapons and carrier, and the campaign's use of the editor.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests add saved fleets before FinishSetup, then drive the screens with Do and read them back
/// through Find, TextOf and the fleet manager.
/// </summary>
public class FleetUiTests : BattleTest
{
	/// <summary>
	/// Ship ids of the first race. As the tests' point totals show, a frigate costs 2 points and a
	/// cruiser 4.
	/// </summary>
	const string Frigate = "commonwealth_frigate", Cruiser = "commonwealth_cruiser", Scout = "commonwealth_scout";

	/// <summary>A saved Commonwealth fleet, as an earlier skirmish left it.</summary>
	static CustomFleet Saved(string name, params (string id, int experience)[] ships)
	{
		// When the manager has no fleet lists yet, one frame runs first. Fleets go into list 0,
		// which the tests read back as customFleets[0].
		if (FleetManager.instance.customFleets.Count == 0) Host.Frame();
		// Each ship gets an empty weapon list, and only its id and experience are set.
		return FleetManager.instance.AddCustomFleet(name, 0, ships.Select(s => new CustomShip(s.id, 0, new List<CustomShipWeapon>(), s.experience, 0)).ToList());
	}

	static (string, int) Ship(string id, int experience = 0) { return (id, experience); }

	/// <summary>
	/// A name counts as shown whenever Find returns an object for it.
	/// </summary>
	static bool Shown(string name) { return Find(name) != null; }

	static float Height(string name) { return Find(name).GetComponent<RectTransform>().sizeDelta.y; }

	static CustomFleetEntry EntryOf(string fleetName)
	{
		// First throws when no entry shows that fleet name.
		return Object.FindObjectsOfType<CustomFleetEntry>().First(e => e.fleet.fleetName == fleetName);
	}

	[Fact]
	public void SavedFleetsAreListedWithCostsAgainstTheTargetOpenForEditingAndDeleteBySwipe()
	{
		// Against the target of 12: Exact is 2+2+4+4 = 12, Short is one cruiser at 4, shown yellow
		// as under, and Over is four cruisers at 16, shown red as over.
		Saved("Exact", Ship(Frigate), Ship(Frigate), Ship(Cruiser), Ship(Cruiser));
		Saved("Short", Ship(Cruiser));
		Saved("Over", Ship(Cruiser), Ship(Cruiser), Ship(Cruiser), Ship(Cruiser));
		FinishSetup();
		Assert.Equal(3, Object.FindObjectsOfType<CustomFleetEntry>().Length);
		// Each entry adds 90 to the grid height: 270 for three entries and 180 for two after the
		// delete.
		Assert.Equal(270f, Height("FleetGrid"));
		Assert.Equal("4", EntryOf("Short").cost.text);
		Assert.Equal(Color.yellow, EntryOf("Short").cost.color);
		Assert.Equal("16", EntryOf("Over").cost.text);
		Assert.Equal(Color.red, EntryOf("Over").cost.color);
		Assert.NotEqual(Color.red, EntryOf("Exact").cost.color);
		Assert.NotEqual(Color.yellow, EntryOf("Exact").cost.color);

		// Clicking the first entry opens Exact in the editor with its name, its 12 points and its
		// four ships.
		Do("click FleetEntry(Clone)");
		Assert.False(Shown("ChooseFleetPanel"));
		Assert.Equal("Exact", Find("FleetNameInput").GetComponent<InputField>().text);
		Assert.Equal("12/12", TextOf("FleetPoints"));
		Assert.Equal(4, Object.FindObjectsOfType<CustomShipEntry>().Length);
		Do("click CancelFleetButton");
		Assert.True(Shown("ChooseFleetPanel"));
		Assert.False(Shown("EditFleetPanel"));

		// A swipe that is kept changes nothing; a confirmed one removes the fleet and shrinks the list.
		Do("drag FleetName -300 0");
		Assert.Equal("Delete Exact?", TextOf("DeleteFleetText"));
		Do("click KeepFleetButton");
		Assert.Equal(3, FleetManager.instance.customFleets[0].Count);
		Do("drag FleetName -300 0");
		Do("click ConfirmDeleteButton");
		Assert.Equal(new[] { "Short", "Over" }, FleetManager.instance.customFleets[0].Select(f => f.fleetName));
		Assert.Equal(180f, Height("FleetGrid"));
		Do("wait 1");
		// The entries left on screen are checked after a second and sorted by name, since
		// FindObjectsOfType returns no fixed order.
		Assert.Equal(new[] { "Over", "Short" }, Object.FindObjectsOfType<CustomFleetEntry>().Select(e => e.fleet.fleetName).OrderBy(n => n));
	}

	[Fact]
	public void FleetEditorFiltersByClassRemovesBySwipeCyclesGroupsAndSavesUnderTheNewName()
	{
		FinishSetup();
		Do("click NewFleetButton");
		Assert.StartsWith("Commonwealth ", Find("FleetNameInput").GetComponent<InputField>().text);
		// Only choice entries active in the hierarchy are listed, so choices hidden by a class
		// filter are left out.
		string[] Listed() { return Object.FindObjectsOfType<FleetShipChoiceEntry>().Where(e => e.gameObject.activeInHierarchy).Select(e => e.ship.shipId).ToArray(); }
		Assert.Equal(new[] { Scout, Frigate, "commonwealth_repair_ship", Cruiser, "commonwealth_carrier" }, Listed());
		Do("set CruisersToggle on");
		Assert.Equal(new[] { Cruiser }, Listed());
		// Two cruisers make 8. Under the frigate filter the frigate is the second choice, and two
		// of them add 4 for 12/12.
		Do("click ShipChoice(Clone)");
		Do("click ShipChoice(Clone)");
		Do("set FrigatesToggle on");
		Assert.Equal(new[] { Scout, Frigate, "commonwealth_repair_ship" }, Listed());
		Do("click ShipChoice(Clone)#2");
		Do("click ShipChoice(Clone)#2");
		Assert.Equal("12/12", TextOf("FleetPoints"));

		// A swipe removes the first cruiser and gives its points back.
		Do("drag ChosenShipName -300 0");
		Assert.Equal("8/12", TextOf("FleetPoints"));
		// At 8/12 the fleet is under the target, so it cannot be finished.
		Assert.False(Find("FinishFleetButton").GetComponent<Button>().interactable);
		Do("wait 1");
		Assert.Equal(3, Object.FindObjectsOfType<CustomShipEntry>().Length);

		// The other cruiser's group button: --, 1, 2, 3, 4 and round to -- again.
		CustomShipEntry cruiser = Find("GroupButton").GetComponentInParent<CustomShipEntry>();
		Assert.Equal(Cruiser, cruiser.ship.shipId);
		var groups = new List<string>();
		for (int i = 0; i < 5; i++) { Do("click GroupButton"); groups.Add(TextOf("GroupText")); }
		Assert.Equal(new[] { "1", "2", "3", "4", "--" }, groups);
		// With no group set, the badge is dimmed to 0.4; two more clicks set group 2 and restore
		// full alpha.
		Assert.Equal(0.4f, cruiser.groupText.transform.parent.GetComponent<CanvasGroup>().alpha);
		Do("click GroupButton");
		Do("click GroupButton");
		Assert.Equal(1f, cruiser.groupText.transform.parent.GetComponent<CanvasGroup>().alpha);

		// With every ship listed again, the frigate is still second, and two more frigates bring
		// the fleet back to 12.
		Do("set AllToggle on");
		Do("click ShipChoice(Clone)#2");
		Do("click ShipChoice(Clone)#2");

		Do("set FleetNameInput Home Guard");
		Do("click FinishFleetButton");
		CustomFleet saved = Assert.Single(FleetManager.instance.customFleets[0]);
		Assert.Equal("Home Guard", saved.fleetName);
		Assert.Equal(12, saved.cost);
		// Ships with no group are saved with group 0, and the cruiser keeps group 2.
		Assert.Equal(new[] { 0, 0, 0, 0, 2 }, saved.customShips.Select(s => s.controlGroup).OrderBy(g => g));
		Assert.Equal(Cruiser, saved.customShips.Single(s => s.controlGroup == 2).shipId);
	}

	[Fact]
	public void AFleetOverTheTargetLoadsInFullButAddsNothingAndFinishesOnlyOnceCutToTheTarget()
	{
		// Three cruisers and two frigates make 16, over the target of 12. The fleet loads whole,
		// but it is red, cannot be finished and has every add button off, so the click adds
		// nothing.
		Saved("Over", Ship(Cruiser), Ship(Cruiser), Ship(Cruiser), Ship(Frigate), Ship(Frigate));
		FinishSetup();
		Do("click FleetEntry(Clone)");
		Assert.Equal("16/12", TextOf("FleetPoints"));
		Assert.Equal(Color.red, Find("FleetPoints").GetComponent<Text>().color);
		Assert.False(Find("FinishFleetButton").GetComponent<Button>().interactable);
		Assert.All(Object.FindObjectsOfType<FleetShipChoiceEntry>(), e => Assert.False(e.addButton.interactable));
		Do("click ShipChoice(Clone)");
		Assert.Equal(5, Object.FindObjectsOfType<CustomShipEntry>().Length);

		// Removing the first chosen ship takes off 4 points, a cruiser's worth, leaving exactly 12
		// shown in white.
		Do("drag ChosenShipName -300 0");
		Assert.Equal("12/12", TextOf("FleetPoints"));
		Assert.Equal(Color.white, Find("FleetPoints").GetComponent<Text>().color);
		Assert.True(Find("FinishFleetButton").GetComponent<Button>().interactable);
		Do("click FinishFleetButton");
		Host.Frame();
		// Finishing completes the human's setup after a frame and keeps only the cut fleet, at 12
		// points.
		Assert.True(Human.finishedSetup);
		Assert.Equal(12, Assert.Single(FleetManager.instance.customFleets[0]).cost);
	}

	[Fact]
	public void ShipSheetShowsTheShipItsStatsAndWeaponsSwipesToTheNextShipAndClosesOnATap()
	{
		GameObject frigate = RaceConfig.instance.races[0].availableShips[0], cruiser = RaceConfig.instance.races[0].availableShips[1];
		// The Warpgate trait is added to the cruiser prefab before setup, so only the cruiser's
		// sheet shows it.
		cruiser.GetComponent<Ship>().traits.Add(global::Ship.Trait.Warpgate);
		FinishSetup();
		Do("click NewFleetButton");
		Do("set FrigatesToggle on");
		Do("click ShipChoice(Clone)#2");
		Do("set CruisersToggle on");
		Do("click ShipChoice(Clone)");

		// The cruiser was added on top of the list: the frigate's sheet button is the second.
		Do("click ShipSheetButton#2");
		Assert.Equal("Commonwealth Frigate - Small", TextOf("SheetShipName"));
		Assert.Equal("A frigate of the Commonwealth fleet.", TextOf("SheetDescription"));
		Assert.Equal(("Health", "60"), (TextOf("HealthStatName"), TextOf("HealthStatValue")));
		Assert.Equal(("Shield", "30"), (TextOf("ShieldStatName"), TextOf("ShieldStatValue")));
		Assert.Equal("700", TextOf("SightStatValue"));
		Assert.Equal("1500", TextOf("SpeedStatValue"));
		Assert.Equal(Flak(frigate), TextOf("FlakStatValue"));
		Assert.Equal(0.012f, Find("HealthStatBar").GetComponent<Image>().fillAmount, 4);
		Assert.Equal(UIConfig.instance.shipClassIcons[(int)global::Ship.Class.Frigate], Find("SheetClassIcon").GetComponent<Image>().sprite);
		Assert.False(Shown("WarpgateTrait"));
		// The bubble shield trait is shown exactly when the prefab has that component.
		Assert.Equal(frigate.GetComponent<BubbleShieldController>() != null, Shown("BubbleShieldTrait"));
		Assert.False(Shown("CommandAbility"));
		Assert.False(Shown("CarrierInfo"));
		Assert.False(Shown("ModuleInfo"));
		// The frigate has no broadside weapons, and its front slots list the names of its front
		// weapons in order.
		Assert.Equal(0, Find("BroadsideUpper").transform.childCount);
		Assert.Equal(FrontWeapons(frigate).Select(w => w.weapon.weaponName), SlotNames("FrontWeapons"));

		Do("click FrontWeapons/WeaponSlot(Clone)");
		WeaponComponent gun = FrontWeapons(frigate)[0];
		// Weapon stats appear as rows at fixed indices: 0 range, 1 hull damage, 4 speed. This gun
		// has no sixth row.
		Assert.Equal("Mass Driver - Mass", TextOf("WeaponTitle"));
		Assert.Equal(("Range", "500"), (TextOf("WeaponStat0Name"), TextOf("WeaponStat0Value")));
		Assert.Equal(("Hull Damage", "10"), (TextOf("WeaponStat1Name"), TextOf("WeaponStat1Value")));
		Assert.Equal(("Speed", "50"), (TextOf("WeaponStat4Name"), TextOf("WeaponStat4Value")));
		Assert.False(Shown("WeaponStat5"));
		Assert.Equal(gun.fireArc + " degrees", TextOf("FireArcDegrees"));
		Assert.False(Shown("WeaponHint"));

		// A swipe to the right: the next ship; each of its weapons in turn.
		Do("drag SheetSwipeArea 200 0");
		Assert.Equal("Commonwealth Cruiser - Medium", TextOf("SheetShipName"));
		Assert.Equal("120", TextOf("HealthStatValue"));
		Assert.Equal(Flak(cruiser), TextOf("FlakStatValue"));
		Assert.True(Shown("WarpgateTrait"));
		Assert.False(Shown("ModuleInfo"));
		WeaponComponent[] guns = FrontWeapons(cruiser);
		Assert.Equal(guns.Select(w => w.weapon.weaponName), SlotNames("FrontWeapons"));
		// Each front weapon's slot is clicked by a 1-based suffix. The effectiveness, status and
		// focus rows appear only when the weapon has that data.
		for (int i = 0; i < guns.Length; i++)
		{
			Weapon weapon = guns[i].weapon;
			Do("click FrontWeapons/WeaponSlot(Clone)#" + (i + 1));
			Assert.Equal(weapon.weaponName + " - " + weapon.weaponType, TextOf("WeaponTitle"));
			Assert.Equal(Mathf.RoundToInt(weapon.hullDamage).ToString(), TextOf("WeaponStat1Value"));
			Assert.Equal(weapon.effectiveAgainst.Count > 0, Shown("Effectiveness"));
			Assert.Equal(weapon.statuses.Length > 0, Shown("WeaponStatus0"));
			Assert.Equal(weapon.useDamageRamp, Shown("FocusEffect"));
		}
		Do("drag SheetSwipeArea -200 0");
		Assert.Equal("Commonwealth Frigate - Small", TextOf("SheetShipName"));

		// A tap on the swipe area closes the sheet, and the fleet, a frigate at 2 and a cruiser at
		// 4, is still at 6/12.
		Do("click SheetSwipeArea");
		Assert.False(Shown("ShipSheet"));
		Assert.True(Shown("EditFleetPanel"));
		Assert.Equal("6/12", TextOf("FleetPoints"));
	}

	static string Flak(GameObject prefab)
	{
		var pd = prefab.GetComponent<ShipPointDefense>();
		// A ship without point defense shows 0 flak shots.
		return (pd != null ? pd.numberOfShots : 0).ToString();
	}

	static WeaponComponent[] FrontWeapons(GameObject prefab)
	{
		// Only front-facing weapons, in the prefab's child order.
		return prefab.GetComponentsInChildren<WeaponComponent>().Where(w => w.direction == WeaponComponent.Direction.Front).ToArray();
	}

	static string[] SlotNames(string layout)
	{
		// Reads the label text of each weapon entry under the named layout.
		return Find(layout).GetComponentsInChildren<ShipWeaponEntry>().Select(e => e.GetComponentInChildren<Text>().text).ToArray();
	}

	[Fact]
	public void WeaponSlotsGoBySideAndACarrierShowsItsCraftWithTheBonusAndItsModule()
	{
		// The third ship of the first race is the carrier; two broadside mounts are added to its
		// prefab, half a unit above and below its centre.
		GameObject carrier = GameData.races[0].availableShips[2];
		Host.Assets(() =>
		{
			// A broadside battery of one slot on both sides.
			foreach (float side in new[] { 1f, -1f })
			{
				var mount = Make.Object("Broadside", carrier.transform, new Vector3(0, side * 0.5f, 0)).AddComponent<WeaponComponent>();
				mount.weapon = GameData.weapons[0];
				mount.direction = WeaponComponent.Direction.Broadside;
				mount.weaponSlot = new WeaponSlot { index = 1 };
				mount.fireArc = 60;
			}
		});
		// The skirmish is entered again after the prefab change.
		BackToMenuAndSkirmish();
		FinishSetup();
		// With a strikecraft bonus of 1, the sheet's craft lines show 3 of each in green, while
		// the module's own stats list 2 of each.
		Human.SetDamageMod(new DamageModifiers { strikecraftMod = 1 });
		Do("click NewFleetButton");
		Do("set BattleshipsToggle on");
		Do("click ShipChoice(Clone)");
		Do("click ShipSheetButton");

		// Each broadside row holds one slot, and the front row keeps the carrier's own front
		// weapons.
		Assert.Equal(1, Find("BroadsideUpper").transform.childCount);
		Assert.Equal(1, Find("BroadsideLower").transform.childCount);
		Assert.Equal(FrontWeapons(carrier).Length, Find("FrontWeapons").transform.childCount);
		Assert.Equal("Strike Wing", TextOf("CarrierName"));
		Assert.Equal("Interceptors: 3\nBombers: 3\n", TextOf("CarrierCraft"));
		Assert.Equal(Color.green, Find("CarrierCraft").GetComponent<Text>().color);

		Do("click BroadsideLower/WeaponSlot(Clone)");
		// The broadside slot shows the mount's 60 degree arc in the colour the ship config gives
		// that weapon.
		Assert.Equal("60 degrees", TextOf("FireArcDegrees"));
		Assert.Equal(ShipConfig.instance.GetWeaponColor(GameData.weapons[0]), Find("FireArcImage").GetComponent<Image>().color);
		// The module slot uses the weapon panel: rows 1 and 2 hold its craft counts, and row 4 is
		// absent.
		Do("click ModuleSlot(Clone)");
		Assert.Equal("Strike Wing - Carrier", TextOf("WeaponTitle"));
		Assert.Equal(("Fighters", "2"), (TextOf("WeaponStat1Name"), TextOf("WeaponStat1Value")));
		Assert.Equal(("Bombers", "2"), (TextOf("WeaponStat2Name"), TextOf("WeaponStat2Value")));
		Assert.False(Shown("WeaponStat4"));
	}

	[Fact]
	public void RankAndRaceBonusesRaiseTheStatsAndWeaponDamageShownOnTheSheet()
	{
		// 30 experience is rank 2 of 10/30/60/100: x1.2; the race's research adds half again to the hull.
		Saved("Veterans", Ship(Frigate, 30), Ship(Frigate, 29));
		FinishSetup();
		Human.SetDamageMod(new DamageModifiers { hullMod = 0.5f });
		Do("click FleetEntry(Clone)");
		Do("click ShipSheetButton");
		// Health is 60 x 1.2 for rank x 1.5 for hull research = 108. Shield is 30 x 1.2 = 36,
		// shown green as raised, and sight 700 is unchanged and stays white.
		Assert.Equal("108", TextOf("HealthStatValue"));
		Assert.Equal("36", TextOf("ShieldStatValue"));
		Assert.Equal(Color.green, Find("ShieldStatValue").GetComponent<Text>().color);
		Assert.Equal("700", TextOf("SightStatValue"));
		Assert.Equal(Color.white, Find("SightStatValue").GetComponent<Text>().color);
		Do("click FrontWeapons/WeaponSlot(Clone)");
		// The gun's hull damage 10 x 1.2 = 12 is raised and green, while its range of 500 is not
		// scaled.
		Assert.Equal("12", TextOf("WeaponStat1Value"));
		Assert.Equal(Color.green, Find("WeaponStat1Value").GetComponent<Text>().color);
		Assert.Equal("500", TextOf("WeaponStat0Value"));

		// Rank 1 (29 experience): x1.1.
		Do("drag SheetSwipeArea 200 0");
		// At rank 1, health is 60 x 1.1 x 1.5 = 99 and shield is 30 x 1.1 = 33.
		Assert.Equal("99", TextOf("HealthStatValue"));
		Assert.Equal("33", TextOf("ShieldStatValue"));
	}
}

/// <summary>
/// Runs the fleet editor as the campaign opens it from a homeworld order, where the target is 10
/// points and only three ships are offered.
/// </summary>
public class FleetUiCampaignTests : CampaignTest
{
	/// <summary>
	/// Fails the test at once if the console cannot run the line.
	/// </summary>
	static void Do(string line) { Assert.True(ConsoleScreen.Execute(line)); }

	/// <summary>A new campaign at the player's first turn, with the homeworld's fleet building opened in the editor.</summary>
	static void OpenFleetEditorAtHome()
	{
		Host.LoadScene(Scenes.Campaign);
		Host.Run(0.1f);
		Do("click ConfirmRaceButton");
		// Steps frames for at most 30 seconds of game time until the player's turn has finished
		// loading.
		for (float t = 0; t < 30 && !(CampaignTurnManager.instance.IsPlayersTurn() && CampaignTurnManager.instance.finishedLoading); t += Host.frameTime) Host.Frame();
		Vector3 home = Player.homeworld.position;
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", home.x, home.y));
		Do("click OrderEntry1");
		Do("click ChooseShipsButton");
	}

	/// <summary>
	/// Assert.Single fails unless the player has exactly one fleet.
	/// </summary>
	static CampaignFleet Built { get { return Assert.Single(Player.raceAi.GetFleets()); } }

	[Fact]
	public void TheCampaignFleetIsBuiltShipByShipInTheEditorWithTheSheetOnTheWay()
	{
		OpenFleetEditorAtHome();
		Assert.Equal("0/10", TextOf("FleetPoints"));
		// Only the scout, frigate and repair ship are offered; five frigates at 2 points each make
		// 10/10.
		Assert.Equal(new[] { "commonwealth_scout", "commonwealth_frigate", "commonwealth_repair_ship" }, Object.FindObjectsOfType<FleetShipChoiceEntry>().Select(e => e.ship.shipId));
		for (int i = 0; i < 5; i++) Do("click ShipChoice(Clone)#2");
		Assert.Equal("10/10", TextOf("FleetPoints"));
		Do("click ShipSheetButton");
		Assert.Equal("Commonwealth Frigate - Small", TextOf("SheetShipName"));
		Assert.Equal("60", TextOf("HealthStatValue"));
		Do("click SheetSwipeArea");
		Do("set FleetNameInput First Wing");
		// Finishing closes the editor and gives the player one fleet built from the edited ships
		// under the new name.
		Do("click FinishFleetButton");
		Assert.Null(Find("EditFleetPanel"));
		Assert.Equal("First Wing", Built.customFleet.fleetName);
		Assert.Equal(10, Built.customFleet.cost);
		Assert.Equal(5, Built.customFleet.customShips.Count);
	}

	[Fact]
	public void TheCampaignsEditorFillsTheFleetAtRandom()
	{
		OpenFleetEditorAtHome();
		// After one ship is chosen, the random fill closes the editor with a fleet at exactly 10
		// points. Every ship in it is of the frigate class, as is each of the three ships this
		// editor offers.
		Do("click ShipChoice(Clone)");
		Do("click RandomizeFleetButton");
		Assert.Null(Find("EditFleetPanel"));
		Assert.Equal(10, Built.customFleet.cost);
		Assert.All(Built.customFleet.customShips, s => Assert.Equal(Ship.Class.Frigate, s.GetShip().shipClass));
	}
}
