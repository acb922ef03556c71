// The tutorial from the menu: TutorialManager's chain of steps, each shown by its TutorialConfig entry and ended by
// the live state it waits on, driven as a player would.
using System.Globalization;
using UnityEngine;
using Xunit;

public class TutorialTests : BattleTest
{
	static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

	static void Tap(Vector3 p) { Do("tap " + F(p.x) + " " + F(p.y)); }

	static void Drag(Vector3 from, Vector3 to) { Do("drag " + F(from.x) + " " + F(from.y) + " " + F(to.x) + " " + F(to.y) + " 10"); }

	static void Shows(string task) { RunUntil(() => Find("TutorialTask") != null && TextOf("TutorialTask") == task, 30); }

	[Fact]
	public void TutorialWalksFromTheFirstMoveToTheCarrierCombat()
	{
		Do("click MenuButton");
		RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
		Do("click TutorialButton");
		TutorialConfig config = null;
		RunUntil(() => (config = TutorialConfig.instance) != null && Find("ContinueButton") != null, 5);
		Assert.True(TutorialManager.instance.inTutorial);
		Assert.Equal("Tap Continue to begin.", TextOf("TutorialTask"));
		Assert.Equal(0f, Time.timeScale);
		// Seeded again past the AI's fleet draw, so the close first fight doesn't hang on the catalogue's size.
		UnityEngine.Random.InitState(1);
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
		Shows("");
		ship = ShipOf(Human, Ship.Class.Frigate);
		Assert.Equal(config.initialSpawnPos, ship.transform.position);
	}
}
