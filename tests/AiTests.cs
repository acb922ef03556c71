// The battle AI: the AI player's fleet, thinking and task forces, the ships' behaviour trees by role, autoplay and
// difficulty; then the rules they rest on: the actions' branches, objective scoring, task forces formed and
// dissolved, and the threat map and location scores the AI reads.
using System.Linq;
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;
using UnityEngine;
using Xunit;

/// <summary>
/// Shared helpers for the battle AI tests; each reads state that a started match sets up, so a test
/// calls StartMatch or StartEasyMatch before any of them.
/// </summary>
public abstract class AiTest : BattleTest
{
	/// <summary>
	/// Looked up again on every read, so it follows whatever FleetAiHandler the Ai player holds at
	/// that moment.
	/// </summary>
	protected static FleetAiHandler AiHandler { get { return Ai.GetComponent<FleetAiHandler>(); } }

	/// <summary>A match against the Easy AI, which waits 20 s before it moves: its minds and maps are ready but idle.</summary>
	protected static void StartEasyMatch()
	{
		// One click down from the starting difficulty;
		// EasyAiWaitsOutItsStartDelayAndRebuildsAtItsSpawnRate asserts this gives aiDifficulty[0],
		// while the Hard test clicks NextDifficultyButton and gets aiDifficulty[2].
		StartMatch("click PrevDifficultyButton");
	}

	/// <summary>What a think does before it hands out task forces: the blackboard's maps, then every objective.</summary>
	protected static void Evaluate(FleetAiHandler handler)
	{
		// The board goes first so each objective's Evaluate reads freshly updated maps;
		// AnObjectiveSeesTheThreatAtItsTargetOnItsFirstLook compares an objective's threat with a
		// reading from them.
		handler.blackboard.UpdateBoard();
		foreach (Objective objective in handler.objectives) objective.Evaluate();
	}

	protected static Objective ObjectiveOn(FleetAiHandler handler, Objective.Type type, GameObject target)
	{
		// First throws when nothing matches, so a type and target the handler never made an
		// objective for fails the test here rather than giving null.
		return handler.objectives.First(o => o.type == type && o.potentialTarget == target);
	}

	protected static Ship[] Minded(Player player)
	{
		// Only ships with a ShipAi component count; the player's other ships are skipped.
		return ShipsOf(player).Where(s => s.GetComponent<ShipAi>() != null).ToArray();
	}

	protected static Order OrderOf(Ship ship)
	{
		// Tests compare this order both by type and by reference, to tell a kept order from a
		// replaced one.
		return ship.GetComponent<ShipBehaviourHandler>().currentOrder;
	}

	protected static CaptureZone ZoneNearest(Vector3 position)
	{
		// Sorted by straight-line distance from zone centre to the point; OrderBy is stable, so on
		// a tie the zone listed first by GetCaptureZones wins.
		return ZoneManager.instance.GetCaptureZones().OrderBy(z => Vector3.Distance(z.transform.position, position)).First();
	}

	/// <summary>The ship's rig: the clone of its role's AI rig prefab that AttachMind placed beside it.</summary>
	protected static AIRig RigOf(Ship ship)
	{
		// Single throws unless exactly one rig has this ship as its AI's Body, so a leftover rig
		// after a recast, or no rig at all, fails loudly.
		return Object.FindObjectsOfType<AIRig>().Single(r => r.AI.Body == ship.gameObject);
	}
}

