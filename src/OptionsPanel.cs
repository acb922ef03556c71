using UnityEngine;

/// <summary>
/// Options panel with sub panels
/// </summary>
public class OptionsPanel : MonoBehaviour {

	/// <summary>
	/// All sub panels to this panel
	/// </summary>
	OptionsPanelEntry[] entries;

	void Awake() {
		// Takes the entries once. Entries added later are not managed.
		entries = GetComponentsInChildren<OptionsPanelEntry>();
		for (int i = 0; i < entries.Length; i++) {
			// Each entry calls back here, so only one entry is selected at a time.
			entries[i].Init(SelectEntry);
		}
	}

	/// <summary>
	/// select a single entry, de-selecting all others
	/// </summary>
	/// <param name="entry">Entry.</param>
	void SelectEntry(OptionsPanelEntry entry) {
		for (int i = 0; i < entries.Length; i++) {
			if (entry == entries[i]) {
				entries[i].SetSelected(true);
			} else {
				entries[i].SetSelected(false);
			}
		}
	}
}
