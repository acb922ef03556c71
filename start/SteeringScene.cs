// The Steering scene: the AISteering library's short example, a few vehicles each steered by one of its behaviours
// or groups, with the inspector values each needs.
using UnityEngine;

public static class SteeringScene
{
	public static void Build()
	{
		var seekTarget = Marker("SeekTarget", -4, 6);
		var seeker = Vehicle("Seeker", -9, 6);
		var seek = seeker.AddComponent<AISteering_Seek>();
		seek.target = seekTarget.transform;
		// The seeker starts at x -9, 5 units short of its target at x -4, so it closes 4 units
		// before it comes within the 1-unit arrival distance.
		seek.arrivalBehaviour = true;
		seek.arrivalDistance = 1f;

		var quarry = Vehicle("Quarry", 2, 6, 1f);
		// Pursuer and quarry name each other as targets with the same 0.05 prediction; the
		// quarry's velocity cap is 1, against the pursuer's default of 2.
		var pursuer = Vehicle("Pursuer", -1, 3);
		var pursuit = pursuer.AddComponent<AISteering_Pursuit>();
		pursuit.target = quarry.transform;
		pursuit.predictionFrames = 0.05f;
		var evade = quarry.AddComponent<AISteering_Evade>();
		evade.target = pursuer.transform;
		evade.predictionFrames = 0.05f;

		var wander = Vehicle("Wanderer", 9, 6).AddComponent<AISteering_Wander>();
		wander.maxWanderAmount = 0.5f;
		wander.wanderChangeAmount = 0.1f;

		var path = new GameObject("Path").AddComponent<AISteering_Path>();
		// The three nodes lie in the z 0 plane like every object here and form a dip: from (-8, 0)
		// down to (-6, -2) and back up to (-4, 0).
		path.pathNodes = new[] { new Vector3(-8, 0, 0), new Vector3(-6, -2, 0), new Vector3(-4, 0, 0) };
		path.pathRadius = 0.3f;
		path.pathType = PathTypes.OneWay;
		// The follower starts at (-10, 1), about 2.2 units from the first node, and its arrival
		// distance is half the seeker's.
		var follow = Vehicle("PathFollower", -10, 1).AddComponent<AISteering_PathFollow>();
		follow.path = path;
		follow.arrivalBehaviour = true;
		follow.arrivalDistance = 0.5f;
		path.gameObject.AddComponent<LineDrawer>().path.AddRange(path.pathNodes);

		// The four boids start within about 1.6 units of each other, and their names run from
		// Boid1 to Boid4 because of i + 1.
		var flock = new[] { new Vector2(2, 0), new Vector2(2.7f, 0.2f), new Vector2(2.1f, 0.9f), new Vector2(3.2f, 1.1f) };
		for (int i = 0; i < flock.Length; i++)
		{
			var boid = Vehicle("Boid" + (i + 1), flock[i].x, flock[i].y);
			boid.AddComponent<CircleCollider2D>().radius = 0.2f;
			boid.AddComponent<AISteering_Vision>();
			boid.AddComponent<AISteering_Flocking>();
		}

		var leader = Vehicle("FormationLeader", -9, -5, 1f);
		// The leader seeks a marker 6 units to its right and has arrival turned on through Arrive.
		leader.AddComponent<AISteering_Seek>().target = Marker("FormationTarget", -3, -5).transform;
		Arrive(leader);
		var formation = leader.AddComponent<AISteering_DynamicFormation>();
		formation.formationType = AISteering_DynamicFormation.FormationTypes.Line;
		formation.rowSize = 1;
		// localOffset points 1.5 units along -x, the opposite of the forward that Vehicle gives
		// every vehicle.
		formation.localOffset = new Vector3(-1.5f, 0, 0);
		for (int i = 0; i < 3; i++)
		{
			// The followers start at x -10, -11 and -12 on y -7, two units below the leader's row.
			var member = Vehicle("FormationFollower" + (i + 1), -10 - i, -7);
			member.AddComponent<AISteering_FollowDynamicFormation>();
			// Joining is left to JoinDynamicFormation.Start, which needs the
			// AISteering_FollowDynamicFormation added on the line before.
			member.AddComponent<JoinDynamicFormation>().leader = formation;
		}

		var slots = new GameObject("FormationObject").AddComponent<AISteering_FormationObject>();
		slots.transform.position = new Vector3(2, -5, 0);
		for (int i = 0; i < 3; i++)
		{
			var slot = new GameObject("Slot" + (i + 1));
			slot.transform.SetParent(slots.transform, false);
			// Each slot is parented with worldPositionStays false and then given local x -1, 0 or
			// 1, so around the object at (2, -5) the slots land at world x 1, 2 and 3.
			slot.transform.localPosition = new Vector3(i - 1, 0, 0);
		}
		// Each slot follower starts at x 1, 2 or 3 on y -9, 4 units straight below a slot, and all
		// of them get the same formation object.
		for (int i = 0; i < 3; i++)
			Vehicle("SlotFollower" + (i + 1), 1 + i, -9).AddComponent<AISteering_FollowFormationObject>().formation = slots;

		var followed = Vehicle("Leader", -9, -11, 1f);
		followed.AddComponent<AISteering_Seek>().target = Marker("LeaderTarget", -3, -11).transform;
		Arrive(followed);
		// The follower starts 3 units behind the leader, at x -12, and keeps a follow distance of
		// 1.
		var follower = Vehicle("LeaderFollower", -12, -11).AddComponent<AISteering_FollowLeader>();
		follower.leader = followed;
		follower.followDistance = 1f;
		follower.evadeAhead = 0.5f;
		follower.slowingDistance = 1f;

		var area = new GameObject("ContainmentArea").AddComponent<AISteering_ContainmentArea>();
		area.transform.position = new Vector3(9, -5, 0);
		// The corners are local to the area's transform, so with the area at (9, -5) the box spans
		// x 7 to 11, y -7 to -3 and z -1 to 1.
		area.localSpace_bottom_left_back = new Vector3(-2, -2, -1);
		area.localSpace_top_right_front = new Vector3(2, 2, 1);
		// The contained vehicle starts at the box centre, 2 units from each side in x and y.
		var contained = Vehicle("Contained", 9, -5);
		var drift = contained.AddComponent<AISteering_Wander>();
		drift.maxWanderAmount = 0.5f;
		drift.wanderChangeAmount = 0.1f;
		var containment = contained.AddComponent<AISteering_Containment>();
		containment.area = area;
		containment.containmentForce = 1f;
		containment.predictionTime = 0.5f;

		var tethered = Vehicle("Tethered", 9, -10);
		var roam = tethered.AddComponent<AISteering_Wander>();
		roam.maxWanderAmount = 0.5f;
		roam.wanderChangeAmount = 0.1f;
		var tether = tethered.AddComponent<AISteering_TetherToPoint>();
		// The tether point equals the vehicle's start, so it begins at the centre of its 1-unit
		// radius.
		tether.tetherPoint = new Vector3(9, -10, 0);
		tether.allowedRadius = 1f;

		var obstacle = Marker("Obstacle", 6, 1);
		// The obstacle's layer takes a layer index, while the avoider's layer field below takes a
		// mask from GetMask; both name Terrain and must be changed together.
		obstacle.layer = LayerMask.NameToLayer("Terrain");
		obstacle.AddComponent<CircleCollider2D>().radius = 0.5f;
		// The avoider's straight line from (4, 1.1) to (9, 1) drops 0.02 per unit of x, so at x 6
		// it is at y 1.06, only 0.06 from the obstacle's centre and well inside its 0.5 radius.
		var avoider = Vehicle("Avoider", 4, 1.1f);
		avoider.AddComponent<AISteering_Seek>().target = Marker("AvoidTarget", 9, 1).transform;
		var avoid = avoider.AddComponent<AISteering_ObstacleAvoidance>();
		avoid.layer = LayerMask.GetMask("Terrain");
		avoid.agentVisionDistance = 1f;
		avoid.avoidanceForce = 1f;
		avoid.maxAvoidanceForce = 2f;
		avoid.sideFeelerLength = 0.5f;

		// A group kept together by cohesion, apart by separation, and heading alike by alignment.
		var group = new[] { new Vector2(-8, -15), new Vector2(-6.5f, -14.6f), new Vector2(-7.2f, -16.2f) };
		for (int i = 0; i < group.Length; i++)
		{
			// The members start between about 1.4 and 1.8 units apart, all inside their vision
			// distance of 3.
			var member = Vehicle("GroupMember" + (i + 1), group[i].x, group[i].y, 1f);
			member.AddComponent<CircleCollider2D>().radius = 0.2f;
			member.AddComponent<AISteering_Vision>().visionDistance = 3f;
			member.AddComponent<AISteering_Separation>();
			member.AddComponent<AISteering_Cohesion>();
			member.AddComponent<AISteering_Alignment>();
		}

		// A marker circling its centre, and a vehicle that holds its place but gives way to it.
		var orbit = Marker("Orbit", 3, -15);
		var spin = orbit.AddComponent<RotateContinious>();
		// The chained assignment sets minSpeed and maxSpeed both to 20, which leaves no range
		// between them.
		spin.minSpeed = spin.maxSpeed = 20;
		var mover = Marker("Mover", 0, 0);
		mover.transform.SetParent(orbit.transform, false);
		// Mover sits 2 units from Orbit, at world (1, -15); the dodger's home at (5, -15) is 2
		// units on the other side, so half a turn brings the mover onto it.
		mover.transform.localPosition = new Vector3(-2, 0, 0);
		var dodger = Vehicle("Dodger", 5, -15, 1f);
		var home = dodger.AddComponent<AISteering_Seek>();
		home.target = Marker("DodgerHome", 5, -15).transform;
		Arrive(dodger);
		var dodge = dodger.AddComponent<AISteering_Avoid>();
		dodge.target = mover.transform;
		// With infiniteRange off, range 2 applies, the same as the mover's distance from the orbit
		// centre.
		dodge.infiniteRange = false;
		dodge.range = 2f;
	}

