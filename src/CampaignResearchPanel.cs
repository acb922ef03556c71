/*
 * Research screen with three mutually exclusive views: the current research's progress, a list of
 * next-level choices, or the finished panel. Display picks between progress and choices based on
 * whether the player race is already researching. Choosing a list entry fills the description
 * area. StartSelected then starts that path and closes the screen with a phase message.
 */
using UnityEngine;
using System.Collections.Generic;
using VectorMath = Vectrosity.VectorMath;
using Vectrosity;
using UnityEngine.UI;

public class CampaignResearchPanel : MonoBehaviour {

  public GameObject choseResearchPanel;
  public GameObject currentResearchPanel;
  public CampaignFinishedResearchPanel finishedPanel;
  public GameObject grid;
  public GameObject allUnlockedText;
  public Text description;
  public Text descriptionTitleText;
  public Slider currentProgress;
  public Text currentProgressText;
  public Text currentResearch;
  public Text descriptionTimeText;
  public Text descriptionCostText;
  public Button buySelectedButton;

  public Text currentResearchDescription;
  public Text currentResearchIncome;

  private CampaignResearchEntry selected;

  private List<CampaignResearchEntry> researchEntries = new List<CampaignResearchEntry>();

  /// <summary>
  /// The popup manager instance can be null, so it is checked before the research screen is
  /// reported closed.
  /// </summary>
  private void OnDisable() {
    if (CampaignEventPopupManager.instance != null) {
      CampaignEventPopupManager.instance.CloseResearchScreen();
    }
  }

  public void Display() {
    gameObject.SetActive(true);

    CampaignEventPopupManager.instance.CheckOpenedResearchScreen();

    // While research is running, only its progress is shown; the choice list appears only when
    // nothing is in progress.
    if (CampaignPlayerManager.instance.GetPlayerRace().research.currentlyResearching) {
      ShowCurrentResearch();
    }
    else {
      PopulateResearch();
    }
    CampaignUIManager.instance.ReleaseSelection(false);
  }

  public void DisplayFinished() {
    currentResearchPanel.SetActive(false);
    choseResearchPanel.SetActive(false);
    finishedPanel.ShowExisting();
  }

  void PopulateResearch() {
    currentResearchPanel.SetActive(false);
    finishedPanel.gameObject.SetActive(false);
    choseResearchPanel.SetActive(true);

    currentResearchIncome.text = CampaignPlayerManager.instance.GetPlayerRace().raceEconomy.researchIncome.ToString();

    // Rebuilding starts by destroying the previous entries and clearing the selection, so repeated
    // calls don't stack rows.
    for (int i = 0; i < researchEntries.Count; i++) {
      Destroy(researchEntries[i].gameObject);
    }
    researchEntries.Clear();
    selected = null;

    List<ResearchEntry> availableChoices = CampaignPlayerManager.instance.GetPlayerRace().research.GetAvailableChoices();

    for (int i = 0; i < availableChoices.Count; i++) {
      // Each choice is listed at the level after its current unlock level, since that is the level
      // researching it would grant.
      AddEntry(availableChoices[i].currentUnlockLevel + 1, availableChoices[i]);
    }

    allUnlockedText.SetActive(availableChoices.Count == 0);

    // The first entry is preselected so the description and buy button are filled; with no
    // choices, the all-unlocked text shows instead.
    if (researchEntries.Count > 0) {
      SelectEntry(researchEntries[0]);
    }
  }

  void ShowCurrentResearch() {
    currentResearchPanel.SetActive(true);
    choseResearchPanel.SetActive(false);
    finishedPanel.gameObject.SetActive(false);

    ResearchEntry currentEntry = CampaignPlayerManager.instance.GetPlayerRace().research.GetEntry(CampaignPlayerManager.instance.GetPlayerRace().research.currentResearchType);

    // Progress is the amount researched divided by the next level's cost. For example, 40 of 100
    // gives a slider value of 0.4 and the text "40 of 100".
    currentProgress.value = (float)CampaignPlayerManager.instance.GetPlayerRace().research.amountResearched /
      (float)currentEntry.researchPath.researchCosts[currentEntry.currentUnlockLevel + 1];
    currentProgressText.text = CampaignPlayerManager.instance.GetPlayerRace().research.amountResearched.ToString() + " of " +
      currentEntry.researchPath.researchCosts[currentEntry.currentUnlockLevel + 1].ToString();
    currentResearch.text = currentEntry.researchPath.researchNames[currentEntry.currentUnlockLevel + 1];
    currentResearchDescription.text = currentEntry.researchPath.researchDescriptions[currentEntry.currentUnlockLevel + 1];
  }

  /// <summary>
  /// Both arguments are ignored; the screen is just redisplayed for the new state.
  /// </summary>
  public void ShowFinishedResearch(int unlockLevel, ResearchPath.Type type) {
    Display();
  }

  void AddEntry(int level, ResearchEntry entry) {
    GameObject go = Instantiate(CampaignUiConfig.instance.campaignResearchEntryPrefab);
    go.GetComponent<CampaignResearchEntry>().Init(level, entry, SelectEntry);
    researchEntries.Add(go.GetComponent<CampaignResearchEntry>());
    // Passing false keeps the prefab's local layout when it is placed under the grid.
    go.transform.SetParent(grid.transform, false);
  }

  /// <summary>
  /// Accepts null: the previous entry is deselected, and the description area is then hidden with
  /// the buy button disabled.
  /// </summary>
  void SelectEntry(CampaignResearchEntry entry) {
    if (selected != null) {
      selected.SetSelected(false);
    }
    selected = entry;
    if (selected != null) {
      selected.SetSelected(true);
    }
    ShowDescription(selected);
  }

  /// <summary>
  /// Does nothing without a selection. Otherwise it starts the path, hides this panel and announces
  /// the next level's name for 3 seconds.
  /// </summary>
  public void StartSelected() {
    if (selected != null) {
      CampaignPlayerManager.instance.GetPlayerRace().research.StartResearch(selected.entry.researchPath.type);
      gameObject.SetActive(false);
      CampaignOrderManager.instance.phasePanel.ShowPhase("Starting research of " + selected.entry.researchPath.researchNames[selected.entry.currentUnlockLevel + 1], 3f);
    }
  }

  public void CancelCurrent() {
    CampaignPlayerManager.instance.GetPlayerRace().research.CancelCurrent();
    // After cancelling, Display finds nothing in progress and shows the choice list again.
    Display();
  }

  void UpdateAppearance() {
    for (int i = 0; i < researchEntries.Count; i++) {
      researchEntries[i].UpdateAppearance();
    }
  }

  /// <summary>
  /// entry.number is the level index into the path's name, description and cost arrays.
  /// </summary>
  void ShowDescription(CampaignResearchEntry entry) {
    description.gameObject.SetActive(entry != null);
    descriptionTitleText.gameObject.SetActive(entry != null);
    descriptionTimeText.gameObject.SetActive(entry != null);
    descriptionCostText.gameObject.SetActive(entry != null);
    buySelectedButton.interactable = entry != null;
    if (entry != null) {
      description.text = entry.entry.researchPath.researchDescriptions[entry.number];
      descriptionTitleText.text = entry.entry.researchPath.researchNames[entry.number];
      descriptionCostText.text = entry.entry.researchPath.researchCosts[entry.number].ToString();
      descriptionTimeText.text = Mathf.CeilToInt((float)entry.entry.researchPath.researchCosts[entry.number] / (float)CampaignPlayerManager.instance.GetPlayerRace().raceEconomy.researchIncome).ToString();
    }
  }
}
