// The battle AI: the AI player's fleet, thinking and task forces, the ships' behaviour trees by role, autoplay and
// difficulty; then the rules they rest on: the actions' branches, objective scoring, task forces formed and
// dissolved, and the threat map and location scores the AI reads.
using System.Linq;
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using UnityEngine;
using Xunit;

public abstract class AiTest : BattleTest
{
	protected static FleetAiHandler AiHandler { get { return Ai.GetComponent<FleetAiHandler>(); } }

	/// <summary>A match against the Easy AI, which waits 20 s before it moves: its minds and maps are ready but idle.</summary>
	protected static void StartEasyMatch()
	{
		StartMatch("click PrevDifficultyButton");
	}

	/// <summary>What a think does before it hands out task forces: the blackboard's maps, then every objective.</summary>
	protected static void Evaluate(FleetAiHandler handler)
	{
		handler.blackboard.UpdateBoard();
		foreach (Objective objective in handler.objectives) objective.Evaluate();
	}

	protected static Objective ObjectiveOn(FleetAiHandler handler, Objective.Type type, GameObject target)
	{
		return handler.objectives.First(o => o.type == type && o.potentialTarget == target);
	}

	protected static Ship[] Minded(Player player)
	{
		return ShipsOf(player).Where(s => s.GetComponent<ShipAi>() != null).ToArray();
	}

	protected static Order OrderOf(Ship ship)
	{
		return ship.GetComponent<ShipBehaviourHandler>().currentOrder;
	}

	protected static CaptureZone ZoneNearest(Vector3 position)
	{
		return ZoneManager.instance.GetCaptureZones().OrderBy(z => Vector3.Distance(z.transform.position, position)).First();
	}

	/// <summary>The ship's rig: the clone of its role's AI rig prefab that AttachMind placed beside it.</summary>
	protected static AIRig RigOf(Ship ship)
	{
		return Object.FindObjectsOfType<AIRig>().Single(r => r.AI.Body == ship.gameObject);
	}
}

public class AiPlayerTests : AiTest
{
	[Fact]
	public void TheAiBuildsItsFleetThenSendsTaskForcesToTheZonesAndMovesItsMothership()
	{
		// Hard: the AI starts after 5 s and thinks every 3 s.
		StartMatch("click NextDifficultyButton");
		FleetAiHandler handler = AiHandler;
		Assert.Same(AiConfig.instance.aiDifficulty[2], handler.difficulty);
		Assert.InRange(Ai.fleet.raceId, 0, 3);
		Ship[] fleet = Minded(Ai);
		Assert.Equal(12, fleet.Sum(s => s.fleetCost));
		Assert.All(fleet, s => Assert.StartsWith(RaceConfig.instance.races[Ai.fleet.raceId].raceName.ToLower(), s.shipId));
		// The mode's objectives (fleet, scouting, a capture and a defence per zone) and the mothership's defence.
		var zones = ZoneManager.instance.GetCaptureZones();
		Assert.Equal(2 + 2 * zones.Count + 1, handler.objectives.Count);
		Assert.Contains(handler.objectives, o => o.type == Objective.Type.Defend && o.potentialTarget == Ai.fleet.mothership);

		Host.Run(3);
		Assert.All(fleet, s => Assert.Equal(Order.Type.None, OrderOf(s).GetOrderType()));
		RunUntil(() => fleet.Any(s => OrderOf(s).GetOrderType() == Order.Type.Capture), 10);
		Assert.All(handler.objectives.Where(o => o.type == Objective.Type.Capture), o => Assert.True(o.score > 0));
		Assert.All(fleet, s => Assert.True(s.GetComponent<ShipAi>().taskforce.objective.score > 0));
		Assert.All(fleet, s => Assert.Contains(s, s.GetComponent<ShipAi>().taskforce.GetShips()));
		// The ships spread over the zones rather than all taking one.
		Assert.True(fleet.Select(s => s.GetComponent<ShipAi>().taskforce).Distinct().Count() > 1);

		Vector3 spawn = Ai.fleet.mothership.transform.position;
		RunUntil(() => ZoneManager.instance.GetZonesOwned(1) > 0, 40);
		RunUntil(() => Vector3.Distance(spawn, Ai.fleet.mothership.transform.position) > 3, 30);
		Bounds map = MapController.instance.levelBounds.GetComponent<Collider2D>().bounds;
		Host.Run(10);
		Assert.True(map.Contains(new Vector3(Ai.fleet.mothership.transform.position.x, Ai.fleet.mothership.transform.position.y, map.center.z)));
	}
}

