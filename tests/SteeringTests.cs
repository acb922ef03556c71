/*
 * Runs the steering components of the Steering scene, plus vehicles built in code, and checks
 * where they end up. Each test reloads the scene, advances time with Host.Run for a span of
 * seconds or Host.Frame for a single step, and then asserts positions, velocities, neighbour lists
 * or formation membership. Some loops track a minimum or maximum over every frame, so a single
 * stray moment fails the test even if the end state looks right. The static helpers at the end
 * build bare points, plain vehicles and vehicles that seek home, so tests can add their own agents
 * away from the scene's.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SteeringTests : EngineTest
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this load runs before each test.
	/// </summary>
	public SteeringTests() { Host.LoadScene("Steering"); }

	[Fact]
	public void SeekArrivesAndPursuerClosesWhileWandererMoves()
	{
		// The starting gap is kept so the pursuer can later be held to under half of it.
		float gap = Vector3.Distance(At("Pursuer"), At("Quarry"));
		Vector3 wanderStart = At("Wanderer");
		Host.Run(8);
		Assert.True(Vector3.Distance(At("Seeker"), At("SeekTarget")) < 0.3f);
		// Arrival means ending within 0.3 of the target and nearly still, not just passing through
		// it.
		Assert.True(Find("Seeker").GetComponent<AISteering_Vehicle>().velocity.magnitude < 0.2f);
		Assert.True(Vector3.Distance(At("Pursuer"), At("Quarry")) < gap / 2);
		// Only the distance drifted is checked, not the direction.
		Assert.True(Vector3.Distance(At("Wanderer"), wanderStart) > 0.5f);
	}

	[Fact]
	public void PathFollowingRunsOneWayLoopAndReturn()
	{
		Host.Run(8);
		Assert.True(Vector3.Distance(At("PathFollower"), new Vector3(-4, 0, 0)) < 0.5f);
		// After 8 s the one-way follower must rest near (-4,0,0) and report that its move is
		// finished.
		Assert.True(Find("PathFollower").GetComponent<AISteering_PathFollow>().FinishedMove());

		var path = Find("Path").GetComponent<AISteering_Path>();
		path.pathType = PathTypes.Loop;
		// Under Loop, the call with node 2 must give 0, so the loop wraps from node 2 back to the
		// start.
		Assert.Equal(0, path.GetNextPathNode(2, 1));
		path.pathType = PathTypes.Return;
		var follow = Find("PathFollower").GetComponent<AISteering_PathFollow>();
		// The path is handed to the follower again after the type change, so it now follows the
		// path under Return.
		follow.SetNewPath(path);
		// lowest is only recorded once node 2 has been reached, so a result of 0 proves the
		// follower came back down to the first node afterwards.
		int lowest = int.MaxValue, visitsOfLast = 0;
		for (int i = 0; i < 900; i++)
		{
			Host.Frame();
			if (follow.currentNode == 2) visitsOfLast++;
			if (visitsOfLast > 0) lowest = Mathf.Min(lowest, follow.currentNode);
		}
		Assert.True(visitsOfLast > 0);
		Assert.Equal(0, lowest);
	}

	[Fact]
	public void FlockSeesItsNeighboursAndKeepsApart()
	{
		Host.Run(6);
		var boids = Enumerable.Range(1, 4).Select(i => Find("Boid" + i)).ToArray();
		// At least one boid must see a neighbour, and no boid's list may hold anything whose name
		// does not start with Boid.
		Assert.Contains(boids, b => b.GetComponent<AISteering_Vision>().Neighbours.Count > 0);
		Assert.DoesNotContain(boids, b => b.GetComponent<AISteering_Vision>().Neighbours.Any(n => n.gameObject.name.StartsWith("Boid") == false));
		// j starts after i, so each of the six pairs is checked once; every pair must stay more
		// than 0.2 apart.
		for (int i = 0; i < 4; i++)
			for (int j = i + 1; j < 4; j++)
				Assert.True(Vector3.Distance(boids[i].transform.position, boids[j].transform.position) > 0.2f);
	}

	[Fact]
	public void FormationsAndFollowLeaderKeepTheirPlaces()
	{
		Host.Run(5);
		var formation = Find("FormationLeader").GetComponent<AISteering_DynamicFormation>();
		Assert.Equal(3, formation.formationFollowers.Count);
		for (int i = 0; i < 3; i++)
		{
			var member = Find("FormationFollower" + (i + 1)).GetComponent<AISteering_FollowDynamicFormation>();
			// Each dynamic member must be within 0.5 of the point its formationIndex maps to, and
			// each slot follower within 0.3 of the FormationObject child Slot with the same
			// number.
			Assert.True(Vector3.Distance(member.transform.position, formation.GetFormationPoint(member.formationIndex)) < 0.5f);
			Assert.True(Vector3.Distance(At("SlotFollower" + (i + 1)), At("FormationObject/Slot" + (i + 1))) < 0.3f);
		}
		Vector3 leader = At("Leader");
		Vector3 follower = At("LeaderFollower");
		// The follower must sit on the leader's smaller-x side while staying within 2.5 of it.
		Assert.True(follower.x < leader.x);
		Assert.True(Vector3.Distance(follower, leader) < 2.5f);
	}

	[Fact]
	public void ContainmentAndTetherHoldTheirVehicles()
	{
		// Maxima are taken over all 1200 frames, so a vehicle that strays and comes back still
		// fails.
		float furthestOut = 0, furthestFromTether = 0;
		for (int i = 0; i < 1200; i++)
		{
			Host.Frame();
			Vector3 c = At("Contained") - new Vector3(9, -5, 0);
			// Taking the larger of |x| and |y| measures a square: the vehicle must stay inside a
			// square of half-side 3 centred on (9,-5,0).
			furthestOut = Mathf.Max(furthestOut, Mathf.Abs(c.x), Mathf.Abs(c.y));
			// The tether is measured as plain distance, which makes a circle of radius 2.5 around
			// (9,-10,0).
			furthestFromTether = Mathf.Max(furthestFromTether, Vector3.Distance(At("Tethered"), new Vector3(9, -10, 0)));
		}
		Assert.True(furthestOut < 3f);
		Assert.True(furthestFromTether < 2.5f);
	}

	[Fact]
	public void AvoiderSteersAroundTheObstacle()
	{
		float closest = float.MaxValue;
		for (int i = 0; i < 1200; i++)
		{
			Host.Frame();
			closest = Mathf.Min(closest, Vector3.Distance(At("Avoider"), At("Obstacle")));
		}
		Assert.True(closest > 0.5f);
		// Ending beyond x = 7 shows the avoider went around the obstacle rather than stopping
		// short of it.
		Assert.True(At("Avoider").x > 7f);
	}

	[Fact]
	public void GroupHoldsTogetherDodgerGivesWayAndLeadersRest()
	{
		float closest = float.MaxValue;
		for (int i = 0; i < 960; i++)
		{
			Host.Frame();
			closest = Mathf.Min(closest, Vector3.Distance(At("Dodger"), At("Orbit/Mover")));
		}
		// The mover crossed the dodger's place at 9 s.
		Assert.True(closest > 0.3f);
		// Each of the three pairs must be 0.3 to 2 apart: together, but not overlapping.
		for (int i = 1; i <= 3; i++)
			for (int j = i + 1; j <= 3; j++)
				Assert.InRange(Vector3.Distance(At("GroupMember" + i), At("GroupMember" + j)), 0.3f, 2f);
		Assert.True(Vector3.Distance(At("FormationLeader"), At("FormationTarget")) < 0.1f);
		Assert.True(Vector3.Distance(At("Leader"), At("LeaderTarget")) < 0.1f);
		// The plain leader must not only be at its target but almost stopped there.
		Assert.True(Find("Leader").GetComponent<AISteering_Vehicle>().velocity.magnitude < 0.05f);
	}

	[Fact]
	public void FormationsTakeEarlyFollowersAndFreeTheSlotsOfThoseWhoLeave()
	{
		AISteering_FormationObject late = null;
		AISteering_DynamicFormation other = null;
		Host.Build(() =>
		{
			// Each follower starts before the formation it joins.
			var early = Vehicle("EarlyMember", 20, 27).gameObject;
			early.AddComponent<AISteering_FollowDynamicFormation>();
			// The chained assignment sets JoinDynamicFormation.leader and also keeps the new
			// formation in other for the asserts below.
			early.AddComponent<JoinDynamicFormation>().leader = other = Vehicle("OtherLeader", 20, 25).gameObject.AddComponent<AISteering_DynamicFormation>();
			Vehicle("EarlyFollower", 20, 20).gameObject.AddComponent<AISteering_FollowFormationObject>().formation =
				late = new GameObject("LateFormation").AddComponent<AISteering_FormationObject>();
			new GameObject("LateSlot").transform.SetParent(late.transform, false);
			late.transform.position = new Vector3(22, 20, 0);
		});
		Host.Run(3);
		Assert.True(Vector3.Distance(At("EarlyFollower"), At("LateFormation/LateSlot")) < 0.3f);

		var formation = Find("FormationLeader").GetComponent<AISteering_DynamicFormation>();
		var members = Enumerable.Range(1, 3).Select(i => Find("FormationFollower" + i).GetComponent<AISteering_FollowDynamicFormation>()).ToArray();
		members[0].SetFormationLeader(other);
		// One switch passes the component and the other the GameObject, so both overloads have to
		// move a member.
		members[1].SetFormationLeader(other.gameObject);
		Assert.Equal(new[] { members[2] }, formation.formationFollowers);
		Assert.Equal(3, other.formationFollowers.Count);
		// Alone in the old formation, members[2] drops to index 0. In other, the two newcomers
		// come after EarlyMember and take 1 and 2 in the order they joined.
		Assert.Equal(new[] { 0, 1, 2 }, new[] { members[2].formationIndex, members[0].formationIndex, members[1].formationIndex });
		members[2].LeaveFormation();
		// Leaving and then running one more second has to go through without error; nothing else
		// is asserted.
		Host.Run(1);
	}

	[Fact]
	public void VisionSeesWhereTheAgentFacesAndVehiclesMoveAtTheirVelocity()
	{
		var watcher = Vehicle("Watcher", 20, 30);
		// A 180° turn about z points the vehicle's +x forward toward -x, where Ahead sits at x =
		// 19, with Behind at x = 21 at its back.
		watcher.transform.rotation = Quaternion.Euler(0, 0, 180);
		foreach (var v in new[] { watcher, Vehicle("Ahead", 19, 30), Vehicle("Behind", 21, 30) })
			v.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
		var vision = watcher.gameObject.AddComponent<AISteering_Vision>();
		// With no steering component, velocity (2,0,0) should carry the Cruiser from x = 20 to
		// about 22 in 1 s.
		Vehicle("Cruiser", 20, 35).velocity = new Vector3(2, 0, 0);
		Host.Run(1);
		Assert.Equal(new[] { "Ahead" }, vision.Neighbours.Select(n => n.gameObject.name));
		Assert.InRange(At("Cruiser").x, 21.9f, 22.1f);
	}

	[Fact]
	public void EvadeAndPursuitStopOutOfRangeAndFleeAlikeAnywhere()
	{
		var evade = Homing("Evader", 30, 0).gameObject.AddComponent<AISteering_Evade>();
		var pursuit = Homing("Chaser", 30, 10).gameObject.AddComponent<AISteering_Pursuit>();
		evade.target = Point("Threat", 31, 0);
		pursuit.target = Point("Prey", 31, 10);
		// The range is 2 and each target starts 1 away, so both behaviours begin inside it.
		evade.infiniteRange = pursuit.infiniteRange = false;
		evade.range = pursuit.range = 2;
		// Two like pairs far apart: a threat moving past on the evader's left.
		var threats = new[] { -20, 20 }.Select(x =>
		{
			var flee = Vehicle("Fleer" + x, x, 20).gameObject.AddComponent<AISteering_Evade>();
			// Both fleers use 2 prediction frames, and each passer starts 1 to its fleer's -x
			// side.
			flee.predictionFrames = 2;
			return flee.target = Point("Passer" + x, x - 1, 20);
		}).ToArray();
		for (int i = 0; i < 60; i++)
		{
			// Both passers make the same moves, 0.05 up per frame, so the two fleers should show
			// identical displacement wherever they stand in the world.
			foreach (Transform t in threats) t.position += new Vector3(0, 0.05f, 0);
			Host.Frame();
		}
		// Displacements from each fleer's start must agree within 0.01.
		Assert.True(Vector3.Distance(At("Fleer-20") - new Vector3(-20, 20, 0), At("Fleer20") - new Vector3(20, 20, 0)) < 0.01f);
		evade.target.position += new Vector3(20, 0, 0);
		// Moved 20 further, the targets are 21 away, beyond range 2, so only each vehicle's home
		// Seek acts on it.
		pursuit.target.position += new Vector3(20, 0, 0);
		Host.Run(6);
		Assert.True(Vector3.Distance(At("Evader"), new Vector3(30, 0, 0)) < 0.3f);
		Assert.True(Vector3.Distance(At("Chaser"), new Vector3(30, 10, 0)) < 0.3f);
	}

	/// <summary>
	/// Creates a bare GameObject at (x,y,0); it serves for targets and as the base of every
	/// vehicle.
	/// </summary>
	static Transform Point(string name, float x, float y)
	{
		var point = new GameObject(name).transform;
		point.position = new Vector3(x, y, 0);
		return point;
	}

	// A vehicle that seeks back to where it starts.
	static AISteering_Vehicle Homing(string name, float x, float y)
	{
		var vehicle = Vehicle(name, x, y);
		var home = vehicle.gameObject.AddComponent<AISteering_Seek>();
		home.target = Point(name + "Home", x, y);
		// Arrival within 1 slows the vehicle near home instead of letting it overshoot.
		home.arrivalBehaviour = true;
		home.arrivalDistance = 1f;
		return vehicle;
	}

	// A vehicle as the Steering scene makes them, away from its agents.
	static AISteering_Vehicle Vehicle(string name, float x, float y)
	{
		var vehicle = Point(name, x, y).gameObject.AddComponent<AISteering_Vehicle>();
		// Forward is +x and right is -y; speed is capped at 2 and every force limit is set to 1.
		vehicle.vehicleForward = new Vector3(1, 0, 0);
		vehicle.vehicleRight = new Vector3(0, -1, 0);
		vehicle.max_velocity = 2f;
		vehicle.max_force = vehicle.max_Thrust = vehicle.max_TurningForce = vehicle.max_BrakingForce = 1f;
		return vehicle;
	}
}
