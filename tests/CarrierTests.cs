// Carriers in a skirmish: their bays launch strikecraft, which fly for the enemy's mothership (the AI's too) until a
// path drawn on the carrier panel sends them elsewhere; they attack, run out of fuel, come back and are launched again; then the rules they rest on: bombers take only ships and
// interceptors craft, returning craft head home whatever they see, point defence shoots craft down and the bay
// replaces them, and craft die with their carrier.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarrierTests : BattleTest
{
	/// <summary>Against the Easy AI, which waits 20 s: a fleet of the race's carrier and three frigates.</summary>
	static Ship StartCarrierMatch()
	{
		Do("click PrevDifficultyButton");
		FinishSetup();
		Do("click NewFleetButton");
		Do("set BattleshipsToggle on");
		Do("click ShipChoice(Clone)");
		Do("set FrigatesToggle on");
		for (int i = 0; i < 3; i++) Do("click ShipChoice(Clone)#2");
		Do("click FinishFleetButton");
		RunUntil(() => GameStateManager.instance.gameInProgress, 5);
		return ShipOf(Human, Ship.Class.Battleship);
	}

	static Strikecraft[] Craft(Ship carrier, CarrierBay.Type type)
	{
		return Object.FindObjectsOfType<Strikecraft>().Where(c => c.carrierBay != null && c.carrierBay.ship == carrier && c.type == type).ToArray();
	}

	static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

	[Fact]
	public void BombersFlyTheDrawnPathAttackRunOutOfFuelAndLandToBeLaunchedAgain()
	{
		Ship carrier = StartCarrierMatch();
		RunUntil(() => Craft(carrier, CarrierBay.Type.Bomber).Length == 2 && Craft(carrier, CarrierBay.Type.Strikecraft).Length == 2, 3);
		Host.Run(1);
		// Before a path is drawn the bays' paths run to the enemy's mothership, and the craft leave their bays.
		CarrierBay[] bays = carrier.GetComponentsInChildren<CarrierBay>();
		Vector3[] home = { carrier.transform.position, Ai.fleet.mothership.transform.position };
		Assert.All(bays, b => Assert.Equal(home, b.GetComponent<AISteering_Path>().pathNodes));
		Assert.All(Object.FindObjectsOfType<Strikecraft>().Where(c => c.faction == Human.faction),
			c => Assert.True(Vector3.Distance(c.transform.position, c.carrierBay.transform.position) > 0.1f));

		// The view taken over the carrier, which starts off the screen's centre on this map.
		CameraRig.instance.SetTarget(carrier.transform.position);
		Host.Run(1);
		Vector3 centre = Camera.main.transform.position;
		GameObject frigate = RaceConfig.instance.races[Ai.fleet.raceId].availableShips.First(s => s.GetComponent<Ship>().shipClass == Ship.Class.Frigate);
		Ship enemy = Ai.fleet.SpawnShipAtLocation(new Vector3(centre.x - 6, centre.y + 4, 0), frigate).GetComponent<Ship>();
		Do("tap " + F(carrier.transform.position.x) + " " + F(carrier.transform.position.y));
		Do("click BomberPathButton");
		Vector3 drag = (enemy.transform.position - centre) * Screen.height / (2 * Camera.main.orthographicSize);
		Do("drag CarrierDrawPanel " + F(drag.x) + " " + F(drag.y) + " 8");
		Assert.Null(Find("CarrierDrawPanel"));
		Vector3[] path = bays.Single(b => b.type == CarrierBay.Type.Bomber).GetComponent<AISteering_Path>().pathNodes;
		Assert.InRange(path.Length, 3, 8);
		Assert.True(Vector3.Distance(path.Last(), enemy.transform.position) < 1.5f);
		Assert.Equal(home, bays.Single(b => b.type == CarrierBay.Type.Strikecraft).GetComponent<AISteering_Path>().pathNodes);

		float shield = enemy.GetShield().currentHealth;
		Strikecraft[] launched = Craft(carrier, CarrierBay.Type.Bomber);
		Strikecraft bomber = launched[0];
		RunUntil(() => bomber.target == enemy.gameObject, 10);
		RunUntil(() => enemy.GetShield().currentHealth < shield - 3 || enemy.currentHealth < enemy.health, 5);
		Assert.All(Craft(carrier, CarrierBay.Type.Strikecraft), c => Assert.Contains(c.pathfinder.GetNextNode(), home));

		// 20 s of fuel from launch: the bomber turns home, lands in its bay and a fresh one is launched.
		RunUntil(() => bomber.returningToBase, 15);
		RunUntil(() => bomber == null, 10);
		RunUntil(() => Craft(carrier, CarrierBay.Type.Bomber).Any(c => !launched.Contains(c)), 6);
		Assert.False(Craft(carrier, CarrierBay.Type.Bomber).First(c => !launched.Contains(c)).returningToBase);
	}

	[Fact]
	public void AnAiCarriersBombersLeaveTheBayForTheEnemyWithNoPathDrawn()
	{
		StartMatch("click PrevDifficultyButton");
		GameObject prefab = RaceConfig.instance.races[Ai.fleet.raceId].availableShips.First(s => s.GetComponent<CarrierBayHandler>() != null);
		Vector3 home = Human.fleet.mothership.transform.position;
		Ship carrier = Ai.fleet.SpawnShipAtLocation(Vector3.Lerp(Ai.fleet.mothership.transform.position, home, 0.15f), prefab).GetComponent<Ship>();
		RunUntil(() => Craft(carrier, CarrierBay.Type.Bomber).Length == 2, 3);
		float start = Vector3.Distance(carrier.transform.position, home);
		Host.Run(3);
		Assert.All(Craft(carrier, CarrierBay.Type.Bomber), c => Assert.True(Vector3.Distance(c.transform.position, home) < start - 3));
	}

	[Fact]
	public void BombersTakeShipsInterceptorsCraftReturningCraftHeadHomeCraftDieWithTheirCarrierAndPointDefenceDownsThem()
	{
		Ship carrier = StartCarrierMatch();
		GameObject[] catalogue = RaceConfig.instance.races[Ai.fleet.raceId].availableShips;
		Ship enemy = Ai.fleet.SpawnShipAtLocation(carrier.transform.position + new Vector3(-3, 0, 0), catalogue.First(s => s.GetComponent<CarrierBayHandler>() != null)).GetComponent<Ship>();
		Ship[] sides = { carrier, enemy };
		RunUntil(() => sides.All(side => Craft(side, CarrierBay.Type.Bomber).Length == 2 && Craft(side, CarrierBay.Type.Strikecraft).Length == 2), 3);
		RunUntil(() => sides.All(side => Craft(side, CarrierBay.Type.Bomber).Concat(Craft(side, CarrierBay.Type.Strikecraft)).All(c => c.target != null)), 1);
		foreach (Ship side in sides)
		{
			Assert.All(Craft(side, CarrierBay.Type.Bomber), c => Assert.NotEqual(side.faction, c.target.GetComponent<Ship>().faction));
			Assert.All(Craft(side, CarrierBay.Type.Strikecraft), c => Assert.Null(c.target.GetComponent<Ship>()));
			Assert.All(Craft(side, CarrierBay.Type.Strikecraft), c => Assert.NotEqual(side.faction, c.target.GetComponent<IStrikeDamageable>().GetFaction()));
		}

		// Out of fuel, a craft heads for its bay even with a target in range.
		Strikecraft bomber = Craft(carrier, CarrierBay.Type.Bomber)[0];
		bomber.transform.position = carrier.transform.position + new Vector3(0, 4, 0);
		bomber.returningToBase = true;
		RunUntil(() => bomber.GetComponent<AISteering_Pursuit>().target == bomber.carrierBay.transform, 1.1f);
		Assert.NotNull(bomber.target);
		RunUntil(() => bomber == null, 5);

		Strikecraft[] enemyCraft = Craft(enemy, CarrierBay.Type.Bomber).Concat(Craft(enemy, CarrierBay.Type.Strikecraft)).ToArray();
		enemy.TakeDamage(10000);
		Host.Frame();
		Assert.All(enemyCraft, c => Assert.True(c == null));

		// Sent to an enemy cruiser, interceptors are shot down by its point defence; the bay launches new ones.
		Vector3 far = carrier.transform.position + new Vector3(12, 8, 0);
		Ai.fleet.SpawnShipAtLocation(far, catalogue.First(s => s.GetComponent<ShipPointDefense>() != null && s.GetComponent<MothershipHandler>() == null));
		carrier.GetComponent<CarrierBayHandler>().SetFlightPath((int)CarrierBay.Type.Strikecraft, new[] { far + new Vector3(-1, 0, 0) });
		Strikecraft interceptor = Craft(carrier, CarrierBay.Type.Strikecraft)[0];
		RunUntil(() => interceptor == null, 15);
		RunUntil(() => Craft(carrier, CarrierBay.Type.Strikecraft).Length == 2, 3);
	}
}
