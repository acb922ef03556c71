/*
 * Binds a child Slider to a float stored in PlayerPrefs under valueKey, showing it as a rounded
 * percentage and saving every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionSlider : MonoBehaviour {
	public Text percentageText;
	public string valueKey;
	public float defaultValue;
	private Slider slider;
	private bool initialized;

	/// <summary>
	/// Start does the first setup, so this only reloads the stored value on later re-enables.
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
		slider.value = PlayerPrefs.GetFloat(valueKey, defaultValue);
		SetText(slider.value);
	}

	private void SetText(float value) {
		// A value of 0.456 shows as "46%".
		percentageText.text = Mathf.RoundToInt(value * 100).ToString() + "%";
	}

	public void ChangeValue() {
		SetText(slider.value);
		SaveValue(slider.value);
	}

	private void SaveValue(float newValue) {
		PlayerPrefs.SetFloat(valueKey, newValue);
	}
}