public class AiPlayerTests : AiTest
{
	/// <summary>
	/// Follows the Hard AI through an opening: fleet built, objectives made, no orders in the first
	/// 3 s, then capture orders and task forces, then a zone owned and the mothership moved and
	/// kept inside the map.
	/// </summary>
	[Fact]
	public void TheAiBuildsItsFleetThenSendsTaskForcesToTheZonesAndMovesItsMothership()
	{
		// Hard: the AI starts after 5 s and thinks every 3 s.
		StartMatch("click NextDifficultyButton");
		FleetAiHandler handler = AiHandler;
		Assert.Same(AiConfig.instance.aiDifficulty[2], handler.difficulty);
		// InRange includes both ends, so race ids 0 to 3 pass.
		Assert.InRange(Ai.fleet.raceId, 0, 3);
		Ship[] fleet = Minded(Ai);
		// The minded fleet costs exactly 12 fleet points, and each of its ships must be one its
		// race lists in availableShips.
		Assert.Equal(12, fleet.Sum(s => s.fleetCost));
		var raceShips = RaceConfig.instance.races[Ai.fleet.raceId].availableShips.Select(p => p.GetComponent<Ship>().shipId);
		Assert.All(fleet, s => Assert.Contains(s.shipId, raceShips));
		// The mode's objectives (fleet, scouting, a capture and a defence per zone) and the mothership's defence.
		var zones = ZoneManager.instance.GetCaptureZones();
		// With three zones, for example, this is 2 + 6 + 1 = 9 objectives.
		Assert.Equal(2 + 2 * zones.Count + 1, handler.objectives.Count);
		Assert.Contains(handler.objectives, o => o.type == Objective.Type.Defend && o.potentialTarget == Ai.fleet.mothership);

		// Three seconds is still inside the 5 s start delay, so no ship may hold an order yet.
		Host.Run(3);
		Assert.All(fleet, s => Assert.Equal(Order.Type.None, OrderOf(s).GetOrderType()));
		RunUntil(() => fleet.Any(s => OrderOf(s).GetOrderType() == Order.Type.Capture), 10);
		// By the first capture order every ship must sit in a task force whose objective scored
		// above zero and which lists that ship among its own.
		Assert.All(handler.objectives.Where(o => o.type == Objective.Type.Capture), o => Assert.True(o.score > 0));
		Assert.All(fleet, s => Assert.True(s.GetComponent<ShipAi>().taskforce.objective.score > 0));
		Assert.All(fleet, s => Assert.Contains(s, s.GetComponent<ShipAi>().taskforce.GetShips()));
		// The ships spread over the zones rather than all taking one.
		Assert.True(fleet.Select(s => s.GetComponent<ShipAi>().taskforce).Distinct().Count() > 1);

		// Taken before the mothership moves, to measure both how far it is sent and whether it
		// ends nearer the target.
		Vector3 spawn = Ai.fleet.mothership.transform.position;
		RunUntil(() => ZoneManager.instance.GetZonesOwned(1) > 0, 40);
		// The mothership is sent further than the AI's least move, and goes there.
		ShipBehaviourHandler orders = Ai.fleet.mothership.GetComponent<ShipBehaviourHandler>();
		RunUntil(() => orders.currentOrder.GetOrderType() == Order.Type.Move, 30);
		Vector3 target = orders.currentOrder.targetPos;
		// The move is checked two ways: its target lies further than minMoveRangeToMove from the
		// spawn, and once the order ends the mothership stands nearer the target than the spawn.
		Assert.True(Vector3.Distance(spawn, target) > AiConfig.instance.minMoveRangeToMove);
		RunUntil(() => orders.currentOrder.GetOrderType() != Order.Type.Move, 30);
		Assert.True(Vector3.Distance(target, Ai.fleet.mothership.transform.position) < Vector3.Distance(spawn, Ai.fleet.mothership.transform.position));
		// The level's collider bounds mark the playable area; Bounds.ClosestPoint returns the
		// point unchanged only when it lies inside.
		Bounds map = MapController.instance.levelBounds.GetComponent<Collider2D>().bounds;
		// Ten more seconds let any later move play out before the position is checked.
		Host.Run(10);
		Vector3 at = Ai.fleet.mothership.transform.position;
		// z is copied from the map's centre so only x and y decide whether the mothership is
		// inside; a depth difference alone would shift the closest point.
		at.z = map.center.z;
		Assert.Equal(at, map.ClosestPoint(at));
	}
}

public class ShipMindTests : AiTest
{
	/// <summary>
	/// Easy keeps the handler's own thinking idle, so here the test assigns each task force and
	/// calls HandleLogic itself, and the orders seen come from the role's tree.
	/// </summary>
	[Fact]
	public void TankTakesTheZoneThenFightsAtItWhileArtilleryFiresFromRange()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		// First throws unless the AI's fleet has at least one Tank and one Artillery ship.
		Ship frigate = Minded(Ai).First(s => s.GetComponent<ShipAi>().role == ShipAi.ShipRole.Tank);
		Ship cruiser = Minded(Ai).First(s => s.GetComponent<ShipAi>().role == ShipAi.ShipRole.Artillery);
		Assert.Equal("TankTree", RigOf(frigate).AI.BehaviorTree.name);
		Assert.Equal("ArtilleryTree", RigOf(cruiser).AI.BehaviorTree.name);

