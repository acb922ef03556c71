/*
 * Holds AI tuning values for the campaign and scores what to build on a map node.
 * DeterminePotentialTypes lists the candidates, and CheckBuildScore rates one type.
 * DetermineBestConstructionType and CheckMaxBuildScore then pick the top type or the top score.
 * Base and planet scores reward distance from the nearest fleet-building node, found by a
 * breadth-first search limited to four steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignAiConfig : MonoBehaviour 
{
	public static CampaignAiConfig instance;
	[Range(0f, 1f)] public float buildFleetChance = .7f;
	[Range(0f, 1f)] public float buildBuildingsWhenFleetUnavailableChance = .3f;
	public float fleetScoreMod;
	public float desireForFleets;
	public float desireForResearch;
	public float desireForBuilding;
	public float retreatPercent;
	public float[] scoreForStructure;
	public float[] defenderBonusForAutoresolve;
	public MapNode.Type[] buildableTypes;
	public float[] aiDifficultyEconomyMod;
	public string[] aiDifficultyName;
	public float scoreForBasePerNodeAwayFromProduction;
	public float scoreForMine;
	public float modifierChangeForMine;
	public float scoreForResearch;
	public float modifierChangeForResearch;
	public float scoreForPlanet;
	public float modifierChangeForPlanetIncome;
	public float modifierChangeForPlanetResearch;
	public AnimationCurve distanceFromHomeworldBuildModifier;

	void Awake()
	{
		CampaignAiConfig.instance = this;
	}

	public List<MapNode.Type> DeterminePotentialTypes(MapNode node, CampaignRace race)
	{
		var potentialTypes = new List<MapNode.Type>();
		
		// An empty node may take any legal buildable type; an occupied one can only be upgraded to
		// its own type at the next rank.
		if(node.type == MapNode.Type.Empty)
		{
			for(var i = 0; i < this.buildableTypes.Length; i++)
			{
				if(CampaignOrder.IsLegal(this.buildableTypes[i], node.terrain, node.specialProperty))
				{
					potentialTypes.Add(this.buildableTypes[i]);
				}
			}
		}
		else if(race.research.CanBuildType(node.type, node.rank + 1))
		{
			potentialTypes.Add(node.type);
		}
		return potentialTypes;
	}

	public MapNode.Type DetermineBestConstructionType(MapNode node, CampaignRace race)
	{
		var potentialTypes = this.DeterminePotentialTypes(node, race);
		
		if(potentialTypes.Count == 1)
		{
			return potentialTypes[0];
		}
		else if(potentialTypes.Count > 1)
		{
			// Strict greater-than keeps the first of any tied types.
			var bestType = potentialTypes[0];
			var bestScore = float.MinValue;
			
			for(var i = 0; i < potentialTypes.Count; i++)
			{
				var potentialScore = this.CheckBuildScore(node, race, potentialTypes[i]);
				
				if(potentialScore > bestScore)
				{
					bestScore = potentialScore;
					bestType = potentialTypes[i];
				}
			}
			return bestType;
		}
		// No candidates yields Empty.
		return MapNode.Type.Empty;
	}

	public float CheckMaxBuildScore(MapNode node, CampaignRace race)
	{
		var potentialTypes = this.DeterminePotentialTypes(node, race);
		
		var bestScore = float.MinValue;
		for(var i = 0; i < potentialTypes.Count; i++)
		{
			var potentialScore = CheckBuildScore(node, race, potentialTypes[i]);
			
			if(potentialScore > bestScore)
			{
				bestScore = potentialScore;
			}
		}
		// Returns float.MinValue when no type is buildable.
		return bestScore;
	}
	
	public float CheckBuildScore(MapNode node, CampaignRace race, MapNode.Type type)
	{
		var distanceToHome = 0;
		// A curve of straight-line distance to the homeworld, multiplied into most scores below.
		var distanceMod = this.distanceFromHomeworldBuildModifier.Evaluate(Vector3.Distance(node.position, race.homeworld.position));
		switch(type)
		{
		case MapNode.Type.Empty:
			return float.MinValue;
		case MapNode.Type.Base:
			// A node that already allows building ships scores -1 for a base.
			if(node.specialProperty.allowsBuildingShips)
			{
				return -1;
			}
			
			distanceToHome = DetermineClosestProduction(node, race);
			// Bases pay off further from production, e.g. nearest production 3 steps away gives 2
			// times the per-node score, and 1 step gives 0.
			return this.scoreForBasePerNodeAwayFromProduction * (distanceToHome - 1) * distanceMod;
		case MapNode.Type.Mine:
			// Any income effect flagged negative scores -distanceMod; a positive income modifier
			// uses modifierChangeForMine instead of scoreForMine.
			if(node.specialProperty.incomeModifier != 0f && node.specialProperty.negativeEffect)
			{
				return -1 * distanceMod;
			}
			else if(node.specialProperty.incomeModifier > 0f)
			{
				return this.modifierChangeForMine * distanceMod;
			}
			else
			{
				return this.scoreForMine * distanceMod;
			}
		case MapNode.Type.Research:
			if(node.specialProperty.researchModifier != 0f && node.specialProperty.negativeEffect)
			{
				return -1;
			}
			else if(node.specialProperty.researchModifier > 0f)
			{
				return this.modifierChangeForResearch * distanceMod;
			}
			else
			{
				return this.scoreForResearch * distanceMod;
			}
		case MapNode.Type.Planet:
			var finalScore = 0f;
			distanceToHome = DetermineClosestProduction(node, race);
			// Uses the same distance term as a base, then adds one planet bonus.
			finalScore += this.scoreForBasePerNodeAwayFromProduction * (distanceToHome - 1);
			if(node.specialProperty.allowsColonization)
			{
				finalScore += this.scoreForPlanet;
			}
			else if(node.specialProperty.negativeEffect && 
			        (node.specialProperty.incomeModifier != 0f || node.specialProperty.researchModifier != 0f))
			{
				// A negative node with an income modifier uses the income value even if a research
				// modifier is also set.
				if(node.specialProperty.incomeModifier != 0f)
				{
					finalScore += this.modifierChangeForPlanetIncome;
				}
				else
				{
					finalScore += this.modifierChangeForPlanetResearch;
				}
			}
			else
			{
				finalScore += this.scoreForPlanet;
			}
			return finalScore * distanceMod;
		}
		return float.MinValue;
	}
	
	private static int DetermineClosestProduction(MapNode node, CampaignRace race)
	{
		var moveRange = race.research.GetMoveRange();
		var visited = new List<MapNode>();
		var search = new List<MapNode>();
		var next = new List<MapNode>();
		var distance = 0;
		search.Add(node);
		// Each pass widens the search by one move range. After four passes, or with nothing left
		// to visit, the count searched so far is returned, so 4 is the most.
		while(search.Count > 0 && distance < 4)
		{
			distance++;
			next.Clear();
			for(var i = 0; i < search.Count; i++)
			{
				var nodes = CampaignFleetAi.FindNearby(search[i], moveRange);
				for(var j = 0; j < nodes.Count; j++)
				{
					// The start node itself is never tested; the first ring containing a
					// fleet-building node sets the distance.
					if(nodes[j].CanBuildFleets())
					{
						return distance;
					}
					else if(!visited.Contains(nodes[j]) && !next.Contains(nodes[j]))
					{
						next.Add(nodes[j]);
					}
				}
			}
			visited.AddRange(search);
			search.Clear();
			search.AddRange(next);
		}
		return distance;
	}
}