	// A seeking leader slows inside a unit of its target and rests there.
	static void Arrive(GameObject vehicle)
	{
		// This must run after the vehicle's AISteering_Seek is added: with none, seek is null and
		// the next line throws; with two, only the first one is changed.
		var seek = vehicle.GetComponent<AISteering_Seek>();
		seek.arrivalBehaviour = true;
		seek.arrivalDistance = 1f;
	}

	/// <summary>
	/// Every object here, vehicle or not, starts as a named object at z 0 that carries a
	/// SpriteRenderer.
	/// </summary>
	static GameObject Marker(string name, float x, float y)
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(name);
		return go;
	}

	static GameObject Vehicle(string name, float x, float y, float maxVelocity = 2f)
	{
		var go = Marker(name, x, y);
		var vehicle = go.AddComponent<AISteering_Vehicle>();
		// Forward is +x and right is -y, a quarter turn clockwise from forward in the xy plane
		// where all these objects lie.
		vehicle.vehicleForward = new Vector3(1, 0, 0);
		vehicle.vehicleRight = new Vector3(0, -1, 0);
		// The velocity cap defaults to 2; the quarry, both seeking leaders, the group members and
		// the dodger pass 1 instead.
		vehicle.max_velocity = maxVelocity;
		vehicle.max_force = vehicle.max_Thrust = vehicle.max_TurningForce = vehicle.max_BrakingForce = 1f;
		return go;
	}
}

/// <summary>Joins its vehicle to a dynamic formation once the formation has started, as a scene script would.</summary>
public class JoinDynamicFormation : MonoBehaviour
{
	public AISteering_DynamicFormation leader;

	void Start()
	{
		// GetComponent here expects an AISteering_FollowDynamicFormation on the same object, and
		// Build adds one just before this component.
		GetComponent<AISteering_FollowDynamicFormation>().SetFormationLeader(leader);
	}
}