		CaptureZone zone = ZoneNearest(Human.fleet.mothership.transform.position);
		Evaluate(handler);
		Objective capture = ObjectiveOn(handler, Objective.Type.Capture, zone.gameObject);
		frigate.GetComponent<ShipAi>().AssignNewTaskForce(capture.taskForce);
		frigate.GetComponent<ShipAi>().HandleLogic();
		// The rig's working memory holds what HandleLogic handed to the tree: the objective type
		// as an int, whether the task force is ready, and its target point.
		WorkingMemory memory = RigOf(frigate).AI.WorkingMemory;
		Assert.Equal((int)Objective.Type.Capture, memory.GetItem<int>("objectiveType"));
		Assert.True(memory.GetItem<bool>("taskForceReady"));
		Assert.Equal(zone.transform.position, memory.GetItem<Vector3>("taskforceTarget"));
		// Type and target compared as one tuple, so a failure shows both.
		Assert.Equal((Order.Type.Capture, zone.gameObject), (OrderOf(frigate).GetOrderType(), OrderOf(frigate).target));

		// The zone taken and an enemy at it: defending it, the tank goes for the enemy, the artillery for a spot at its range.
		zone.controllingFaction = 1;
		Ship enemy = ShipOf(Human, Ship.Class.Frigate);
		// Placed on the zone's centre, the point the zone's objectives are scored around.
		enemy.transform.position = zone.transform.position;
		// Rerun after the zone changed hands and the enemy arrived, so the Defend objective scores
		// the new situation.
		Evaluate(handler);
		Objective defend = ObjectiveOn(handler, Objective.Type.Defend, zone.gameObject);
		Assert.True(defend.score > 0);
		frigate.GetComponent<ShipAi>().AssignNewTaskForce(defend.taskForce);
		cruiser.GetComponent<ShipAi>().AssignNewTaskForce(defend.taskForce);
		frigate.GetComponent<ShipAi>().HandleLogic();
		cruiser.GetComponent<ShipAi>().HandleLogic();
		Assert.Equal(Order.Type.Attack, OrderOf(frigate).GetOrderType());
		Assert.Equal(Human, OrderOf(frigate).target.GetComponent<Ship>().controllingPlayer);
		Assert.Equal(Order.Type.Move, OrderOf(cruiser).GetOrderType());
		// The cruiser's snipe distance is 80% of its longest weapon range, and its move target
		// must lie within 30% to 170% of that from the zone: with a range of 10, snipeRange is 8
		// and the target must be 2.4 to 13.6 units out.
		float snipeRange = cruiser.GetComponent<WeaponComponentHandler>().GetMaxRange() * 0.8f;
		Assert.InRange(Vector3.Distance(OrderOf(cruiser).targetPos, zone.transform.position), 0.3f * snipeRange, 1.7f * snipeRange);
	}

	[Fact]
	public void SupportHealsItsTaskForceAndScoutGoesScouting()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		// Every ship that is not artillery; the test needs at least two and recasts the first two
		// as Support and Scout.
		Ship[] frigates = Minded(Ai).Where(s => s.GetComponent<ShipAi>().role != ShipAi.ShipRole.Artillery).ToArray();
		Ship cruiser = Minded(Ai).First(s => s.GetComponent<ShipAi>().role == ShipAi.ShipRole.Artillery);
		Evaluate(handler);
		Recast(frigates[0], ShipAi.ShipRole.Support, handler);
		Recast(frigates[1], ShipAi.ShipRole.Scout, handler);
		Assert.Equal("SupportTree", RigOf(frigates[0]).AI.BehaviorTree.name);
		Assert.Equal("ScoutTree", RigOf(frigates[1]).AI.BehaviorTree.name);

		Objective defend = handler.objectives.First(o => o.potentialTarget == Ai.fleet.mothership);
		frigates[0].GetComponent<ShipAi>().AssignNewTaskForce(defend.taskForce);
		cruiser.GetComponent<ShipAi>().AssignNewTaskForce(defend.taskForce);
		// Damaging the cruiser gives the support ship a hurt member of its task force to heal.
		cruiser.TakeDamage(100, 100, null, cruiser.transform.position);
		frigates[0].GetComponent<ShipAi>().HandleLogic();
		Assert.Equal((Order.Type.Heal, cruiser.gameObject), (OrderOf(frigates[0]).GetOrderType(), OrderOf(frigates[0]).target));

		// An enemy in sight by the mothership, the rest unseen, the scout far off to one side: it goes to look.
		Ship spotted = ShipOf(Human, Ship.Class.Frigate);
		spotted.transform.position = Ai.fleet.mothership.transform.position + new Vector3(0, -4, 0);
		frigates[1].transform.position = new Vector3(20, 0, 0);
		// Running 1.5 s before Evaluate gives the match frames in which the enemy near the
		// mothership can be seen.
		Host.Run(1.5f);
		Objective scout = handler.objectives.First(o => o.type == Objective.Type.Scout);
		Evaluate(handler);
		Assert.True(scout.score > 0);
		frigates[1].GetComponent<ShipAi>().AssignNewTaskForce(scout.taskForce);
		frigates[1].GetComponent<ShipAi>().HandleLogic();
		Assert.Equal(Order.Type.Move, OrderOf(frigates[1]).GetOrderType());
		// The move need not reach the scout point; its target only has to lie nearer that point
		// than the scout stands now.
		Assert.True(Vector3.Distance(OrderOf(frigates[1]).targetPos, scout.GetTargetPoint()) < Vector3.Distance(frigates[1].transform.position, scout.GetTargetPoint()));
	}

	/// <summary>Gives the ship another role and a new mind for it, as a prefab of that role would have.</summary>
	static void Recast(Ship ship, ShipAi.ShipRole role, FleetAiHandler handler)
	{
		// The old rig is destroyed and a frame run first, so RigOf finds exactly one rig after
		// AttachMind; with the old one still present Single would throw.
		Object.Destroy(RigOf(ship).gameObject);
		Host.Frame();
		// Set before AttachMind, since the rig it attaches is the one for the ship's role.
		ship.GetComponent<ShipAi>().role = role;
		ship.GetComponent<ShipAi>().AttachMind(handler);
	}
}