public class ShipMindTests : AiTest
{
	[Fact]
	public void TankTakesTheZoneThenFightsAtItWhileArtilleryFiresFromRange()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		Ship frigate = Minded(Ai).First(s => s.shipClass == Ship.Class.Frigate);
		Ship cruiser = Minded(Ai).First(s => s.shipClass == Ship.Class.Cruiser);
		Assert.Equal("TankTree", RigOf(frigate).AI.BehaviorTree.name);
		Assert.Equal("ArtilleryTree", RigOf(cruiser).AI.BehaviorTree.name);

		CaptureZone zone = ZoneNearest(Human.fleet.mothership.transform.position);
		Evaluate(handler);
		Objective capture = ObjectiveOn(handler, Objective.Type.Capture, zone.gameObject);
		frigate.GetComponent<ShipAi>().AssignNewTaskForce(capture.taskForce);
		frigate.GetComponent<ShipAi>().HandleLogic();
		WorkingMemory memory = RigOf(frigate).AI.WorkingMemory;
		Assert.Equal((int)Objective.Type.Capture, memory.GetItem<int>("objectiveType"));
		Assert.True(memory.GetItem<bool>("taskForceReady"));
		Assert.Equal(zone.transform.position, memory.GetItem<Vector3>("taskforceTarget"));
		Assert.Equal((Order.Type.Capture, zone.gameObject), (OrderOf(frigate).GetOrderType(), OrderOf(frigate).target));

		// The zone taken and an enemy at it: the tank goes for the enemy, the artillery for a spot at its range.
		zone.controllingFaction = 1;
		Ship enemy = ShipOf(Human, Ship.Class.Frigate);
		enemy.transform.position = zone.transform.position;
		Evaluate(handler);
		cruiser.GetComponent<ShipAi>().AssignNewTaskForce(capture.taskForce);
		frigate.GetComponent<ShipAi>().HandleLogic();
		cruiser.GetComponent<ShipAi>().HandleLogic();
		Assert.Equal(Order.Type.Attack, OrderOf(frigate).GetOrderType());
		Assert.Equal(Human, OrderOf(frigate).target.GetComponent<Ship>().controllingPlayer);
		Assert.Equal(Order.Type.Move, OrderOf(cruiser).GetOrderType());
		float snipeRange = cruiser.GetComponent<WeaponComponentHandler>().GetMaxRange() * 0.8f;
		Assert.InRange(Vector3.Distance(OrderOf(cruiser).targetPos, zone.transform.position), 0.3f * snipeRange, 1.7f * snipeRange);
	}

	[Fact]
	public void SupportHealsItsTaskForceAndScoutGoesScouting()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		Ship[] frigates = Minded(Ai).Where(s => s.shipClass == Ship.Class.Frigate).ToArray();
		Ship cruiser = Minded(Ai).First(s => s.shipClass == Ship.Class.Cruiser);
		Evaluate(handler);
		Recast(frigates[0], ShipAi.ShipRole.Support, handler);
		Recast(frigates[1], ShipAi.ShipRole.Scout, handler);
		Assert.Equal("SupportTree", RigOf(frigates[0]).AI.BehaviorTree.name);
		Assert.Equal("ScoutTree", RigOf(frigates[1]).AI.BehaviorTree.name);

		Objective defend = handler.objectives.First(o => o.potentialTarget == Ai.fleet.mothership);
		frigates[0].GetComponent<ShipAi>().AssignNewTaskForce(defend.taskForce);
		cruiser.GetComponent<ShipAi>().AssignNewTaskForce(defend.taskForce);
		cruiser.TakeDamage(100, 100, null, cruiser.transform.position);
		frigates[0].GetComponent<ShipAi>().HandleLogic();
		Assert.Equal((Order.Type.Heal, cruiser.gameObject), (OrderOf(frigates[0]).GetOrderType(), OrderOf(frigates[0]).target));

		Objective scout = handler.objectives.First(o => o.type == Objective.Type.Scout);
		frigates[1].GetComponent<ShipAi>().AssignNewTaskForce(scout.taskForce);
		frigates[1].GetComponent<ShipAi>().HandleLogic();
		Assert.Equal(Order.Type.Move, OrderOf(frigates[1]).GetOrderType());
		Assert.True(Vector3.Distance(OrderOf(frigates[1]).targetPos, scout.GetTargetPoint()) < Vector3.Distance(frigates[1].transform.position, scout.GetTargetPoint()));
	}

	/// <summary>Gives the ship another role and a new mind for it, as a prefab of that role would have.</summary>
	static void Recast(Ship ship, ShipAi.ShipRole role, FleetAiHandler handler)
	{
		Object.Destroy(RigOf(ship).gameObject);
		Host.Frame();
		ship.GetComponent<ShipAi>().role = role;
		ship.GetComponent<ShipAi>().AttachMind(handler);
	}
}

