// The objects that live across scene loads (DontDestroyOnLoad). Every scene holds them, as the game's scenes each
// hold the persistent prefab; a copy that finds one already alive removes itself in its Awake.
using FMODUnity;
using UnityEngine;
using UnityEngine.Purchasing;

public static class Persistent
{
	public const string RemoveAdsId = "remove_ads";

	public static void Build()
	{
		// Campaign battle maps by MapNode.TerrainType: Planetary, Asteroid, Nebula, Empty, Blackhole.
		var setup = Make.Component<GameSetupData>("GameSetupData");
		setup.campaignTerrainMaps = new[] { 2, 0, 1, 2, 2 };
		// The first battle's settings, as the setup panel starts them: the middle sizes at the second difficulty.
		setup.gameSize = 12;
		setup.conflictSize = 1;
		setup.difficulty = 1;
		Sound();
		Store();
	}

	// The UI sounds by SoundConfig.Type and the three music states, each an FMOD event emitter.
	static void Sound()
	{
		var sound = Make.Component<SoundConfig>("SoundConfig");
		var types = (SoundConfig.Type[])System.Enum.GetValues(typeof(SoundConfig.Type));
		sound.uiSounds = new StudioEventEmitter[types.Length];
		foreach (SoundConfig.Type type in types)
			sound.uiSounds[(int)type] = Emitter(sound.transform, type.ToString(), "event:/UI/" + type);
		sound.menuMusic = Emitter(sound.transform, "MenuMusic", "event:/Music/Menu");
		sound.battleMusic = Emitter(sound.transform, "BattleMusic", "event:/Music/Battle");
		sound.campaignMusic = Emitter(sound.transform, "CampaignMusic", "event:/Music/Campaign");
	}

	static StudioEventEmitter Emitter(Transform parent, string name, string path)
	{
		var emitter = Make.Component<StudioEventEmitter>(name, parent);
		emitter.Event = path;
		return emitter;
	}

	// The store with its one product, remove-ads, which is also the product that turns the ads off.
	static void Store()
	{
		var store = Make.Component<StoreManager>("StoreManager");
		store.storeEntries = new[] { new StoreEntry { productId = RemoveAdsId, productType = ProductType.NonConsumable } };
		store.adId = RemoveAdsId;
		store.androidAdId = "1234567";
		store.iosAdId = "1234568";
	}
}