public class AutoplayTests : AiTest
{
	/// <summary>
	/// Autoplay on: the human side gets a Hard handler without a start delay. Autoplay off: the
	/// handler stops giving orders and the ships keep what they had.
	/// </summary>
	[Fact]
	public void AutoplayHandsTheFleetToTheAiAndGivesItBack()
	{
		StartEasyMatch();
		// A frame before and after each click, so the button's effects are in place when read.
		Host.Frame();
		Do("click AutoplayButton");
		Host.Frame();
		FleetAiHandler handler = Human.GetComponent<FleetAiHandler>();
		Assert.True(Human.aiControlled);
		Assert.NotNull(Find("AiControllingText"));
		// aiDifficulty[2] even though this match was started on Easy: the human side's handler
		// does not take the opponent's difficulty.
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
		// Orders are kept by reference; after 8 s each ship must still hold that very order or
		// none, so nothing new was given.
		Order[] orders = ships.Select(OrderOf).ToArray();
		Host.Run(8);
		for (int i = 0; i < ships.Length; i++)
			Assert.True(OrderOf(ships[i]) == orders[i] || OrderOf(ships[i]).GetOrderType() == Order.Type.None);
	}
}

public class AiDifficultyTests : AiTest
{
	/// <summary>
	/// Checks the Easy AI's two figures: the fleet it rebuilds after a loss and the 20 s before its
	/// first order.
	/// </summary>
	[Fact]
	public void EasyAiWaitsOutItsStartDelayAndRebuildsAtItsSpawnRate()
	{
		StartEasyMatch();
		float start = Time.time;
		Assert.Same(AiConfig.instance.aiDifficulty[0], AiHandler.difficulty);
		foreach (Player player in new[] { Human, Ai })
		{
			Ship frigate = ShipOf(player, Ship.Class.Frigate);
			// The same damage to one frigate on each side, so both players start the 5 s from the
			// same loss.
			frigate.TakeDamage(1000, 1000, null, frigate.transform.position);
		}
		Host.Run(5);
		// After 5 s the AI holds 0.75 of the human's fleet points, checked to 2 decimal places;
		// against 40 human points that is 30 for the AI.
		Assert.Equal(0.75f, Ai.fleet.fleetPoints / Human.fleet.fleetPoints, 2);

		RunUntil(() => Minded(Ai).Any(s => OrderOf(s).GetOrderType() != Order.Type.None), 25);
		// Measured from Time.time read just after the match started: the first order comes no
		// sooner than 20 s and no later than 25 s.
		Assert.InRange(Time.time - start, 20, 25);
	}
}