public class AutoplayTests : AiTest
{
	[Fact]
	public void AutoplayHandsTheFleetToTheAiAndGivesItBack()
	{
		StartEasyMatch();
		Host.Frame();
		Do("click AutoplayButton");
		Host.Frame();
		FleetAiHandler handler = Human.GetComponent<FleetAiHandler>();
		Assert.True(Human.aiControlled);
		Assert.NotNull(Find("AiControllingText"));
		Assert.Same(AiConfig.instance.aiDifficulty[2], handler.difficulty);
		Assert.All(Minded(Human), s => Assert.True(s.GetComponent<ShipAi>().initialized));
		// No start delay for the player's side: its ships set off while the Easy AI still waits.
		RunUntil(() => Minded(Human).Count(s => OrderOf(s).GetOrderType() == Order.Type.Capture) >= 2, 8);
		Assert.All(Minded(Human), s => Assert.NotNull(s.GetComponent<ShipAi>().taskforce));
		Assert.All(Minded(Ai), s => Assert.Equal(Order.Type.None, OrderOf(s).GetOrderType()));

		Do("click AutoplayButton");
		Host.Frame();
		Assert.False(Human.aiControlled);
		Assert.Null(Find("AiControllingText"));
		// The AI gives no more orders: each ship keeps its order until it ends.
		Ship[] ships = Minded(Human);
		Order[] orders = ships.Select(OrderOf).ToArray();
		Host.Run(8);
		for (int i = 0; i < ships.Length; i++)
			Assert.True(OrderOf(ships[i]) == orders[i] || OrderOf(ships[i]).GetOrderType() == Order.Type.None);
	}
}

public class AiDifficultyTests : AiTest
{
	[Fact]
	public void EasyAiWaitsOutItsStartDelayAndRebuildsAtItsSpawnRate()
	{
		StartEasyMatch();
		float start = Time.time;
		Assert.Same(AiConfig.instance.aiDifficulty[0], AiHandler.difficulty);
		Assert.Equal("Easy", AiHandler.difficulty.name);
		foreach (Player player in new[] { Human, Ai })
		{
			Ship frigate = ShipOf(player, Ship.Class.Frigate);
			frigate.TakeDamage(1000, 1000, null, frigate.transform.position);
		}
		Host.Run(5);
		Assert.Equal(0.75f, Ai.fleet.fleetPoints / Human.fleet.fleetPoints, 2);

		RunUntil(() => Minded(Ai).Any(s => OrderOf(s).GetOrderType() != Order.Type.None), 25);
		Assert.InRange(Time.time - start, 20, 25);
	}
}
