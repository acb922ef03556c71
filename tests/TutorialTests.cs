// The tutorial from the menu of a fresh start: TutorialManager's chain of steps, each shown by its TutorialConfig entry
// and ended by the live state it waits on, driven as a player would.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : BattleTest
{
	static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

	static void Tap(Vector3 p) { Do("tap " + F(p.x) + " " + F(p.y)); }

	static void Drag(Vector3 from, Vector3 to) { Do("drag " + F(from.x) + " " + F(from.y) + " " + F(to.x) + " " + F(to.y) + " 10"); }

	/// <summary>Selects the ships with a box held and dragged around them.</summary>
	static void BoxSelect(params Ship[] ships)
	{
		float x0 = ships.Min(s => s.transform.position.x) - 1.5f, y0 = ships.Min(s => s.transform.position.y) - 1.5f;
		float x1 = ships.Max(s => s.transform.position.x) + 1.5f, y1 = ships.Max(s => s.transform.position.y) + 1.5f;
		Do("drag " + F(x0) + " " + F(y0) + " " + F(x1) + " " + F(y1) + " 3 1");
		Host.Frame();
	}

	/// <summary>Waits for the entry with this task, or this description where it has no task.</summary>
	static void Shows(string text) { RunUntil(() => Find("TutorialTask") != null && (TextOf("TutorialTask") == text || TextOf("TutorialDescription") == text), 30); }

	public TutorialTests() : base(Scenes.MainMenu) { }

	[Fact]
	public void TutorialWalksFromTheFirstMoveToTheCarrierCombat()
	{
		Do("click TutorialButton");
		TutorialConfig config = null;
		RunUntil(() => (config = TutorialConfig.instance) != null && Find("ContinueButton") != null, 5);
		Assert.True(TutorialManager.instance.inTutorial);
		Assert.Equal("Tap Continue to begin.", TextOf("TutorialTask"));
		Assert.Equal(0f, Time.timeScale);
		// Seeded again past the AI's fleet draw, so the close first fight doesn't hang on the catalogue's size.
		Seed(1);
		Do("click ContinueButton");

		// Move: drag the ship to the beacon.
		Shows("Drag from your ship to the beacon.");
		Ship ship = ShipsOf(Human)[0];
		Assert.Equal(config.initialSpawnPos, ship.transform.position);
		Drag(ship.transform.position, config.moveTutorialTarget);

		// Capture: tap the ship, then the capture point.
		Shows("Tap your ship, then tap the capture point.");
		Tap(ship.transform.position);
		Tap(config.captureZoneTarget);
		Shows("The point is yours.");
		Host.Run(1);
		Assert.Equal("The point is yours.", TextOf("TutorialDescription"));
		Shows("Move your ship into the dust cloud.");
		Assert.Equal(0, ZoneManager.instance.GetCaptureZones()[0].controllingFaction);

		// First combat: hide in the dust cloud, then attack the enemy that comes.
		Drag(ship.transform.position, config.firstDustCloudPos);
		Shows("Tap your ship, then tap the enemy to attack it.");
		Ship enemy = ShipsOf(Ai)[0];
		Tap(ship.transform.position);
		Tap(enemy.transform.position);
		Shows("Finish off the enemy ship.");
		Assert.False(enemy.GetComponent<ShieldComponent>().shieldOnline);

		// Statuses and respawn: at the beacon the ship catches fire, burns down and is rebuilt.
		Shows("Drag your ship to the beacon.");
		Assert.True(enemy == null);
		Drag(ship.transform.position, config.firstEnemyTarget + Vector3.left);
		Shows("Tap Continue.");
		Do("click ContinueButton");
		Shows("Wait for your ship to be rebuilt.");
		Assert.True(ship == null);
		Assert.NotNull(Find("UiTapHint(Clone)"));
		Shows("Your ship is back in the fight.");
		Host.Run(1);
		Assert.Equal("Your ship is back in the fight.", TextOf("TutorialDescription"));
		ship = ShipOf(Human, Ship.Class.Frigate);
		Assert.Equal(config.initialSpawnPos, ship.transform.position);

		// Second combat: at the beacon two enemies come; once a shield is down, a command on the ship.
		Shows("Drag your ship to the beacon.");
		Drag(ship.transform.position, (config.secondEnemyTarget + config.thirdEnemyTarget) / 2);
		RunUntil(() => ShipsOf(Ai).Length == 2, 10);
		Ship[] enemies = ShipsOf(Ai);
		Tap(ship.transform.position);
		Tap(enemies[0].transform.position);
		Shows("Choose Concentrate Firepower in the commands, then tap your ship.");
		Do("click concentrate_firepower");
		Tap(ship.transform.position);
		Assert.NotNull(ship.GetComponent<PowerHandler>().activePower);
		Assert.Equal(1f, Time.timeScale);
		foreach (Ship target in enemies)
		{
			Tap(ship.transform.position);
			Tap(target.transform.position);
			RunUntil(() => target == null, 30);
		}
		Shows("Well fought.");

		// Multi-move: the repair ship mends the ship; then all three ships, boxed together, go to the beacon.
		Shows("Tap the repair ship, then tap your ship.");
		Ship repair = ShipsOf(Human).Last();
		Tap(repair.transform.position);
		Tap(ship.transform.position);
		Assert.Equal(Order.Type.Heal, repair.GetComponent<ShipBehaviourHandler>().currentOrder.GetOrderType());
		Shows("Hold and drag over your ships to select them all, then drag them to the beacon.");
		Host.Run(3);
		BoxSelect(ship, repair, ShipsOf(Human).Last());
		Assert.Equal(3, SelectionManager.instance.selected.Count);
		Tap(config.multiMoveTutorialTarget);

		// Carrier combat: a carrier joins, and the fleet takes out the two enemies by the attack beacon.
		Shows("Destroy both enemy ships.");
		Assert.NotNull(Find("AttackMark"));
		Assert.Contains(ShipsOf(Human), s => s.GetComponent<CarrierBayHandler>() != null);
		enemies = ShipsOf(Ai);
		Assert.Equal(2, enemies.Length);
		Host.Run(2);
		foreach (Ship target in enemies)
		{
			BoxSelect(ShipsOf(Human).Where(s => s.shipClass != Ship.Class.Turret).ToArray());
			Tap(target.transform.position);
			RunUntil(() => target == null, 60);
		}
		Shows("Return to the main menu when you are ready.");
		Assert.Equal(Find("MenuButton").transform, Find("UiTapHint(Clone)").transform.parent);
		Do("click ContinueButton");
		Do("click MenuButton");
		RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
	}
}