public class AiActionTests : AiTest
{
	/// <summary>
	/// A bare AI with no rig or behaviour tree, whose Body is the ship, so each action runs
	/// straight against it.
	/// </summary>
	static AI MindFor(Ship ship)
	{
		return new AI { Body = ship.gameObject };
	}

	/// <summary>
	/// Start, then a single Execute; an action is judged on the result of that first Execute alone.
	/// </summary>
	static ActionResult Run(RAINAction action, AI ai)
	{
		action.Start(ai);
		return action.Execute(ai);
	}

	[Fact]
	public void DefendSelfFailsWithNoEnemyInRangeOrNoFightWorthTakingAndOtherwiseAttacks()
	{
		StartEasyMatch();
		Ship frigate = ShipOf(Ai, Ship.Class.Frigate);
		AI ai = MindFor(frigate);
		// Constant expressions give the action a fixed range of 8 and preference of 0.5.
		var defend = new DefendSelf { engagementRange = Expression.Constant(8f), engagementPreference = Expression.Constant(0.5f) };
		Evaluate(AiHandler);
		// No enemy lies within 8 units at the start, so the action fails and leaves the frigate
		// without an order.
		Assert.Equal(ActionResult.FAILURE, Run(defend, ai));
		Assert.Equal(Order.Type.None, OrderOf(frigate).GetOrderType());

		Ship enemy = ShipOf(Human, Ship.Class.Frigate);
		// 4 units off, inside the range of 8.
		enemy.transform.position = frigate.transform.position + new Vector3(4, 0, 0);
		Evaluate(AiHandler);
		// Same range but a preference of 5 instead of 0.5: this fight is not worth taking and the
		// action fails, while the 0.5 one attacks.
		var choosy = new DefendSelf { engagementRange = Expression.Constant(8f), engagementPreference = Expression.Constant(5f) };
		Assert.Equal(ActionResult.FAILURE, Run(choosy, ai));
		Assert.Equal(ActionResult.SUCCESS, Run(defend, ai));
		Assert.Equal((Order.Type.Attack, enemy.gameObject), (OrderOf(frigate).GetOrderType(), OrderOf(frigate).target));
	}

	[Fact]
	public void AttemptCaptureFailsOnAZoneAlreadyHeldOrATargetThatIsNoZone()
	{
		StartEasyMatch();
		Ship frigate = ShipOf(Ai, Ship.Class.Frigate);
		AI ai = MindFor(frigate);
		Evaluate(AiHandler);
		CaptureZone zone = ZoneManager.instance.GetCaptureZones()[0];
		// A capture task force on the first zone, the target AttemptCapture reads from the ship's
		// task force.
		frigate.GetComponent<ShipAi>().AssignNewTaskForce(ObjectiveOn(AiHandler, Objective.Type.Capture, zone.gameObject).taskForce);
		Assert.Equal(ActionResult.SUCCESS, Run(new AttemptCapture(), ai));
		Order order = OrderOf(frigate);
		Assert.Equal((Order.Type.Capture, zone.gameObject), (order.GetOrderType(), order.target));
		// Asked again, it keeps the capture under way.
		Assert.Equal(ActionResult.SUCCESS, Run(new AttemptCapture(), ai));
		// Same Order instance: a second run while the capture is under way does not replace it.
		Assert.Same(order, OrderOf(frigate));

		// Held by the AI already, the zone gives a failure; then the mothership's defence, whose
		// target is no zone, gives one too.
		zone.controllingFaction = Ai.faction;
		Assert.Equal(ActionResult.FAILURE, Run(new AttemptCapture(), ai));
		frigate.GetComponent<ShipAi>().AssignNewTaskForce(AiHandler.objectives.First(o => o.potentialTarget == Ai.fleet.mothership).taskForce);
		Assert.Equal(ActionResult.FAILURE, Run(new AttemptCapture(), ai));
	}

