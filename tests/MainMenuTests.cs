/*
 * Exercises the main menu as a player would, through console commands such as click, set and key,
 * and checks the scenes, panels and stored settings that result. StartGame stands for a fresh
 * launch: it resets the host, clears the private statics that the rating button and the store
 * keep, and loads the menu. Whatever survives from one launch to the next must therefore have been
 * written to PlayerPrefs or to save files. The helpers find objects by path and read their text,
 * and BackToMenu reloads the menu without that reset.
 */
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using FMODUnity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : EngineTest
{
	public MainMenuTests() { StartGame(); }

	// A new run of the game: the statics of the last run are gone, and it starts in the menu.
	static void StartGame()
	{
		Host.Reset();
		Host.throwExceptions = true;
		Scenes.Register();
		// Statics live for the whole test process, so these private ones are set by reflection to
		// the values a first start would see.
		typeof(RateGameButton).GetField("checkedAlready", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(StoreManager).GetField("m_StoreController", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(StoreManager).GetField("m_StoreExtensionProvider", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		StoreManager.OnPurchaseSuccessful = () => { };
		SceneStateManager.returningToMainMenu = false;
		BackButton.currentEscapeButton = null;
		Host.LoadScene(Scenes.MainMenu);
		Host.Frame();
	}

	/// <summary>
	/// Fails the test at once when a command is not carried out, so no later check fails for an
	/// unclear reason.
	/// </summary>
	static void Run(string command) { Assert.True(ConsoleScreen.Execute(command)); }

	static bool Shown(string path) { return Find(path) != null; }

	static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }

	static void BackToMenu()
	{
		Host.LoadScene(Scenes.MainMenu);
		Host.Frame();
	}

	[Fact]
	public void MenuButtonsLoadTheirScenesAndSetupDataCarriesOver()
	{
		var setup = GameSetupData.instance;
		Run("click SingleplayerButton");
		Assert.Equal(Scenes.Game, Host.activeScene);
		Assert.False(GameSetupData.instance.isTutorial);

		BackToMenu();
		Run("click TutorialButton");
		Assert.Equal(Scenes.Game, Host.activeScene);
		Host.Frame();
		// The setup object carries across scene loads: the tutorial run still uses the menu's
		// instance, and no copy is made.
		Assert.Same(setup, GameSetupData.instance);
		Assert.True(GameSetupData.instance.isTutorial);
		Assert.Single(Object.FindObjectsOfType<GameSetupData>());

		BackToMenu();
		Run("click MultiplayerButton");
		Assert.Equal(Scenes.Lobby, Host.activeScene);
		Assert.False(GameSetupData.instance.isTutorial);

		BackToMenu();
		Run("click SteeringDemoButton");
		Assert.Equal("Steering", Host.activeScene);
	}

	/// <summary>
	/// Writes a campaign save into the file for the given zero-based slot: one planetary node is
	/// owned by the chosen race, one by Deism, out of four scoring nodes.
	/// </summary>
	static void WriteSave(int slot, Race.Type race, int turn)
	{
		var save = new CampaignSaveData { raceId = (int)race, turnNumber = turn, scoringNodes = 4, saveSlot = slot };
		save.mapNodes.Add(new MapNodeData { id = 0, owner = (int)race, terrain = (int)MapNode.TerrainType.Planetary });
		save.mapNodes.Add(new MapNodeData { id = 1, owner = (int)Race.Type.Deism, terrain = (int)MapNode.TerrainType.Planetary });
		using (var stream = File.Create(CampaignSaveHandler.GetSavePathDefault(slot)))
			new XmlSerializer(typeof(CampaignSaveData)).Serialize(stream, save);
	}

	[Fact]
	public void EmptySlotStartsANewCampaignAndAUsedSlotContinuesIt()
	{
		WriteSave(1, Race.Type.Drudge, 7);
		Run("click CampaignButton");
		Assert.True(Shown("Slot1/Panel/Open"));
		Assert.False(Shown("Slot1/Panel/Used"));
		Assert.True(Shown("Slot2/Panel/Used"));
		// Save slot 1 shows as Slot2 because slot numbers are zero-based. Control is 1 owned node
		// out of 4 scoring nodes, which gives 25%.
		Assert.Equal("Drudge", TextOf("Slot2/Panel/Used/Faction"));
		Assert.Equal("7", TextOf("Slot2/Panel/Used/Turn"));
		Assert.Equal("25%", TextOf("Slot2/Panel/Used/Control"));

		Run("click Slot1");
		Assert.Equal(Scenes.Campaign, Host.activeScene);
		// An empty slot records its zero-based number and starts without loading a save.
		Assert.Equal(0, SceneStateManager.currentSaveSlot);
		Assert.False(SceneData.Instance.usingSave);

		BackToMenu();
		Run("click CampaignButton");
		Run("click Slot2");
		Assert.Equal(Scenes.Campaign, Host.activeScene);
		Assert.Equal(1, SceneStateManager.currentSaveSlot);
		Assert.True(SceneData.Instance.usingSave);
	}

	[Fact]
	public void MenuButtonShutsALocalSessionDownBeforeReturning()
	{
		Host.LoadScene(Scenes.Game);
		Host.Frame();
		var session = GameNetworkManager.instance;
		Assert.True(session.isLocalGame);
		Assert.Same(session, NetworkManager.singleton);

		// The local session stops at once, while the scene change waits and the return flag marks
		// it as pending.
		Run("click MenuButton");
		Assert.Null(NetworkManager.singleton);
		Assert.False(session.isLocalGame);
		Assert.True(SceneStateManager.returningToMainMenu);
		Assert.Equal(Scenes.Game, Host.activeScene);

		// After 0.2 s of play the deferred load has finished.
		Host.Run(0.2f);
		Assert.Equal(Scenes.MainMenu, Host.activeScene);
		Assert.False(SceneStateManager.returningToMainMenu);
		Assert.True(SoundConfig.instance.menuMusic.IsPlaying());
	}

	[Fact]
	public void MenuButtonWithoutANetworkReturnsAtOnce()
	{
		Host.LoadScene(Scenes.Campaign);
		Host.Frame();
		// With no network session there is nothing to stop, so the menu loads within the click.
		Run("click CampaignMenuButton");
		Run("click MainMenuButton");
		Assert.Equal(Scenes.MainMenu, Host.activeScene);
		Assert.False(SceneStateManager.returningToMainMenu);
	}

	[Fact]
	public void APanelButtonPlaysItsSoundOnlyWhenItCanBeClicked()
	{
		StudioEventEmitter sound = SoundConfig.instance.uiSounds[(int)SoundConfig.Type.SwitchPanels];
		// A disabled button is clicked first to show that the click alone plays no sound.
		Find("OptionsButton").GetComponent<Button>().interactable = false;
		Run("click OptionsButton");
		Assert.False(sound.IsPlaying());
		Find("OptionsButton").GetComponent<Button>().interactable = true;
		Run("click OptionsButton");
		Assert.True(sound.IsPlaying());
	}

	[Fact]
	public void OptionTabsShowOnePanelAndTheSettingsAreKeptForTheNextRun()
	{
		Run("click OptionsButton");
		Assert.True(Shown("GameOptions"));
		Assert.False(Shown("SoundOptions"));
		Run("click SoundTab");
		Assert.False(Shown("GameOptions"));
		Assert.True(Shown("SoundOptions"));
		Assert.Equal(Color.white, Find("SoundTab").GetComponent<Image>().color);
		Assert.NotEqual(Color.white, Find("GameTab").GetComponent<Image>().color);

		// The sliders write the sound volumes at once. Sensitivity shows as a percentage, so 0.8
		// reads 80%.
		Run("set SfxSlider 0.3");
		Run("set MusicSlider 0.6");
		Assert.Equal(0.3f, SoundConfig.sfxVolume);
		Assert.Equal(0.6f, SoundConfig.musicVolume);
		Run("click GameTab");
		Run("set SensitivitySlider 0.8");
		Assert.Equal("80%", TextOf("SensitivityValue"));

		// A new launch reads the stored settings back: the sliders return to 0.8 and 0.3, the
		// music value to 60%, and a camera rig built afterwards picks up the stored sensitivity.
		StartGame();
		Run("click OptionsButton");
		Assert.Equal(0.8f, Find("SensitivitySlider").GetComponent<Slider>().value);
		Run("click SoundTab");
		Assert.Equal(0.3f, Find("SfxSlider").GetComponent<Slider>().value);
		Assert.Equal("60%", TextOf("MusicValue"));

		CameraRig camera = null;
		Host.Build(() => camera = Make.Component<CameraRig>("CameraRig"));
		Assert.Equal(1.3f, camera.optionsSelectionShipMod, 4);
	}

	[Fact]
	public void RatePromptShowsFromTheThirdRunUntilUsed()
	{
		// No prompt appears on the first or second launch. Returning to the menu stores the
		// activation key as 1, and the third launch shows the prompt.
		Assert.False(Shown("RateButton"));
		BackToMenu();
		Assert.Equal(1, PlayerPrefs.GetInt("rate_game_activated_key"));
		StartGame();
		Assert.False(Shown("RateButton"));
		StartGame();
		Assert.True(Shown("RateButton"));

		Run("click RateButton");
		Assert.False(Shown("RateButton"));
		Assert.True(Shown("RateThanks"));
		// Use is stored, so no later launch shows the prompt again.
		Assert.Equal(1, PlayerPrefs.GetInt("rate_game_used_key"));
		StartGame();
		Assert.False(Shown("RateButton"));
	}

	[Fact]
	public void EscapeClicksTheNewestBackButtonOnce()
	{
		Run("click CampaignButton");
		Find("Slot1").GetComponent<LoadCampaignButton>().AttemptDeleteSave();
		Assert.True(Shown("DeletePanel"));

		// Each press triggers only the newest back button: first the delete dialog's, then the
		// campaign panel's.
		Run("key Escape");
		Assert.False(Shown("DeletePanel"));
		Assert.True(Shown("CampaignPanel"));

		Run("key Escape");
		Assert.False(Shown("CampaignPanel"));
		Assert.True(Shown("MainPanel"));

		// A button that stays shown is clicked once a press.
		Clicks clicks = null;
		Host.Build(() =>
		{
			clicks = Find("MainPanel").AddComponent<Clicks>();
			// The button gets a BackButton while it stays on the main panel, so each press finds
			// it again and clicks it exactly once.
			Ui.Button(Find("MainPanel").transform, "DescriptionToggle", "Description", clicks, "Click").gameObject.AddComponent<BackButton>();
		});
		Host.Frame();
		Run("key Escape");
		Assert.Equal(1, clicks.count);
		Run("key Escape");
		Assert.Equal(2, clicks.count);
	}

	class Clicks : MonoBehaviour { public int count; public void Click() { count++; } }

	[Fact]
	public void RemoveAdsIsRefusedWhileTheStoreIsUnpaid()
	{
		// No product has been marked paid here, so the purchase is refused. Ads stay on, the
		// stored flag keeps its default of 1, and the button remains, also after a new launch.
		Assert.True(StoreManager.instance.IsInitialized());
		Run("click RemoveAdsButton");
		Host.Frame();
		Assert.True(StoreManager.instance.adsOn);
		Assert.Equal(1, PlayerPrefs.GetInt("ads_enabled_id", 1));
		Assert.True(Shown("RemoveAdsButton"));

		StartGame();
		Assert.True(StoreManager.instance.adsOn);
		Assert.True(Shown("RemoveAdsButton"));
	}

	[Fact]
	public void APaidPurchaseTurnsTheAdsOffForGood()
	{
		// Marking the product paid lets the purchase succeed. The stored 0 keeps ads off and the
		// button hidden in the next launch.
		StandInStore.SetPaid(Persistent.RemoveAdsId);
		Run("click RemoveAdsButton");
		Host.Frame();
		Assert.False(StoreManager.instance.adsOn);
		Assert.Equal(0, PlayerPrefs.GetInt("ads_enabled_id", 1));
		Assert.False(Shown("RemoveAdsButton"));

		StartGame();
		Assert.False(StoreManager.instance.adsOn);
		Assert.False(Shown("RemoveAdsButton"));
	}
}
