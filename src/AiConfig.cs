using UnityEngine;

/// <summary>
/// Tuning of the battle AI: difficulties, the ships' behaviour rigs, objective weights, and the
/// weights and curves the fleet and ship AI score positions and targets with.
/// </summary>
public class AiConfig : MonoBehaviour {
	public static AiConfig instance;

	public AiDifficulty[] aiDifficulty;
	/// <summary>
	/// Behaviour rigs by ShipAi.ShipRole: Tank, Scout, Artillery, Support.
	/// </summary>
	public GameObject[] shipAiPrefabs;
	public ObjectiveWeight[] objectiveWeights;

	public int maxObjectives;
	public int numPathfindingTries;
	public float playerAiShipManageRate;
	public float shipAiRefreshRate;
	public float minMoveRangeToMove;
	public float moveInertia;
	public float ignoreClosestCapturePercent;
	public float mothershipObjectiveRange;
	public float mothershipObjectiveScoreThreshold;
	public float heatmapMinShipThreatRange;
	public float minForDefenseThreat;
	public float retreatRange;

	public float minCombatPercentageForTaskForce;
	public float retreatPercentageForTaskForce;
	public float newCombatRoleBonus;
	public float alreadyInTaskForceBonus;
	public AnimationCurve overAssignmentCurve;
	public AnimationCurve taskAssignmentDistanceWeight;
	public AnimationCurve scoreForTaskforceDistance;

	public float distanceWeight;
	public float centerDistanceWeight;
	public float asteroidWeight;
	public float hostileTerrainWeight;
	public float beneficalTerrainWeight;
	public float enemyThreatEvasionWeight;
	public float friendlyThreatEvasionWeight;
	public float enemyThreatSnipeWeight;
	public float friendlyThreatSnipeWeight;
	public float enemyThreatRetreatWeight;
	public float friendlyThreatRetreatWeight;
	public float enemyThreatMothershipWeight;
	public float friendlyThreatMothershipWeight;
	public AnimationCurve scoreForDistanceWeight;
	public AnimationCurve scoreForSnipeWeight;
	public AnimationCurve scoreForRetreatWeight;
	public AnimationCurve scoreForEngagementDistance;
	public AnimationCurve bonusFromThreatForCapture;
	public AnimationCurve bonusFromEnemyMothershipProximity;

	public float frigatePowerUtility;
	public float cruiserPowerUtility;
	public float capitalPowerUtility;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// The weights for that objective type; one of plain weight when none is set.
	/// </summary>
	public ObjectiveWeight GetObjectiveWeights(Objective.Type type) {
		for (int i = 0; i < objectiveWeights.Length; i++) {
			if (objectiveWeights[i].type == type) {
				return objectiveWeights[i];
			}
		}
		Debug.LogError("no objective weights for " + type);
		ObjectiveWeight fallback = new ObjectiveWeight();
		fallback.type = type;
		return fallback;
	}
}