	[Fact]
	public void HealAndEngageVisibleFailWithNobodyToHealOrNoEnemyInSight()
	{
		StartEasyMatch();
		Ship frigate = ShipOf(Ai, Ship.Class.Frigate);
		AI ai = MindFor(frigate);
		Evaluate(AiHandler);
		// The scout objective's task force holds only this frigate, as the next line checks, so
		// there is nobody else to heal.
		frigate.GetComponent<ShipAi>().AssignNewTaskForce(AiHandler.objectives.First(o => o.type == Objective.Type.Scout).taskForce);
		Assert.Equal(new[] { frigate }, frigate.GetComponent<ShipAi>().taskforce.GetShips().ToArray());
		Assert.Equal(ActionResult.FAILURE, Run(new HealTaskforce(), ai));
		// No visible enemy within 10 units at the start, so this action fails as well and no order
		// is given.
		Assert.Equal(ActionResult.FAILURE, Run(new EngageNearestVisible { engagementRange = Expression.Constant(10f) }, ai));
		Assert.Equal(Order.Type.None, OrderOf(frigate).GetOrderType());
	}
}

public class AiPlanningTests : AiTest
{
	[Fact]
	public void CaptureScoresAnEnemyZoneAboveANeutralOneAndTheirOwnAtNothing()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		CaptureZone zone = ZoneManager.instance.GetCaptureZones()[0];
		Objective capture = ObjectiveOn(handler, Objective.Type.Capture, zone.gameObject);
		Evaluate(handler);
		// The neutral score is the base for every comparison below.
		float neutral = capture.score;
		Assert.True(neutral > 0);
		Assert.Equal(zone.transform.position, capture.GetTargetPoint());
		zone.controllingFaction = Human.faction;
		Evaluate(handler);
		// An enemy-held zone scores double, to 3 decimal places: a neutral 0.4 must become 0.8.
		Assert.Equal(2 * neutral, capture.score, 3);
		// Enemies at the zone make it less worth taking.
		foreach (Ship ship in Minded(Human)) ship.transform.position = zone.transform.position;
		Evaluate(handler);
		Assert.True(capture.threat > 0);
		// Threat lowers the score to between a tenth of neutral and just under the enemy-held
		// double; with neutral 0.4 that is 0.04 to 0.79.
		Assert.InRange(capture.score, 0.1f * neutral, 2 * neutral - 0.01f);
		zone.controllingFaction = Ai.faction;
		Evaluate(handler);
		// A zone the AI holds scores 0, and its target point falls back to the handler's centre of
		// operations.
		Assert.Equal(0, capture.score);
		Assert.Equal(handler.GetCenterOfOperations(), capture.GetTargetPoint());
	}

	[Fact]
	public void AShipJoinsTheBetterScoredObjective()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		Ship frigate = ShipOf(Ai, Ship.Class.Frigate);
		// Sorted by distance from the frigate: the first zone is nearest, the last farthest.
		var zones = ZoneManager.instance.GetCaptureZones().OrderBy(z => Vector3.Distance(z.transform.position, frigate.transform.position)).ToArray();
		Objective near = ObjectiveOn(handler, Objective.Type.Capture, zones[0].gameObject);
		Objective far = ObjectiveOn(handler, Objective.Type.Capture, zones[zones.Length - 1].gameObject);
		Evaluate(handler);
		Assert.True(near.score > far.score);
		// far is listed before near, so the choice follows score and not list order.
		ForceAllocationCalculator.AssignShip(frigate, new System.Collections.Generic.List<Objective> { far, near });
		Assert.Same(near.taskForce, frigate.GetComponent<ShipAi>().taskforce);

		// The near zone held already: the far one is the only one worth a ship.
		zones[0].controllingFaction = Ai.faction;
		// Re-evaluated after the change, so the near zone's capture now scores 0, as a zone the AI
		// holds does.
		Evaluate(handler);
		ForceAllocationCalculator.AssignShip(frigate, new System.Collections.Generic.List<Objective> { far, near });
		Assert.Same(far.taskForce, frigate.GetComponent<ShipAi>().taskforce);
		// Moving the ship also takes it out of its old task force.
		Assert.DoesNotContain(frigate, near.taskForce.GetShips());
	}

	[Fact]
	public void TaskForcesFormOverTheScoredObjectivesAndAnOutgunnedOneIsDissolved()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		Evaluate(handler);
		ForceAllocationCalculator.AssignTaskForce(handler);
		Ship[] fleet = Minded(Ai);
		// More objectives score above zero than maxObjectives allows, so the allocator must
		// choose; still every ship lands on one that scored above zero.
		Assert.True(handler.objectives.Count(o => o.score > 0) > AiConfig.instance.maxObjectives);
		Assert.All(fleet, s => Assert.True(s.GetComponent<ShipAi>().taskforce.objective.score > 0));
		foreach (Objective objective in handler.objectives)
		{
			// combatStrength equals the summed Heatmap.GetThreat of the task force's ships, and
			// each of those ships points back to that task force.
			Assert.Equal(objective.taskForce.GetShips().Sum(Heatmap.GetThreat), objective.combatStrength);
			Assert.All(objective.taskForce.GetShips(), s => Assert.Same(objective.taskForce, s.GetComponent<ShipAi>().taskforce));
		}

		// The whole enemy fleet at one task force's zone: too weak to stay, it breaks up and its ships go elsewhere.
		Objective weak = handler.objectives.First(o => o.type == Objective.Type.Capture && o.combatStrength > 0);
		Ship[] members = weak.taskForce.GetShips().ToArray();
		foreach (Ship ship in ShipsOf(Human)) ship.transform.position = weak.potentialTarget.transform.position;
		Evaluate(handler);
		// The condition for dissolving: threat times minCombatPercentageForTaskForce exceeds the
		// strength; with threat 10, a percentage of 0.5 and strength 3, 5 > 3.
		Assert.True(weak.threat * AiConfig.instance.minCombatPercentageForTaskForce > weak.combatStrength);
		ForceAllocationCalculator.AssignTaskForce(handler);
		// After the next allocation the task force is empty with strength 0, and each of its old
		// ships sits in another task force.
		Assert.Empty(weak.taskForce.GetShips());
		Assert.Equal(0, weak.combatStrength);
		Assert.All(members, s => Assert.NotSame(weak.taskForce, s.GetComponent<ShipAi>().taskforce));
		Assert.All(members, s => Assert.NotNull(s.GetComponent<ShipAi>().taskforce));
	}

	[Fact]
	public void ATaskForcesCentreIsItsShipsPositionsWeightedByThreat()
	{
		StartEasyMatch();
		Ship frigate = ShipOf(Human, Ship.Class.Frigate);
		Ship cruiser = ShipOf(Human, Ship.Class.Cruiser);
		// Built on the handler's first objective but filled with human ships; while empty, its
		// centre is the handler's centre of operations.
		var taskforce = new Taskforce(AiHandler, AiHandler.objectives[0]);
		Assert.Equal(AiHandler.GetCenterOfOperations(), taskforce.GetCenter());
		frigate.transform.position = new Vector3(0, 0, 0);
		cruiser.transform.position = new Vector3(3, 0, 0);
		taskforce.AddShip(frigate);
		taskforce.AddShip(cruiser);
		// Strength 3, and 2 once the frigate leaves, give threats of 1 for the frigate and 2 for
		// the cruiser; weighted by threat the centre's x is (0·1 + 3·2) / 3 = 2.
		Assert.Equal(3f, taskforce.combatStrength);
		Assert.Equal(2f, taskforce.GetCenter().x, 3);
		taskforce.RemoveShip(frigate);
		Assert.Equal(2f, taskforce.combatStrength);
		// Removal also clears the ship's own taskforce reference.
		Assert.Null(frigate.GetComponent<ShipAi>().taskforce);
	}
}

