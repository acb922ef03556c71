/*
 * One row in the research list for a single level of a research path. It shows the level's name,
 * cost and estimated turns, and reports clicks to the callback passed to Init. The background
 * colour follows the selected flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CampaignResearchEntry : MonoBehaviour {

  public Image background;
  public Text researchName;
  public Text researchCost;
  public Text turnsTakenText;

  public Color availableColor;
  public Color selectedColor;

  public int number { get; private set; }
  public ResearchEntry entry { get; private set; }

  private Action<CampaignResearchEntry> selectedCallback;
  private bool selected;


  public void Init(int number, ResearchEntry entry, Action<CampaignResearchEntry> callback, bool alreadyResearched = false) {
    this.number = number;
    this.entry = entry;
    turnsTakenText.gameObject.SetActive(!alreadyResearched);
    // Turns are the level's cost divided by the player race's research income, rounded up. For
    // example, cost 100 at income 30 gives 3.33, shown as 4. The count is hidden for levels
    // already researched.
    turnsTakenText.text = Mathf.CeilToInt((float)entry.researchPath.researchCosts[number] / (float)CampaignPlayerManager.instance.GetPlayerRace().raceEconomy.researchIncome).ToString();

    researchName.text = entry.researchPath.researchNames[number];
    researchCost.text = entry.researchPath.researchCosts[number].ToString();
    selectedCallback = callback;
    UpdateAppearance();
  }

  public void Select() {
    selectedCallback(this);
  }

  public void SetSelected(bool selected) {
    this.selected = selected;
    UpdateAppearance();
  }

  public void UpdateAppearance() {
    if (selected) {
      background.color = selectedColor;
    }
    else {
      background.color = availableColor;
    }
  }
}
