// A campaign conflict fought as a battle and its result brought back; the campaign's event hints and alerts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CampaignTests;

public class CampaignBattleTests : CampaignTest
{
	static MapNode EnemyHomeworld { get { return Nodes.First(n => n.type == MapNode.Type.Homeworld && n.owner != Player.type); } }

	// The conflict opened on the panel, and its Battle choice.
	static void FightBattle(CampaignFleet attacker, MapNode target)
	{
		CampaignConflictManager.instance.ShowConflict(attacker, target);
		RunUntil(() => Shown("BattleButton"), 5);
		Run("click BattleButton");
	}

	static GameMode.Type ModeFor(MapNode target, CampaignFleet attacker)
	{
		SceneData.Instance.PrimeForBattle(target, attacker);
		GameSetupData.instance.SetCampaignBattle(SceneData.Instance);
		return GameSetupData.instance.gameModeType;
	}

	static List<string> Alerts()
	{
		return Host.Scene().Where(g => g.activeInHierarchy && g.GetComponent<EventPopupAlert>() != null && g.GetComponentInParent<EventPopupAlertPanel>() != null)
			.Select(g => g.GetComponent<EventPopupAlert>().popupText.text).ToList();
	}

	[Fact]
	public void ABattleFoughtForAConflictComesBackToTheCampaignWithItsResultAndLosses()
	{
		NewCampaign();
		Race.Type race = Player.type;
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		fleet.SetCustomFleet(Frigates(5));
		MapNode target = EnemyHomeworld;
		Race.Type enemy = target.owner;
		CampaignFleet defender = CampaignConflictManager.instance.GetDefendingFleet(target);
		int defenderId = defender.id, defenderShips = defender.GetCustomFleet().customShips.Count;
		FightBattle(fleet, target);
		int ships = fleet.customFleet.customShips.Count;
		RunUntil(() => Host.activeScene == Scenes.Game && GameStateManager.instance.gameInProgress, 10);

		// The two campaign fleets meet in the mode of the node, the player attacking with the campaign fleet.
		Player human = PlayerManager.instance.controllingPlayer;
		Player ai = PlayerManager.instance.GetOpposingPlayer(human);
		Assert.Equal(GameMode.Type.Assault, GameStateManager.instance.gameMode.gameModeData.type);
		Assert.Equal(human.faction, GameStateManager.instance.attackerFaction);
		Assert.Equal((int)race, human.fleet.raceId);
		Assert.Equal((int)enemy, ai.fleet.raceId);
		Assert.Equal(ships, human.fleet.ships.Count(s => s.shipClass != Ship.Class.Mothership));
		Assert.Equal(defenderShips, ai.fleet.ships.Count(s => s.shipClass == Ship.Class.Frigate || s.shipClass == Ship.Class.Cruiser));

		// A frigate lost on each side, then the enemy mothership: the battle is won and goes back to the campaign.
		foreach (Player side in new[] { human, ai })
		{
			Ship frigate = side.fleet.ships.First(s => s.shipClass == Ship.Class.Frigate);
			frigate.TakeDamage(10000, 10000, null, frigate.transform.position);
		}
		Ship mothership = ai.fleet.mothership.GetComponent<Ship>();
		mothership.TakeDamage(10000, 10000, null, mothership.transform.position);
		RunUntil(() => Shown("ReturnToCampaignButton"), 10);
		Run("click ReturnToCampaignButton");
		RunUntil(() => Host.activeScene == Scenes.Campaign && Shown("CloseResultsButton"), 10);
		Run("click CloseResultsButton");
		RunUntil(PlayersTurnReady, 10);

		// Won, but the homeworld's defences stand: the fleet is back home a frigate down, the beaten defender is gone.
		CampaignFleet back = Player.raceAi.GetFleets().Single();
		Assert.Equal(enemy, CampaignMapManager.instance.mapNodeDict[target.id].owner);
		Assert.Equal(Player.homeworld, back.currentNode);
		Assert.Equal(ships - 1, back.customFleet.customShips.Count);
		Assert.Null(CampaignPlayerManager.instance.GetFleetById(defenderId));
	}