public class AiMapTests : AiTest
{
	[Fact]
	public void TheThreatMapReadsTheCellThatHoldsThePoint()
	{
		StartEasyMatch();
		Ship cruiser = ShipOf(Human, Ship.Class.Cruiser);
		// Cells 10 wide: the first column's centre is at -45 and its cell runs from -50 to -40.
		var map = new Heatmap(10, 10, new Bounds(Vector3.zero, new Vector3(100, 100, 0)));
		cruiser.transform.position = new Vector3(-45, -45, 0);
		map.EvaluateThreat(new System.Collections.Generic.List<Ship> { cruiser }, false);
		Assert.Equal(Heatmap.GetThreat(cruiser), map.GetThreatScore(new Vector3(-45, -45, 0)));
		// -40.5 is still in the first cell, which runs to -40, so it reads the cruiser's threat;
		// -15 lies in the fourth column, -20 to -10, which holds no ship and reads 0.
		Assert.Equal(Heatmap.GetThreat(cruiser), map.GetThreatScore(new Vector3(-40.5f, -40.5f, 0)));
		Assert.Equal(0, map.GetThreatScore(new Vector3(-15, -45, 0)));
		// Outside the bounds the edge cells answer.
		Assert.Equal(Heatmap.GetThreat(cruiser), map.GetThreatScore(new Vector3(-70, -70, 0)));
	}

