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
	static (CampaignFleet, MapNode) Attack(int defences, CampaignFleet fleet = null)
	{
		var sent = Send(n => { n.owner = NextAi; n.defensiveStrength = defences; }, fleet);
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
		Assert.Equal(fleet.customFleet.customShips.Count, ShipsShown("ConflictPlayer"));
		Assert.Equal(target.GetCurrentFleet().customShips.Count, ShipsShown("ConflictEnemy"));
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
		int shownLost = Host.Scene().Count(g => g.name == "FleetShipDestroyed" && g.activeInHierarchy && g.transform.parent.parent.name == "ResultPlayerShips");
		int ships = fleet.customFleet.customShips.Count;
		Assert.Equal(10, fleet.strength);

		CloseResults();
		Assert.Equal(ships - fleet.customFleet.customShips.Count, shownLost);
		Assert.False(Shown("ConflictResultScreen"));
		Assert.Equal(10 - lost, fleet.strength);
		Assert.Equal(10 - lost, fleet.customFleet.cost);
		Assert.Equal(target, fleet.currentNode);
		Assert.True(AtNode(fleet, target));
		Assert.Equal((Player.type, 0), (target.owner, target.defensiveStrength));
		Assert.Equal(1, saves);
	}

	[Fact]
	public void ALostAttackLosesTheFleetAnUnconqueredOneBouncesBackAndTheLossesFallOnTheFleetsAndDefences()
	{
		NewCampaign();
		// Lost against the node's defences: the attacker loses every ship, the node's defences fall by its losses (an
		// odd defence too: its garrison adds up to it with scouts).
		Odds(0);
		var (fleet, target) = Attack(13);
		Autoresolve();
		Assert.True(Shown("EnemyWonText"));
		Assert.Equal("(10)", TextOf("ResultPlayerLosses"));
		int killed = int.Parse(TextOf("ResultEnemyLosses").Trim('(', ')'));
		Assert.True(killed > 0);
		CloseResults();
		Assert.True(fleet == null);
		Assert.Equal(13 - killed, target.defensiveStrength);
		Assert.Equal(NextAi, target.owner);

		// Won against a fleet on a defended node: not conquered, the beaten enemy fleet is destroyed and the attacker
		// goes back.
		Odds(1);
		CampaignFleet enemy = RaceOf(NextAi).raceAi.GetFleets()[0];
		enemy.SetStartNode(target);
		CampaignFleet second = Player.CreateFleet(Player.homeworld, 10);
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), second, target));
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		Autoresolve();
		Assert.True(Shown("PlayerWonText"));
		CloseResults();
		Assert.True(enemy == null);
		Assert.Equal(NextAi, target.owner);
		Assert.True(AtNode(second, Player.homeworld));
	}

	[Fact]
	public void ConqueringANodeHeldByOneFleetLeavesOnlyTheVictorOnIt()
	{
		NewCampaign();
		Odds(1);
		CampaignFleet enemy = RaceOf(NextAi).raceAi.GetFleets()[0];
		var (fleet, target) = Send(n => { n.owner = NextAi; enemy.SetStartNode(n); });
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		Autoresolve();
		CloseResults();
		Assert.True(enemy == null);
		Assert.Equal(Player.type, target.owner);
		Assert.Equal(new[] { fleet }, target.occupiers);
	}

	[Fact]
	public void TheRollIsTheShownChanceWithTheDefenderBonusAndAPlayersRetreatSkipsNoLaterConflict()
	{
		NewCampaign();
		// Even odds win for sure, half the defender's bonus strength short loses for sure; a mine's defender counts double.
		CampaignConfig.instance.chanceToWinAttack = new AnimationCurve(new Keyframe(-1, 0), new Keyframe(-0.5f, 0), new Keyframe(0, 1), new Keyframe(1, 1));
		CampaignAiConfig.instance.defenderBonusForAutoresolve[(int)MapNode.Type.Mine] = 2;
		var (fleet, target) = Send(n => { n.owner = NextAi; n.SetType(MapNode.Type.Mine); n.defensiveStrength = 10; });
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		Assert.Equal(0, Find("WinChance").GetComponent<Slider>().value);
		Autoresolve();
		Assert.True(Shown("EnemyWonText"));
		CloseResults();
		Assert.Equal(NextAi, target.owner);

		// The player retreats; then an AI fleet attacks another AI race's system on its turn, with no panel: it fights.
		CampaignFleet second = Player.CreateFleet(Player.homeworld, 10);
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), second, target));
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		Run("click RetreatButton");
		RunUntil(() => !Processing, 5);
		Odds(1);
		Race.Type other = (Race.Type)(((int)NextAi + 1) % 4);
		CampaignFleet aiFleet = RaceOf(other).raceAi.GetFleets()[0];
		CampaignTurnManager.instance.turn = other;
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), aiFleet, target));
		RunUntil(() => !Processing, 5);
		Assert.Equal(other, target.owner);
		Assert.Equal(target, aiFleet.currentNode);
	}

	[Fact]
	public void AfterAWinAnAdPaysTheEnemysLossesOnceTheAdAnswersAndThenWaitsForItsCooldown()
	{
		NewCampaign();
		AdPanel.adChance = 1;
		// Frigates come through a weak defence unharmed, so the win offers credits.
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		fleet.SetCustomFleet(Frigates(5));
		Attack(4, fleet);
		Autoresolve();
		int paid = 10 * int.Parse(TextOf("ResultEnemyLosses").Trim('(', ')'));
		Assert.True(paid > 0);
		Assert.Equal(paid.ToString(), TextOf("GoldOfferAmount"));
		int credits = Player.raceEconomy.credits;
		Run("click GoldOfferWatchButton");
		Assert.Equal(credits + paid, Player.raceEconomy.credits);
		Assert.Equal(paid.ToString(), TextOf("GoldRewardAmount"));
		Assert.False(Shown("AdPanel"));
		Assert.NotEqual("", PlayerPrefs.GetString("LastAd", ""));
		CloseResults();

		Attack(4);
		Autoresolve();
		Assert.False(Shown("AdPanel"));
		CloseResults();
	}

	[Fact]
	public void WithAdsOffRepairAndVengeanceAreGrantedAtOnce()
	{
		NewCampaign();
		StoreManager.instance.adsOn = false;
		AdPanel.adChance = 1;
		MapNode target = InReach(Player.homeworld, 10).First(Free);
		target.owner = NextAi;

		// Lost: half the enemy's survivors are destroyed too, and the node's defences fall by all its losses.
		Odds(0);
		target.defensiveStrength = 12;
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		ConflictResult result = Conflicts.ResolveConflict(fleet, target);
		Conflicts.ShowConflictResults(fleet, target, result);
		int survivors = result.startingDefenderFleet.customShips.Count - result.defenderDestroyed.Count;
		Assert.True(survivors > 1);
		Assert.Equal((survivors / 2).ToString(), TextOf("VengeanceOfferAmount"));
		Run("click VengeanceOfferWatchButton");
		Assert.Equal(survivors - survivors / 2, result.startingDefenderFleet.customShips.Count - result.defenderDestroyed.Count);
		Assert.Equal("(" + result.defenderDamage + ")", TextOf("ResultEnemyLosses"));
		Run("click CloseResultsButton");
		Assert.Equal(12 - result.defenderDamage, target.defensiveStrength);

		// Won with losses, past the cooldown: repair is offered half the time (credits otherwise); half the lost ships
		// come back.
		PlayerPrefs.SetString("LastAd", "");
		Odds(1);
		target.defensiveStrength = 12;
		fleet = Player.CreateFleet(Player.homeworld, 10);
		result = Conflicts.ResolveConflict(fleet, target);
		int lost = result.attackerDestroyed.Count;
		Assert.True(lost > 1);
		for (int i = 0; i < 20 && !Shown("RepairOffer"); i++) Conflicts.ShowConflictResults(fleet, target, result);
		Assert.True(Shown("RepairOffer"));
		Run("click RepairOfferWatchButton");
		Assert.Equal(lost / 2, result.attackerDestroyed.Count);
		Run("click CloseResultsButton");
		Assert.Equal(10 - result.attackerDamage, fleet.strength);
	}

	// A new fleet of ten at the homeworld ordered to a free node that is made a distress signal, until its panel shows.
	static (CampaignFleet, MapNode) Distress(bool ambush, float researchChance = 0)
	{
		CampaignConfig.instance.distressResearchChance = researchChance;
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		MapNode node = CampaignMapManager.instance.mapNodes.First(Free);
		node.hasDistressSignal = true;
		node.isAmbush = ambush;
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), fleet, node));
		RunUntil(() => Shown("DistressChoice"), 5);
		return (fleet, node);
	}

	// The fight that a distress choice leads to, auto-resolved: the conflict is checked as it shows; the result's title.
	static string FightDistress(string choice, System.Action atConflict = null)
	{
		Run("click " + choice);
		RunUntil(() => Shown("ConflictInfoPanel"), 5);
		atConflict?.Invoke();
		Run("click AutoresolveButton");
		RunUntil(() => Shown("DistressResult"), 5);
		string title = TextOf("DistressResultTitle");
		Run("click CloseDistressButton");
		return title;
	}

	static void Taken(CampaignFleet fleet, MapNode node)
	{
		RunUntil(() => !Processing, 5);
		Assert.Equal((Player.type, false, 0), (node.owner, node.hasDistressSignal, node.defensiveStrength));
		Assert.Equal(node, fleet.currentNode);
		Assert.False(Shown("DistressPanel"));
	}

	[Fact]
	public void AnAmbushIsFoughtWithNoRetreatAndAWonFightTakesTheSystem()
	{
		NewCampaign();
		Odds(1);
		var (fleet, node) = Distress(true);
		Assert.Equal("Ambush!", TextOf("DistressTitle"));
		Assert.False(Shown("BypassAmbushButton"));
		Assert.Equal("Ambush Defeated", FightDistress("FightAmbushButton", () =>
		{
			Assert.Equal("8", TextOf("ConflictEnemyStrength"));
			Assert.False(Find("RetreatButton").GetComponent<Button>().interactable);
		}));
		Taken(fleet, node);
	}

	[Fact]
	public void EachDistressOutcome()
	{
		NewCampaign(Race.Type.Insurgency);
		// A lost ambush destroys the fleet and ends the signal.
		Odds(0);
		var (fleet, node) = Distress(true);
		Assert.Equal("Fleet Lost", FightDistress("FightAmbushButton"));
		RunUntil(() => !Processing, 5);
		Assert.True(fleet == null);
		Assert.Equal((Race.Type.None, false), (node.owner, node.hasDistressSignal));

		// The Insurgency may bypass an ambush: the fleet takes the system without a fight.
		(fleet, node) = Distress(true);
		Run("click BypassAmbushButton");
		Taken(fleet, node);

		// Research: the current project is finished at once.
		ResearchEntry size = Player.research.GetResearchEntry(ResearchPath.Type.FleetSize);
		int level = size.currentUnlockLevel;
		Player.research.StartResearch(ResearchPath.Type.FleetSize);
		(fleet, node) = Distress(false, 1);
		Assert.Equal("Derelict Research Vessel", TextOf("DistressTitle"));
		Run("click ReceiveResearchButton");
		Taken(fleet, node);
		Assert.Equal(level + 1, size.currentUnlockLevel);

		// A convoy helped and saved pays credits by the fleet's strength; lost, or ignored, the fleet takes the system
		// and no credits.
		Odds(1);
		int credits = Player.raceEconomy.credits;
		(fleet, node) = Distress(false);
		Assert.Equal("Convoy Saved", FightDistress("HelpConvoyButton", () =>
		{
			Assert.Equal("6", TextOf("ConflictEnemyStrength"));
			Assert.True(Find("RetreatButton").GetComponent<Button>().interactable);
		}));
		Taken(fleet, node);
		Assert.Equal(credits + 100, Player.raceEconomy.credits);

		Odds(0);
		(fleet, node) = Distress(false);
		Assert.Equal("Convoy Lost", FightDistress("HelpConvoyButton"));
		Taken(fleet, node);

		(fleet, node) = Distress(false);
		Run("click IgnoreConvoyButton");
		Taken(fleet, node);
		Assert.Equal(credits + 100, Player.raceEconomy.credits);
	}
}
