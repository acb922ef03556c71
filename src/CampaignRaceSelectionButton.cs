/*
 * Button that forwards clicks to a callback set by Init and shows or hides its selection box.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CampaignRaceSelectionButton : MonoBehaviour {

  public Image selectionBox;
  public Race.Type race;

  private bool selected;

  private Action<CampaignRaceSelectionButton> callback;

  public void Init(Action<CampaignRaceSelectionButton> callback) {
    this.callback = callback;
  }

  /// <summary>
  /// Init must run first, because the stored callback is invoked directly.
  /// </summary>
  public void Select() {
    callback(this);
  }

  public void SetSelected(bool selected) {
    this.selected = selected;
    selectionBox.gameObject.SetActive(selected);
  }
}