	[Fact]
	public void AnObjectiveSeesTheThreatAtItsTargetOnItsFirstLook()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		CaptureZone zone = ZoneNearest(Human.fleet.mothership.transform.position);
		// A fresh Objective rather than one of the handler's, so the Evaluate below is its first.
		var capture = new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), handler, zone.gameObject);
		ShipOf(Human, Ship.Class.Cruiser).transform.position = zone.transform.position;
		handler.blackboard.UpdateBoard();
		capture.Evaluate();
		// Its threat equals the blackboard's reading at the zone centre and is at least the
		// cruiser's own threat.
		Assert.Equal(handler.blackboard.EvaluateTargetThreat(zone.transform.position), capture.threat);
		Assert.True(capture.threat >= Heatmap.GetThreat(ShipOf(Human, Ship.Class.Cruiser)));
	}

	[Fact]
	public void AnObjectivesMapFallsToNothingBeyondItsRange()
	{
		StartEasyMatch();
		// Cells 4 wide, one centred on the target: the square's corner cells lie 22 units out.
		var map = new Heatmap(25, 25, new Bounds(Vector3.zero, new Vector3(100, 100, 0)));
		// A bare GameObject sits at the origin, the centre of the map's middle cell.
		var objective = new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Capture), AiHandler, new GameObject("Target"));
		// A score of 1 makes the target's own cell read exactly 1.
		objective.score = 1;
		map.EvaluateObjectives(new System.Collections.Generic.List<Objective> { objective });
		Assert.Equal(1f, map.GetThreatScore(Vector3.zero));
		// (16, 16) lies 16·√2 ≈ 22.6 units from the target, and its cell reads 0.
		Assert.Equal(0f, map.GetThreatScore(new Vector3(16, 16, 0)));
	}

	[Fact]
	public void AMothershipOutOfCombatScoresNoDefence()
	{
		StartEasyMatch();
		Objective defend = ObjectiveOn(AiHandler, Objective.Type.Defend, Ai.fleet.mothership);
		Evaluate(AiHandler);
		// At the start the mothership is out of combat, and a Defend objective on it then scores
		// 0.
		Assert.True(Ai.fleet.mothership.GetComponent<Ship>().pathfinder.outOfCombat);
		Assert.Equal(0f, defend.score);
	}

	[Fact]
	public void ALocationUnderEnemyGunsScoresBelowAnEquallyNearSafeOne()
	{
		StartEasyMatch();
		FleetAiHandler handler = AiHandler;
		Ship frigate = ShipOf(Ai, Ship.Class.Frigate);
		Evaluate(handler);
		Vector3 target = handler.GetCenterOfOperations();
		// Two points 5 units either side of the target, equally near it, so only threat can set
		// their scores apart.
		Vector3 left = target + new Vector3(-5, 0, 0), right = target + new Vector3(5, 0, 0);
		float before = LocationFinder.EvaluateLocation(frigate, left, target, 5, handler.blackboard, 1, 0);
		// Equal to 3 decimal places while no enemy is near either point.
		Assert.Equal(before, LocationFinder.EvaluateLocation(frigate, right, target, 5, handler.blackboard, 1, 0), 3);
		ShipOf(Human, Ship.Class.Cruiser).transform.position = left;
		// The board is updated after the cruiser moves so that EvaluateLocation reads a map that
		// includes it.
		handler.blackboard.UpdateBoard();
		Assert.True(LocationFinder.EvaluateLocation(frigate, left, target, 5, handler.blackboard, 1, 0) < LocationFinder.EvaluateLocation(frigate, right, target, 5, handler.blackboard, 1, 0));
	}
}
