using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paths over the campaign map, where two nodes are linked when they lie within a hop distance,
/// and the AI's choice of where a fleet should go.
/// </summary>
public static class CampaignPathfinding
{
	/// <summary>
	/// Fewest-hop path from start to end, both included; each hop is at most hopDistance long.
	/// Empty when the nodes are not linked.
	/// </summary>
	public static List<MapNode> FindPath(MapNode start, MapNode end, float hopDistance)
	{
		List<MapNode> path = new List<MapNode>();
		if (start == null || end == null)
			return path;

		List<MapNode> nodes = CampaignMapManager.instance.mapNodes;
		Dictionary<MapNode, MapNode> cameFrom = new Dictionary<MapNode, MapNode>();
		Queue<MapNode> open = new Queue<MapNode>();
		cameFrom.Add(start, null);
		open.Enqueue(start);
		while (open.Count > 0)
		{
			MapNode current = open.Dequeue();
			if (current == end)
			{
				for (MapNode step = end; step != null; step = cameFrom[step])
					path.Insert(0, step);
				return path;
			}
			for (int i = 0; i < nodes.Count; i++)
			{
				if (nodes[i] == null || cameFrom.ContainsKey(nodes[i]))
					continue;
				if (Vector3.Distance(nodes[i].position, current.position) <= hopDistance)
				{
					cameFrom.Add(nodes[i], current);
					open.Enqueue(nodes[i]);
				}
			}
		}
		return path;
	}

	/// <summary>
	/// The fleet's path to its AI target in hops of its move range, starting at its current node.
	/// Null when there is no target or no way there.
	/// </summary>
	public static List<MapNode> FindPath(CampaignFleet fleet, CampaignFleetAi fleetAi)
	{
		if (fleetAi.target == null || fleet.currentNode == null)
			return null;
		List<MapNode> path = FindPath(fleet.currentNode, fleetAi.target, fleet.speed);
		if (path.Count < 2)
			return null;
		return path;
	}

	/// <summary>
	/// The nearest owned node (in hops) where the fleet can be repaired; failing that the nearest
	/// owned node, or the fleet's own node when nothing owned is reachable.
	/// </summary>
	public static MapNode FindIdealRetreatLocation(CampaignFleet fleet, List<MapNode> ownedNodes)
	{
		if (CampaignOrder.CanRepair(fleet.currentNode) && fleet.currentNode.owner == fleet.race)
			return fleet.currentNode;

		MapNode bestRepair = null;
		int bestRepairHops = int.MaxValue;
		MapNode bestOwned = null;
		int bestOwnedHops = int.MaxValue;
		for (int i = 0; i < ownedNodes.Count; i++)
		{
			List<MapNode> path = FindPath(fleet.currentNode, ownedNodes[i], fleet.speed);
			if (path.Count == 0)
				continue;
			if (CampaignOrder.CanRepair(ownedNodes[i]) && path.Count < bestRepairHops)
			{
				bestRepair = ownedNodes[i];
				bestRepairHops = path.Count;
			}
			if (path.Count < bestOwnedHops)
			{
				bestOwned = ownedNodes[i];
				bestOwnedHops = path.Count;
			}
		}
		if (bestRepair != null)
			return bestRepair;
		if (bestOwned != null)
			return bestOwned;
		return fleet.currentNode;
	}

	/// <summary>
	/// Scores every reachable node the race does not own: neutral or faction owner, useful or empty
	/// terrain and structure, less the distance and strength-difference penalties, with some random
	/// variance. Nodes another fleet of the race already targets are left out while others remain.
	/// Null when there is nothing to attack.
	/// </summary>
	public static MapNode FindIdealAttackLocation(CampaignFleet fleet, List<CampaignFleet> raceFleets)
	{
		CampaignConfig config = CampaignConfig.instance;
		List<MapNode> targeted = new List<MapNode>();
		for (int i = 0; i < raceFleets.Count; i++)
		{
			if (raceFleets[i] == null || raceFleets[i] == fleet)
				continue;
			CampaignFleetAi otherAi = raceFleets[i].GetComponent<CampaignFleetAi>();
			if (otherAi != null && otherAi.target != null)
				targeted.Add(otherAi.target);
		}

		MapNode best = null;
		float bestScore = float.MinValue;
		MapNode bestTargeted = null;
		float bestTargetedScore = float.MinValue;
		List<MapNode> nodes = CampaignMapManager.instance.mapNodes;
		for (int i = 0; i < nodes.Count; i++)
		{
			MapNode node = nodes[i];
			if (node == null || node == fleet.currentNode || node.owner == fleet.race)
				continue;
			if (FindPath(fleet.currentNode, node, fleet.speed).Count == 0)
				continue;

			float score = node.owner == Race.Type.None ? config.neutralAttackScore : config.factionAttackScore;
			score += node.terrain == MapNode.TerrainType.Empty ? config.emptyTerrainAttackScore : config.usefulTerrainAttackScore;
			score += node.type == MapNode.Type.Empty ? config.emptyTypeAttackScore : config.usefulTypeAttackScore;
			score -= config.attackDistancePenalty.Evaluate(Vector3.Distance(fleet.currentNode.position, node.position));
			// Relative strength of what holds the node against the fleet; 0 when they are even
			float difference = (DetermineHeldStrength(node, fleet.race) - fleet.strength) / Mathf.Max(1f, fleet.strength);
			score -= config.strengthDifferencePenalty.Evaluate(difference);
			score += Random.Range(-config.attackScoreVariance, config.attackScoreVariance);

			if (targeted.Contains(node))
			{
				if (score > bestTargetedScore)
				{
					bestTargetedScore = score;
					bestTargeted = node;
				}
			}
			else if (score > bestScore)
			{
				bestScore = score;
				best = node;
			}
		}
		return best != null ? best : bestTargeted;
	}

	static float DetermineHeldStrength(MapNode node, Race.Type race)
	{
		float strength = node.defensiveStrength;
		for (int i = 0; i < node.occupiers.Count; i++)
		{
			if (node.occupiers[i].race != race)
				strength += node.occupiers[i].strength;
		}
		return strength;
	}
}
