using FMODUnity;
using UnityEngine;

/// <summary>
/// Music and UI sounds, played through FMOD emitters, and the player's volume settings. Kept across
/// scene loads so the music carries on; a copy in a later scene gives way to the first.
/// </summary>
public class SoundConfig : MonoBehaviour {
	public static SoundConfig instance;

	public enum Type {
		OrderSelect,
		OrderCancel,
		SwitchPanels,
		GameStart,
		GameOverWinner,
		GameOverLoser,
		SpawnedShip,
		SpawnedTurret,
		CampaignFleetComplete,
		CampaignBuildingComplete,
		CampaignSelectWorld,
		CampaignEndTurn
	}

	const string SFX_VOLUME_KEY = "sfx_volume";
	const string MUSIC_VOLUME_KEY = "music_volume";

	/// <summary>
	/// The saved volumes, 0 to 1; full until the player sets them.
	/// </summary>
	public static float sfxVolume {
		get { return PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1f); }
	}

	public static float musicVolume {
		get { return PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 1f); }
	}

	/// <summary>
	/// UI sound emitters by Type.
	/// </summary>
	public StudioEventEmitter[] uiSounds;
	public StudioEventEmitter menuMusic;
	public StudioEventEmitter battleMusic;
	public StudioEventEmitter campaignMusic;

	public string sfxBus = "bus:/SFX";
	public string musicBus = "bus:/Music";

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		RuntimeManager.GetBus(sfxBus).setFaderLevel(sfxVolume);
		RuntimeManager.GetBus(musicBus).setFaderLevel(musicVolume);
	}

	public void PlayUiSound(Type type) {
		int index = (int)type;
		if (uiSounds != null && index < uiSounds.Length && uiSounds[index] != null) {
			uiSounds[index].Play();
		}
	}

	public void SetInMenu() {
		PlayMusic(menuMusic);
	}

	public void SetInBattle() {
		PlayMusic(battleMusic);
	}

	public void SetInCampaign() {
		PlayMusic(campaignMusic);
	}

	/// <summary>
	/// Switches to that music; music already playing carries on.
	/// </summary>
	void PlayMusic(StudioEventEmitter music) {
		StudioEventEmitter[] allMusic = { menuMusic, battleMusic, campaignMusic };
		for (int i = 0; i < allMusic.Length; i++) {
			if (allMusic[i] != null && allMusic[i] != music) {
				allMusic[i].Stop();
			}
		}
		if (music != null && !music.IsPlaying()) {
			music.Play();
		}
	}

	public void SetSFXVolume(float volume) {
		PlayerPrefs.SetFloat(SFX_VOLUME_KEY, volume);
		RuntimeManager.GetBus(sfxBus).setFaderLevel(volume);
	}

	public void SetMusicVolume(float volume) {
		PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, volume);
		RuntimeManager.GetBus(musicBus).setFaderLevel(volume);
	}
}
