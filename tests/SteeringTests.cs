using System.Linq;
using UnityEngine;
using Xunit;

public class SteeringTests : EngineTest
{
	public SteeringTests() { Host.LoadScene("Steering"); }

	[Fact]
	public void SeekArrivesAndPursuerClosesWhileWandererMoves()
	{
		float gap = Vector3.Distance(At("Pursuer"), At("Quarry"));
		Vector3 wanderStart = At("Wanderer");
		Host.Run(8);
		Assert.True(Vector3.Distance(At("Seeker"), At("SeekTarget")) < 0.3f);
		Assert.True(Find("Seeker").GetComponent<AISteering_Vehicle>().velocity.magnitude < 0.2f);
		Assert.True(Vector3.Distance(At("Pursuer"), At("Quarry")) < gap / 2);
		Assert.True(Vector3.Distance(At("Wanderer"), wanderStart) > 0.5f);
	}

	[Fact]
	public void PathFollowingRunsOneWayLoopAndReturn()
	{
		Host.Run(8);
		Assert.True(Vector3.Distance(At("PathFollower"), new Vector3(-4, 0, 0)) < 0.5f);
		Assert.True(Find("PathFollower").GetComponent<AISteering_PathFollow>().FinishedMove());

		var path = Find("Path").GetComponent<AISteering_Path>();
		path.pathType = PathTypes.Loop;
		Assert.Equal(0, path.GetNextPathNode(2, 1));
		path.pathType = PathTypes.Return;
		var follow = Find("PathFollower").GetComponent<AISteering_PathFollow>();
		follow.SetNewPath(path);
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
		Assert.Contains(boids, b => b.GetComponent<AISteering_Vision>().Neighbours.Count > 0);
		Assert.DoesNotContain(boids, b => b.GetComponent<AISteering_Vision>().Neighbours.Any(n => n.gameObject.name.StartsWith("Boid") == false));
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
			Assert.True(Vector3.Distance(member.transform.position, formation.GetFormationPoint(member.formationIndex)) < 0.5f);
			Assert.True(Vector3.Distance(At("SlotFollower" + (i + 1)), At("FormationObject/Slot" + (i + 1))) < 0.3f);
		}
		Vector3 leader = At("Leader");
		Vector3 follower = At("LeaderFollower");
		Assert.True(follower.x < leader.x);
		Assert.True(Vector3.Distance(follower, leader) < 2.5f);
	}

	[Fact]
	public void ContainmentAndTetherHoldTheirVehicles()
	{
		float furthestOut = 0, furthestFromTether = 0;
		for (int i = 0; i < 1200; i++)
		{
			Host.Frame();
			Vector3 c = At("Contained") - new Vector3(9, -5, 0);
			furthestOut = Mathf.Max(furthestOut, Mathf.Abs(c.x), Mathf.Abs(c.y));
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
		for (int i = 1; i <= 3; i++)
			for (int j = i + 1; j <= 3; j++)
				Assert.InRange(Vector3.Distance(At("GroupMember" + i), At("GroupMember" + j)), 0.3f, 2f);
		Assert.True(Vector3.Distance(At("FormationLeader"), At("FormationTarget")) < 0.1f);
		Assert.True(Vector3.Distance(At("Leader"), At("LeaderTarget")) < 0.1f);
		Assert.True(Find("Leader").GetComponent<AISteering_Vehicle>().velocity.magnitude < 0.05f);
	}
}
