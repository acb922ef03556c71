// The battle AI's data: the difficulties, the fleet AI's tuning with its objective weights, and the ships' AI rigs,
// one per role (Tank, Scout, Artillery, Support), each with its RAIN behaviour tree: read the ship's state into
// working memory, then retreat, defend itself, wait for the task force, or act on the task force's objective.
using System;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Representation;
using UnityEngine;

public static partial class GameData
{
	static AiDifficulty[] Difficulties()
	{
		// Start delay, think rate, spawn rate and power use per level: Easy, Normal, Hard, Brutal.
		float[,] values = { { 20, 6, 0.75f, 0.2f }, { 10, 4, 1, 0.4f }, { 5, 3, 1.15f, 0.6f }, { 0, 2, 1.3f, 0.8f } };
		var result = new AiDifficulty[values.GetLength(0)];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = ScriptableObject.CreateInstance<AiDifficulty>();
			result[i].name = AiDifficulty.GetGameDifficultyText(i);
			result[i].startGameDelay = values[i, 0];
			result[i].thinkRate = values[i, 1];
			result[i].spawnRate = values[i, 2];
			result[i].abilityUsageChance = values[i, 3];
		}
		return result;
	}

	/// <summary>The fleet AI's tuning. Curves over a distance take world units; those over a ratio (distance over a
	/// desired range, threat over game size) take the ratio.</summary>
	static void AiTuning(AiConfig ai)
	{
		ai.aiDifficulty = aiDifficulty;
		ai.shipAiPrefabs = shipAiRigs;
		ai.objectiveWeights = new[]
		{
			Weight(Objective.Type.Capture, 1), Weight(Objective.Type.Attack, 1), Weight(Objective.Type.Defend, 0.25f),
			Weight(Objective.Type.Scout, 0.3f), Weight(Objective.Type.AttackFleet, 1), Weight(Objective.Type.MoveTo, 1),
		};
		ai.maxObjectives = 4;
		ai.numPathfindingTries = 10;
		ai.playerAiShipManageRate = 0.1f;
		ai.shipAiRefreshRate = 0.25f;
		ai.minMoveRangeToMove = 3;
		ai.moveInertia = 0.1f;
		ai.ignoreClosestCapturePercent = 0.2f;
		ai.mothershipObjectiveRange = 16;
		ai.mothershipObjectiveScoreThreshold = 1;
		ai.heatmapMinShipThreatRange = 6;
		ai.minForDefenseThreat = 1;
		ai.retreatRange = 8;

		// Task forces: ships spread over the objectives, keep to their force and fill missing roles.
		ai.minCombatPercentageForTaskForce = 0.5f;
		ai.retreatPercentageForTaskForce = 0.4f;
		ai.newCombatRoleBonus = 1.2f;
		ai.alreadyInTaskForceBonus = 1.5f;
		ai.overAssignmentCurve = AnimationCurve.Linear(0, 1, 8, 0.1f);
		ai.taskAssignmentDistanceWeight = AnimationCurve.Linear(0, 1, 80, 0.2f);
		ai.scoreForTaskforceDistance = AnimationCurve.Linear(0, 1, 60, 0);

		// Positions: near the target, away from asteroids and enemy guns, toward friends and dust.
		// Threat maps sum the ships' threats (1 to 4 each), so their weights are small beside the distance scores.
		ai.distanceWeight = 2;
		ai.centerDistanceWeight = 0.5f;
		ai.asteroidWeight = -2;
		ai.hostileTerrainWeight = -1;
		ai.beneficalTerrainWeight = 0.5f;
		ai.enemyThreatEvasionWeight = 0.2f;
		ai.friendlyThreatEvasionWeight = 0.05f;
		ai.enemyThreatSnipeWeight = 0.3f;
		ai.friendlyThreatSnipeWeight = 0.05f;
		ai.enemyThreatRetreatWeight = 1;
		ai.friendlyThreatRetreatWeight = 0.2f;
		ai.enemyThreatMothershipWeight = 0.3f;
		ai.friendlyThreatMothershipWeight = 0.1f;
		// Highest at the desired range from the target; the mothership pays it for the way it moves, so it moves
		// only for a clearly better spot.
		ai.scoreForDistanceWeight = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 1), new Keyframe(2, 0));
		ai.scoreForSnipeWeight = Peak(1);
		ai.scoreForRetreatWeight = AnimationCurve.Linear(0, 0, 1, 1);
		ai.scoreForEngagementDistance = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1), new Keyframe(2, 0));
		ai.bonusFromThreatForCapture = AnimationCurve.Linear(0, 1, 1, 0.2f);
		ai.bonusFromEnemyMothershipProximity = AnimationCurve.Linear(0, 1, 60, 0.2f);

		ai.frigatePowerUtility = 1;
		ai.cruiserPowerUtility = 1.5f;
		ai.capitalPowerUtility = 2;
	}

	/// <summary>An objective type's weight, falling to 0.3 over 80 units from the centre of operations.</summary>
	static ObjectiveWeight Weight(Objective.Type type, float weight)
	{
		return new ObjectiveWeight { type = type, weight = weight, distanceWeight = AnimationCurve.Linear(0, 1, 80, 0.3f) };
	}

	/// <summary>The AI rigs by ShipAi.ShipRole.</summary>
	static GameObject[] Rigs()
	{
		BTNode[] trees = { TankTree(), ScoutTree(), ArtilleryTree(), SupportTree() };
		var rigs = new GameObject[trees.Length];
		for (int i = 0; i < rigs.Length; i++)
		{
			var role = (ShipAi.ShipRole)i;
			var rig = new GameObject(role + "Mind").AddComponent<AIRig>();
			rig.AI.BehaviorTree = BTAsset.Create(role + "Tree", trees[i]);
			rigs[i] = rig.gameObject;
		}
		return rigs;
	}

	/// <summary>The front line: holds on until clearly outgunned, takes any fight near it, closes in on the objective.</summary>
	static BTNode TankTree()
	{
		return ShipTree(
			When(m => Losing(m, 2), new BTAction(new Retreat())),
			DefendSelf(0.3f),
			When(m => !m.GetItem<bool>("taskForceReady"), WaitAtGatherPoint()),
			OnObjective(Engage),
			Reposition());
	}

	/// <summary>Looks for the enemy: scouts when that is the objective, fights only what it sees, leaves losing fights.</summary>
	static BTNode ScoutTree()
	{
		return ShipTree(
			When(m => Losing(m, 1), new BTAction(new Retreat())),
			When(m => ObjectiveIs(m, Objective.Type.Scout), Scout()),
			When(m => !m.GetItem<bool>("taskForceReady"), WaitAtGatherPoint()),
			OnObjective(EngageVisible),
			Reposition());
	}

	/// <summary>Keeps its distance: fires from a snipe spot off the objective while enemies hold it.</summary>
	static BTNode ArtilleryTree()
	{
		return ShipTree(
			When(m => Losing(m, 1), new BTAction(new Retreat())),
			DefendSelf(0.8f),
			When(m => !m.GetItem<bool>("taskForceReady"), WaitAtGatherPoint()),
			OnObjective(Snipe),
			Reposition());
	}

	/// <summary>Stays with its task force and heals the most damaged ship in it; alone, it acts on the objective.</summary>
	static BTNode SupportTree()
	{
		return ShipTree(
			When(m => Losing(m, 1), new BTAction(new Retreat())),
			new BTAction(new HealTaskforce()),
			DefendSelf(0.8f),
			OnObjective(Engage),
			Reposition());
	}

	/// <summary>The ship's state into working memory, then the first of the choices that acts.</summary>
	static BTNode ShipTree(params BTNode[] choices)
	{
		var variables = new DetermineShipVariables
		{
			taskForceReady = Expression.Variable("taskForceReady"),
			enemyThreat = Expression.Variable("enemyThreat"),
			friendlyThreat = Expression.Variable("friendlyThreat"),
			enemyTargetThreat = Expression.Variable("enemyTargetThreat"),
			friendlyTargetThreat = Expression.Variable("friendlyTargetThreat"),
			taskforceTarget = Expression.Variable("taskforceTarget"),
			objectiveType = Expression.Variable("objectiveType"),
			unitStrength = Expression.Variable("unitStrength"),
			inCombat = Expression.Variable("inCombat"),
			shieldOnline = Expression.Variable("shieldOnline"),
		};
		return new BTSequence(new BTAction(variables), new BTSelector(choices));
	}

	/// <summary>What the task force's objective asks: take a zone (or fight or patrol there once it is ours), attack,
	/// defend, scout, hunt the enemy fleet, or go to a point.</summary>
	static BTNode OnObjective(Func<BTNode> fight)
	{
		return new BTSelector(
			When(m => ObjectiveIs(m, Objective.Type.Capture), new BTSelector(new BTAction(new AttemptCapture()), fight(), Patrol())),
			When(m => ObjectiveIs(m, Objective.Type.Attack), new BTAction(new AttackBehaviour())),
			When(m => ObjectiveIs(m, Objective.Type.Defend), new BTSelector(fight(), Patrol())),
			When(m => ObjectiveIs(m, Objective.Type.Scout), Scout()),
			When(m => ObjectiveIs(m, Objective.Type.AttackFleet), EngageVisible()),
			When(m => ObjectiveIs(m, Objective.Type.MoveTo), Patrol()));
	}

	/// <summary>In a fight, shields down, and the enemy's threat where the ship is above the friendly threat times the margin.</summary>
	static bool Losing(WorkingMemory m, float margin)
	{
		return m.GetItem<bool>("inCombat") && !m.GetItem<bool>("shieldOnline") && m.GetItem<float>("enemyThreat") > m.GetItem<float>("friendlyThreat") * margin;
	}

	static bool ObjectiveIs(WorkingMemory m, Objective.Type type)
	{
		return m.GetItem<int>("objectiveType") == (int)type;
	}

	static BTNode When(Func<WorkingMemory, bool> condition, BTNode child)
	{
		return new BTConstraint(condition, child);
	}

	static BTNode DefendSelf(float preference)
	{
		return new BTAction(new DefendSelf { engagementRange = Expression.Constant(8f), engagementPreference = Expression.Constant(preference) });
	}

	static BTNode WaitAtGatherPoint()
	{
		return new BTAction(new WaitAtGatherPoint { waitRange = Expression.Constant(6f) });
	}

	static BTNode Engage()
	{
		return new BTAction(new EngageNearestBehaviour { engagementRange = Expression.Constant(8f) });
	}

	static BTNode EngageVisible()
	{
		return new BTAction(new EngageNearestVisible { engagementRange = Expression.Constant(10f) });
	}

	/// <summary>Fires from range while enemies are at the objective.</summary>
	static BTNode Snipe()
	{
		return When(m => m.GetItem<float>("enemyTargetThreat") > 0, new BTAction(new FindSnipeSpot { desiredRange = Expression.Constant(0.8f) }));
	}

	static BTNode Scout()
	{
		return new BTAction(new FindScoutingLocation { desiredRange = Expression.Constant(0.8f) });
	}

	static BTNode Patrol()
	{
		return new BTAction(new PatrolAtObjective { patrolRange = Expression.Constant(5f) });
	}

	static BTNode Reposition()
	{
		return new BTAction(new RepositionBehaviour { enemyWeightValue = Expression.Constant(0.3f), friendlyWeightValue = Expression.Constant(0.05f) });
	}
}
