/*
 * Mirrors the sfx or music volume from SoundConfig on a child Slider with a percentage label, and
 * sends slider changes back through the SoundConfig instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundSlider : MonoBehaviour {
	public Text percentageText;
	public bool sfx;
	private Slider slider;
	private bool initialized;

	/// <summary>
	/// Later enables re-read the volume so changes made elsewhere appear; the first setup waits for
	/// Start.
	/// </summary>
	void OnEnable() {
		if (initialized) {
			Setup();
		}
	}

	void Start() {
		Setup();
	}

	private void Setup() {
		initialized = true;
		slider = GetComponentInChildren<Slider>();
		SetText(sfx ? SoundConfig.sfxVolume : SoundConfig.musicVolume);
		slider.value = sfx ? SoundConfig.sfxVolume : SoundConfig.musicVolume;
	}

	private void SetText(float value) {
		percentageText.text = Mathf.RoundToInt(value * 100).ToString() + "%";
	}

	public void ChangeValue() {
		SetText(slider.value);
		SetVolume(slider.value);
	}

	/// <summary>
	/// The sfx flag picks which volume every change goes to.
	/// </summary>
	private void SetVolume(float newValue) {
		if (sfx) {
			SoundConfig.instance.SetSFXVolume(newValue);
		} else {
			SoundConfig.instance.SetMusicVolume(newValue);
		}
	}
}
