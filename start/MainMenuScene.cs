// The MainMenu scene: the menu buttons that route to the other scenes, the three campaign slots, the options with
// their tabs and sliders, the remove-ads button, the rate prompt, and the back buttons that Escape clicks.
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
	/// <summary>
	/// Used as the loop bound below: the slots get saveSlot 0 to 2 and are named Slot1 to Slot3.
	/// </summary>
	public const int CampaignSlots = 3;

	public static void Build()
	{
		Persistent.Build();
		Make.MainCamera();
		// The returned router takes the scene loads that the buttons below call by name.
		var router = Make.SceneState(true);
		// Races runs before the canvas is built, so RaceConfig already holds the races when the
		// slots are made.
		Races();

		var canvas = Ui.Canvas("MainMenuCanvas").transform;
		var main = Ui.Object("MainPanel", canvas);
		var campaign = Ui.Object("CampaignPanel", canvas);
		var options = Ui.Object("OptionsPanel", canvas);

		Ui.Text(main.transform, "Title", "Space Fleet");
		Ui.Button(main.transform, "SingleplayerButton", "Skirmish", router, "LoadSingleplayer");
		Ui.Button(main.transform, "TutorialButton", "Tutorial", router, "LoadTutorial");
		// Campaign and Options switch panels within this scene instead of loading another scene.
		Switch(Ui.Button(main.transform, "CampaignButton", "Campaign"), main, campaign);
		Ui.Button(main.transform, "MultiplayerButton", "Multiplayer", router, "LoadMultiplayerMenu");
		Switch(Ui.Button(main.transform, "OptionsButton", "Options"), main, options);

		var removeAds = Ui.Button(main.transform, "RemoveAdsButton", "Remove ads");
		// IAPButton carries the remove-ads product id and takes the click; DestroyOnAdsRemoved is
		// added to the same button.
		var iap = removeAds.gameObject.AddComponent<IAPButton>();
		iap.productId = Persistent.RemoveAdsId;
		removeAds.onClick.AddPersistentListener(iap, "OnClick");
		removeAds.gameObject.AddComponent<DestroyOnAdsRemoved>();

		// The thanks text is parented to the canvas, not the main panel, so hiding the main panel
		// does not hide it; it starts hidden, and RateGameButton holds it.
		var thanks = Ui.Text(canvas, "RateThanks", "Thanks for rating!").gameObject;
		thanks.SetActive(false);
		var rate = Ui.Button(main.transform, "RateButton", "Rate the game");
		var rateGame = rate.gameObject.AddComponent<RateGameButton>();
		rateGame.googleplayId = "market://details?id=com.spacefleet.game";
		rateGame.thanksFeedback = thanks;
		rate.onClick.AddPersistentListener(rateGame, "GoToStore");

		var demo = Ui.Button(main.transform, "SteeringDemoButton", "Steering demo");
		// LevelLoader loads the scene named Steering.
		var loader = demo.gameObject.AddComponent<LevelLoader>();
		loader.levelToLoad = "Steering";
		demo.onClick.AddPersistentListener(loader, "LoadLevel");

		CampaignPanel(campaign, main);
		OptionsPanel(options, main);
		// The campaign and options panels are filled while active and hidden afterwards, leaving
		// only the main panel shown.
		campaign.SetActive(false);
		options.SetActive(false);
	}

	// A button that hides one panel and shows another, as the inspector wires it (GameObject.SetActive).
	static Button Switch(Button button, GameObject from, GameObject to)
	{
		// Listeners run in the order they were added, so the source panel is hidden before the
		// target is shown.
		button.onClick.AddPersistentListener(from, "SetActive", false);
		button.onClick.AddPersistentListener(to, "SetActive", true);
		button.gameObject.AddComponent<PlaySoundOnClick>().type = SoundConfig.Type.SwitchPanels;
		return button;
	}

	static void BackButton(Transform parent, string name, GameObject from, GameObject to)
	{
		// Switch returns its button, so the BackButton component lands on the same object.
		Switch(Ui.Button(parent, name, "Back"), from, to).gameObject.AddComponent<BackButton>();
	}

	// The races, as the campaign slots show them (name, icon, colour), from the game's data.
	static void Races()
	{
		// GameData.Build fills GameData.races, which RaceConfig then shares.
		GameData.Build();
		Make.Component<RaceConfig>("RaceConfig").races = GameData.races;
	}

	// The save slots: an empty one starts a new campaign in it, a used one shows its race, turn and map control and
	// continues it, and can be dragged aside to ask for its deletion.
	static void CampaignPanel(GameObject campaign, GameObject main)
	{
		Ui.Text(campaign.transform, "Title", "Campaign");
		// One delete panel serves all three slots: confirm calls Delete and then hides it, while
		// cancel only hides it and also carries a BackButton.
		var delete = Ui.Object("DeletePanel", campaign.transform).AddComponent<CampaignConfirmDeletePanel>();
		delete.deleteText = Ui.Text(delete.transform, "DeleteText");
		var confirm = Ui.Button(delete.transform, "ConfirmDeleteButton", "Delete", delete, "Delete");
		confirm.onClick.AddPersistentListener(delete.gameObject, "SetActive", false);
		var cancel = Ui.Button(delete.transform, "CancelDeleteButton", "Cancel", delete.gameObject, "SetActive", false);
		cancel.gameObject.AddComponent<BackButton>();

		for (int i = 0; i < CampaignSlots; i++)
		{
			var slot = Ui.Object("Slot" + (i + 1), campaign.transform).AddComponent<LoadCampaignButton>();
			slot.saveSlot = i;
			slot.deletePanel = delete;
			slot.panel = Ui.Object("Panel", slot.transform);
			slot.panel.AddComponent<Image>();
			// The panel can be dragged left by up to 200 and neither right nor vertically;
			// ChangeColorOnDrag gives it the colour (1, 0.4, 0.4) while it is dragged.
			var drag = slot.panel.AddComponent<UiFollowMouse>();
			drag.minMove = new Vector2(-200, 0);
			drag.maxMove = Vector2.zero;
			slot.panel.AddComponent<ChangeColorOnDrag>().colorToUse = new Color(1, 0.4f, 0.4f);

			// Every slot gets both the used view and the open view, and LoadCampaignButton holds
			// both.
			slot.usedPanel = Ui.Object("Used", slot.panel.transform);
			slot.factionIcon = Ui.Image(slot.usedPanel.transform, "FactionIcon");
			slot.factionText = Ui.Text(slot.usedPanel.transform, "Faction");
			Ui.Text(slot.usedPanel.transform, "TurnLabel", "Turn");
			slot.turnText = Ui.Text(slot.usedPanel.transform, "Turn");
			Ui.Text(slot.usedPanel.transform, "ControlLabel", "Control");
			slot.controlText = Ui.Text(slot.usedPanel.transform, "Control");
			slot.openPanel = Ui.Object("Open", slot.panel.transform);
			Ui.Text(slot.openPanel.transform, "NewCampaign", "Slot " + (i + 1) + ": new campaign");
		}
		// The delete panel is hidden only after every slot holds a reference to it.
		delete.gameObject.SetActive(false);
		BackButton(campaign.transform, "CampaignBackButton", campaign, main);
	}

	// The options: a tab per panel (one panel shown at a time), the selection sensitivity that the battle camera
	// reads, and the effects and music volumes.
	static void OptionsPanel(GameObject options, GameObject main)
	{
		options.AddComponent<OptionsPanel>();
		Ui.Text(options.transform, "Title", "Options");
		var game = Ui.Object("GameOptions", options.transform);
		var sound = Ui.Object("SoundOptions", options.transform);
		// Only the game tab starts selected, so the sound panel is hidden below to match.
		Tab(options.transform, "GameTab", "Game", game, true);
		Tab(options.transform, "SoundTab", "Sound", sound, false);

		var sensitivity = Ui.Object("SelectionSensitivity", game.transform).AddComponent<OptionSlider>();
		Ui.Text(sensitivity.transform, "Label", "Selection sensitivity");
		// The key string is used as it stands; the slider runs from 0 to 1 and starts at 0.5, the
		// same value as defaultValue.
		sensitivity.valueKey = "game_selection_sensitivy";
		sensitivity.defaultValue = 0.5f;
		Ui.Slider(sensitivity.transform, "SensitivitySlider", 0, 1, 0.5f).onValueChanged.AddPersistentListener(sensitivity, "ChangeValue");
		sensitivity.percentageText = Ui.Text(sensitivity.transform, "SensitivityValue");

		Volume(sound.transform, "SfxVolume", "Effects volume", "Sfx", true);
		Volume(sound.transform, "MusicVolume", "Music volume", "Music", false);
		sound.SetActive(false);

		BackButton(options.transform, "OptionsBackButton", options, main);
	}

	static void Tab(Transform parent, string name, string label, GameObject panel, bool selected)
	{
		var button = Ui.Button(parent, name, label);
		var entry = button.gameObject.AddComponent<OptionsPanelEntry>();
		entry.selectedColor = Color.white;
		entry.unselectedColor = new Color(0.5f, 0.5f, 0.5f);
		entry.selectedPanel = panel;
		button.onClick.AddPersistentListener(entry, "Select");
		// The true argument also includes inactive children, so every Graphic under the button
		// gets the starting colour.
		foreach (Graphic graphic in button.GetComponentsInChildren<Graphic>(true))
			graphic.color = selected ? entry.selectedColor : entry.unselectedColor;
	}

	static void Volume(Transform parent, string name, string label, string prefix, bool sfx)
	{
		// The prefix names the slider and its value text, so "Sfx" gives SfxSlider and SfxValue;
		// the slider runs from 0 to 1 and starts at 1, and sfx tells the two volumes apart.
		var volume = Ui.Object(name, parent).AddComponent<SoundSlider>();
		volume.sfx = sfx;
		Ui.Text(volume.transform, "Label", label);
		Ui.Slider(volume.transform, prefix + "Slider", 0, 1, 1).onValueChanged.AddPersistentListener(volume, "ChangeValue");
		volume.percentageText = Ui.Text(volume.transform, prefix + "Value");
	}
}
