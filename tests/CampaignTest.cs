// What the campaign tests share: the campaign's static state cleared around each test, and the player's view of it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class CampaignTest : EngineTest, IDisposable
{
	protected CampaignTest() { ClearStatics(); }

	public new void Dispose()
	{
		ClearStatics();
		base.Dispose();
	}

	// The campaign's static events outlive an engine reset (its objects get no OnDestroy then): each test starts and
	// leaves them empty.
	static void ClearStatics()
	{
		CampaignTurnManager.OnStartOrderPhase = a => { };
		CampaignTurnManager.OnFinishOrderPhase = a => { };
		CampaignMapManager.OnCreateRace = a => { };
		CampaignMapManager.OnFinishMapSetup = () => { };
		CampaignSightManager.OnSightChanged = () => { };
		CampaignSaveHandler.OnSave = () => { };
		CampaignOrderManager.OnPlayerOrderUsed = a => { };
		SceneStateManager.currentSaveSlot = 0;
		SceneStateManager.returningToMainMenu = false;
	}

	protected static void Run(string command) { Assert.True(ConsoleScreen.Execute(command)); }

	protected static bool Shown(string name) { return Host.Scene().Any(g => g.name == name && g.activeInHierarchy); }

	protected static string TextOf(string name) { return Host.Scene().First(g => g.name == name && g.activeInHierarchy).GetComponent<Text>().text; }

	protected static void RunUntil(Func<bool> done, float seconds = 30)
	{
		for (float t = 0; t < seconds && !done(); t += Host.frameTime) Host.Frame();
		Assert.True(done());
	}

	protected static CampaignRace Player { get { return CampaignPlayerManager.instance.GetPlayerRace(); } }

	protected static CampaignRace RaceOf(Race.Type type) { return CampaignMapManager.instance.GetCampaignRace(type); }

	/// <summary>A custom fleet of that many of the player's frigates, for a fleet whose ships a test counts.</summary>
	protected static CustomFleet Frigates(int count)
	{
		Ship frigate = RaceConfig.instance.GetRace(Player.type).availableShips[0].GetComponent<Ship>();
		return new CustomFleet((int)Player.type, "Frigates", Enumerable.Range(0, count).Select(i => new CustomShip(frigate, (int)Player.type, null, 0, 0)).ToList());
	}
}
