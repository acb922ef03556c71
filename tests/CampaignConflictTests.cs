// Campaign conflicts: the conflict panel, auto-resolve and its results, the ad reward, distress signals.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CampaignMovesTests;

public class CampaignConflictTests : CampaignTest
{
	static CampaignConflictManager Conflicts { get { return CampaignConflictManager.instance; } }

	static ConflictResolutionAdPanel AdPanel { get { return CampaignUIManager.instance.conflictResolutionPanel.adPanel; } }

	// The attacker wins (1) or loses (0) whatever the odds.
	static void Odds(float chance) { CampaignConfig.instance.chanceToWinAttack = new AnimationCurve(new Keyframe(0, chance)); }

	static int ShipsShown(string side) { return Host.Scene().Count(g => g.name == "FleetShip(Clone)" && g.activeInHierarchy && g.transform.parent.name == side + "Ships"); }

	static bool AtNode(CampaignFleet fleet, MapNode node) { return Vector3.Distance(node.position + CampaignUiConfig.instance.fleetOffset, fleet.transform.position) < 0.1f; }

	// The player's new fleet of ten at the homeworld sent to a free node in reach, which is made what the test needs.
	static (CampaignFleet, MapNode) Send(System.Action<MapNode> setup, CampaignFleet fleet = null)
	{
		fleet = fleet ?? Player.CreateFleet(Player.homeworld, 10);
		MapNode target = InReach(fleet.currentNode, fleet.speed).First(Free);
		setup(target);
		Tap(fleet.currentNode.position);
		Tap(target.position);
		return (fleet, target);
	}

	// An attack on a node of the next AI race with these defences, until the conflict shows.
	static (CampaignFleet, MapNode) Attack(int defences)
	{
		var sent = Send(n => { n.owner = NextAi; n.defensiveStrength = defences; });
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		return sent;
	}

	static void Autoresolve()
	{
		Run("click AutoresolveButton");
		RunUntil(() => Shown("ConflictResolutionPanel"), 5);
	}

	static void CloseResults()
	{
		Run("click CloseResultsButton");
		RunUntil(() => !Processing, 5);
	}

	[Fact]
	public void EnteringAHeldNodeOpensTheConflictWithBothFleetsAndTheChanceAndARetreatGoesBack()
	{
		NewCampaign();
		var (fleet, target) = Attack(4);
		Assert.Equal("10", TextOf("ConflictPlayerStrength"));
		Assert.Equal("4", TextOf("ConflictEnemyStrength"));
		Assert.Equal(5, ShipsShown("ConflictPlayer"));
		Assert.Equal(2, ShipsShown("ConflictEnemy"));
		Assert.Equal(Conflicts.DetermineChanceOfAttackerWin(fleet, target), Find("WinChance").GetComponent<Slider>().value);
		Assert.True(Find("RetreatButton").GetComponent<Button>().interactable);
		Assert.True(Shown("BattleButton"));

		Run("click RetreatButton");
		RunUntil(() => !Processing, 5);
		Assert.False(Shown("ConflictScreen"));
		Assert.Equal(Player.homeworld, fleet.currentNode);
		Assert.True(AtNode(fleet, Player.homeworld));
		Assert.True(fleet.hasActed);
		Assert.Equal((NextAi, 4), (target.owner, target.defensiveStrength));

		// An AI fleet attacking the player's system: the player's side shows the defending fleet, and there is no retreat.
		CampaignFleet aiFleet = RaceOf(NextAi).raceAi.GetFleets()[0];
		aiFleet.SetStartNode(target);
		CampaignTurnManager.instance.turn = NextAi;
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), aiFleet, Player.homeworld));
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		Assert.Equal("10", TextOf("ConflictPlayerStrength"));
		Assert.Equal(1 - Conflicts.DetermineChanceOfAttackerWin(aiFleet, Player.homeworld), Find("WinChance").GetComponent<Slider>().value, 4);
		Assert.False(Find("RetreatButton").GetComponent<Button>().interactable);
		Autoresolve();
		CloseResults();
		Assert.False(Shown("ConflictScreen"));
	}

	[Fact]
	public void AutoresolveShowsEachSidesLossesAndClosingAppliesThemTakesTheNodeAndSaves()
	{
		NewCampaign();
		int saves = 0;
		CampaignSaveHandler.OnSave += () => saves++;
		Odds(1);
		var (fleet, target) = Attack(12);
		Autoresolve();
		Assert.True(Shown("PlayerWonText"));
		Assert.False(Shown("EnemyWonText"));
		int lost = int.Parse(TextOf("ResultPlayerLosses").Trim('(', ')'));
		int killed = int.Parse(TextOf("ResultEnemyLosses").Trim('(', ')'));
		Assert.True(lost > 0 && killed > 0);
		Assert.Equal((10 - lost).ToString(), TextOf("ResultPlayerStrength"));
		Assert.Equal((12 - killed).ToString(), TextOf("ResultEnemyStrength"));
		Assert.Equal(lost / 2, Host.Scene().Count(g => g.name == "FleetShipDestroyed" && g.activeInHierarchy && g.transform.parent.parent.name == "ResultPlayerShips"));
		Assert.Equal(10, fleet.strength);

		CloseResults();
		Assert.False(Shown("ConflictResultScreen"));
		Assert.Equal(10 - lost, fleet.strength);
		Assert.Equal(10 - lost, fleet.customFleet.cost);
		Assert.Equal(target, fleet.currentNode);
		Assert.True(AtNode(fleet, target));
		Assert.Equal((Player.type, 0), (target.owner, target.defensiveStrength));
		Assert.Equal(1, saves);
	}

	[Fact]
	public void ALostOrUnconqueredAttackBouncesBackAndTheLossesFallOnTheFleetsAndDefences()
	{
		NewCampaign();
		// Lost against the node's defences: both sides lose ships, the node's defences fall by its losses.
		Odds(0);
		var (fleet, target) = Attack(12);
		Autoresolve();
		Assert.True(Shown("EnemyWonText"));
		int lost = int.Parse(TextOf("ResultPlayerLosses").Trim('(', ')'));
		int killed = int.Parse(TextOf("ResultEnemyLosses").Trim('(', ')'));
		CloseResults();
		Assert.Equal(10 - lost, fleet.strength);
		Assert.Equal(12 - killed, target.defensiveStrength);
		Assert.Equal(NextAi, target.owner);
		Assert.Equal(Player.homeworld, fleet.currentNode);
		Assert.True(AtNode(fleet, Player.homeworld));

		// Won against a fleet on a defended node: not conquered, the enemy fleet loses ships and the attacker goes back.
		Odds(1);
		CampaignFleet enemy = RaceOf(NextAi).raceAi.GetFleets()[0];
		enemy.SetStartNode(target);
		float enemyStrength = enemy.strength;
		CampaignFleet second = Player.CreateFleet(Player.homeworld, 10);
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), second, target));
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		Autoresolve();
		Assert.True(Shown("PlayerWonText"));
		CloseResults();
		Assert.True(enemy.strength < enemyStrength);
		Assert.Equal(NextAi, target.owner);
		Assert.True(AtNode(second, Player.homeworld));

		// A fleet left with no ships is destroyed.
		CampaignConfig.instance.cutoffForDestruction = 0.5f;
		Odds(0);
		CampaignFleet small = Player.CreateFleet(Player.homeworld, 2);
		ConflictResult result = Conflicts.ResolveConflict(small, target);
		Conflicts.ShowConflictResults(small, target, result);
		Assert.Single(result.attackerDestroyed);
		Run("click CloseResultsButton");
		Assert.True(small == null);
	}
}