	[Fact]
	public void PerShipDamageGoesToTheShipsHitAndTheSaveBeforeBattleHoldsTheFleetsMadeForIt()
	{
		NewCampaign();
		// Neither fleet has its ships drawn yet: the battle draws them.
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		MapNode target = Nodes.First(n => n.owner == Race.Type.None && n.defensiveStrength == 0 && n.occupiers.Count == 0 && !n.hasDistressSignal);
		Race.Type enemy = EnemyHomeworld.owner;
		CampaignFleet raider = RaceOf(enemy).CreateFleet(target, 6);
		Assert.Null(fleet.customFleet);
		Assert.Null(raider.customFleet);
		SceneData.Instance.PrimeForBattle(target, fleet);
		CustomFleet mine = SceneData.Instance.attackingFleet, theirs = SceneData.Instance.defendingFleet;
		Assert.Same(fleet.customFleet, mine);
		Assert.Same(raider.customFleet, theirs);

		// Each loss lands on a ship of that type on its own side; a ship with no entry there is dropped. The winner loses
		// the ships hit, the beaten side every ship.
		Ship frigate = mine.customShips[0].GetShip();
		SceneData.Instance.RecordDamage(frigate, true, frigate.fleetCost);
		Ship other = theirs.customShips[0].GetShip();
		SceneData.Instance.RecordDamage(other, false, other.fleetCost);
		SceneData.Instance.RecordDamage(other, true, other.fleetCost);
		Assert.Equal(frigate.fleetCost, SceneData.Instance.attackerDamage.Sum());
		Assert.Equal(other.fleetCost, SceneData.Instance.defenderDamage.Sum());
		ConflictResult result = CampaignConflictManager.instance.ResolveConflict(fleet, target, true, true);
		Assert.Equal(frigate.shipId, result.attackerDestroyed.Single().shipId);
		Assert.Equal(theirs.customShips, result.defenderDestroyed);

		// The save made before the battle holds both fleets as the battle has them.
		FightBattle(fleet, target);
		CampaignSaveData save = CampaignSaveHandler.Load(0);
		foreach (CampaignFleet f in new[] { fleet, raider })
		{
			CampaignFleetSaveData saved = save.races.First(r => r.race == (int)f.race).savedFleets.First(s => s.id == f.id);
			Assert.Equal(f.customFleet.customShips.Select(s => s.shipId), saved.customFleetData.ships.Select(s => s.shipId));
		}
	}

	[Fact]
	public void TheBattleModeFollowsTheNodeTypeAndADistressCallFightsAnAmbushOrAnEscort()
	{
		NewCampaign();
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		Assert.Equal(GameMode.Type.Assault, ModeFor(EnemyHomeworld, fleet));
		Assert.Equal(0, GameSetupData.instance.attackingFaction);
		Assert.Equal(GameSetupData.instance.campaignTerrainMaps[(int)EnemyHomeworld.terrain], GameSetupData.instance.mapTypeIndex);
		MapNode node = Nodes.First(n => n.owner == Race.Type.None && n.type != MapNode.Type.Graveyard && n.occupiers.Count == 0 && !n.hasDistressSignal);
		node.defensiveStrength = 4;
		foreach (var pair in new[] { (MapNode.Type.Mine, GameMode.Type.Raid), (MapNode.Type.Graveyard, GameMode.Type.Salvage), (MapNode.Type.Empty, GameMode.Type.Battle) })
		{
			node.type = pair.Item1;
			Assert.Equal(pair.Item2, ModeFor(node, fleet));
		}

		// A distress call at an empty node: an ambush the player attacks out of, or a convoy the player defends.
		node.hasDistressSignal = true;
		node.isAmbush = true;
		Assert.Equal(GameMode.Type.Ambush, ModeFor(node, fleet));
		Assert.Equal(0, GameSetupData.instance.attackingFaction);
		node.isAmbush = false;
		bool raiders = Player.type == Race.Type.Drudge || Player.type == Race.Type.Insurgency;
		Assert.Equal(GameMode.Type.Escort, ModeFor(node, fleet));
		Assert.Equal(raiders ? 0 : 1, GameSetupData.instance.attackingFaction);
		Assert.Same(fleet.customFleet, raiders ? SceneData.Instance.attackingFleet : SceneData.Instance.defendingFleet);
	}

	[Fact]
	public void HintsLeadThroughTheFirstTurnAndAlertsTellTheNextTurnsEvents()
	{
		NewCampaign();
		Assert.Equal(new[] { "Select Homeworld" }, Alerts());
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", Player.homeworld.position.x, Player.homeworld.position.y));
		Host.Run(0.3f);
		Assert.Equal(new[] { "Construct Fleet" }, Alerts());
		// The hint opens its tutorial, which points at the order to use.
		Run("click PopupAlert(Clone)");
		Assert.True(Shown("BuildFleetTutorial"));
		Assert.True(Shown("OrderArrow"));
		Run("click OrderEntry1");
		Run("click RandomFleetButton");
		Host.Run(0.3f);
		Assert.Equal("Fleet Built", TextOf("MapAlertText"));
		Assert.Equal(new[] { "Research Available" }, Alerts());
		Run("click PopupAlert(Clone)");
		Run("click StartResearchButton");
		Host.Run(0.3f);
		Assert.Equal(new[] { "All Actions Finished" }, Alerts());

		// Next turn: the idle fleet, the income, a system to build on, an enemy in sight and a system lost.
		MapNode colony = Nodes.Where(n => n.owner == Race.Type.None && n.CanBuildOn() && n.occupiers.Count == 0).OrderBy(n => Vector3.Distance(n.position, Player.homeworld.position)).First();
		colony.ChangeRace(Player.type);
		MapNode seen = Nodes.First(n => n.owner == Race.Type.None && n.mapNodeObject.GetSightStatus() == CampaignSightInfo.SightStatus.Visible && n.occupiers.Count == 0 && n != colony);
		MapNode lost = Nodes.First(n => n.owner == Race.Type.None && n.terrain == MapNode.TerrainType.Asteroid && n.occupiers.Count == 0);
		Player.AddLostSystem(lost);
		Race.Type enemy = EnemyHomeworld.owner;
		RaceOf(enemy).CreateFleet(seen, 3);
		Run("click EndTurnButton");
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 2);
		Host.Run(0.3f);
		Assert.Equal(new[] { "Fleet Available For Move", "Buildings Available", "Enemy Spotted", "Income Earned", "System Lost" }, Alerts());
	}
}
