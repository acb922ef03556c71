using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Options panel entry - a single panel that shows up under the options buttons
/// </summary>
public class OptionsPanelEntry : MonoBehaviour {
	/// <summary>
	/// The color when this panel is selected.
	/// </summary>
	public Color selectedColor;

	/// <summary>
	/// The color when this panel is unselected.
	/// </summary>
	public Color unselectedColor;

	/// <summary>
	/// The panel shown while this entry is selected.
	/// </summary>
	public GameObject selectedPanel;

	/// <summary>
	/// The graphics associated with this panel
	/// </summary>
	Graphic[] graphics;

	/// <summary>
	/// If this panel is active
	/// </summary>
	bool selected;

	/// <summary>
	/// The callback to attach
	/// </summary>
	Action<OptionsPanelEntry> selectCallback;

	void Awake() {
		// Includes every Graphic in the children, on this object and below, so all of them are
		// recoloured together.
		graphics = GetComponentsInChildren<Graphic>();
	}

	/// <summary>
	/// Init the specified selectCallback.
	/// </summary>
	/// <param name="selectCallback">Select callback.</param>
	public void Init(Action<OptionsPanelEntry> selectCallback) {
		this.selectCallback = selectCallback;
	}

	/// <summary>
	/// Select this entry.
	/// </summary>
	public void Select() {
		// Init must be called first, or selectCallback is null. The owning panel does this in its
		// Awake.
		selectCallback(this);
	}

	/// <summary>
	/// Sets the selected state of this panel
	/// </summary>
	/// <param name="selected">If set to <c>true</c> selected.</param>
	public void SetSelected(bool selected) {
		this.selected = selected;
		// selectedPanel must be assigned. It is shown exactly while this entry is selected.
		selectedPanel.SetActive(selected);
		UpdateAppearance();
	}

	/// <summary>
	/// all children will have the same color, dependent on whether or not this panel is selected
	/// </summary>
	void UpdateAppearance() {
		for (int i = 0; i < graphics.Length; i++) {
			// selectedColor and unselectedColor overwrite every child graphic's color, including
			// text.
			graphics[i].color = selected ? selectedColor : unselectedColor;
		}
	}

}
