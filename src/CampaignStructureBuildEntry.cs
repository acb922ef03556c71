/*
 * One build option for a single structure type on a map node. Init shows the option only when the
 * terrain allows the type and research permits the required level. It also makes the button
 * clickable only when the build is affordable. UpdateAppearance then fills the cost, income,
 * research, defense, description and icon for that level, applying the node owner's research
 * modifiers and the node's special property.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CampaignStructureBuildEntry : MonoBehaviour {

  public MapNode.Type type;
  public GameObject builtIcon;
  public Image backgroundImage;
  public Text costText;
  public Text incomeText;
  public Text researchText;
  public Text descriptionText;
  public Text defenseText;
  public Text nameText;
  public Image iconImage;
  public Color availableColor;
  public Color alreadyOwnedColor;

  private MapNode mapNode;
  private bool canAfford;

  private System.Action<CampaignStructureBuildEntry> selectCallback;
  private Color defaultIncomeColor;
  private Color defaultResearchColor;
  private Color defaultTitleColor;
  private bool initialized;

  public void Init(MapNode mapNode, bool canAfford, Action<CampaignStructureBuildEntry> selectCallback) {
    // Default text colours are captured only on the first Init. Later calls reuse this entry after
    // the colours may have been replaced with the property colour.
    if (!initialized) {
      initialized = true;
      defaultIncomeColor = incomeText.color;
      defaultResearchColor = researchText.color;
      defaultTitleColor = nameText.color;
    }
    this.mapNode = mapNode;
    this.selectCallback = selectCallback;
    this.canAfford = canAfford;

    // An unaffordable option can still be visible, but it can't be clicked; its cost is drawn in
    // red.
    gameObject.GetComponent<Button>().interactable = canAfford;
    if (CampaignOrder.IsLegal(type, mapNode.terrain, mapNode.specialProperty) && CanUnlockLevel()) {
      gameObject.SetActive(true);
      UpdateAppearance();
    }
    else {
      gameObject.SetActive(false);
    }
  }

  public void Select() {
    selectCallback(this);
  }

  private bool CanUnlockLevel() {
    // If the node already has this type, the option is an upgrade to the next rank; otherwise it
    // builds level 0. For example, an owned type at rank 1 checks level 2.
    int level = mapNode.type == type ? mapNode.rank + 1 : 0;
    return CampaignPlayerManager.instance.GetPlayerRace().research.CanBuildType(type, level);
  }

  private void UpdateAppearance() {
    int level = mapNode.type == type ? mapNode.rank + 1 : 0;
    backgroundImage.color = mapNode.type == type ? alreadyOwnedColor : availableColor;
    builtIcon.gameObject.SetActive(mapNode.type == type);
    // Cost is the level's base cost times the owner's building cost modifier, rounded. For
    // example, 200 with a modifier of 0.9 shows 180.
    costText.text = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].buildCost[level]
      * CampaignMapManager.instance.GetCampaignRace(mapNode.owner).research.GetBuildingCostModifer()).ToString();
    // Incomes are scaled by one plus the property modifier. For example, 10 with a modifier of 0.5
    // shows 15.
    incomeText.text = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].creditIncome[level] * (1 + mapNode.specialProperty.incomeModifier)).ToString();
    researchText.text = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].researchIncome[level] * (1 + mapNode.specialProperty.researchModifier)).ToString();
    // Defense adds the owner's flat research bonus to the level's maximum.
    defenseText.text = (CampaignConfig.instance.typeInfo[(int)type].maxDefensiveAmount[level]
      + CampaignMapManager.instance.GetCampaignRace(mapNode.owner).research.GetBuildingDefenseBonus()).ToString();
    costText.color = canAfford ? Color.white : Color.red;
    descriptionText.text = CampaignConfig.instance.typeInfo[(int)type].descriptions[level];
    nameText.text = CampaignConfig.instance.typeInfo[(int)type].actionDescriptions[level];
    iconImage.sprite = CampaignConfig.instance.typeInfo[(int)type].icons[level];
    // A non-zero modifier is highlighted in the property's display colour.
    if (mapNode.specialProperty.incomeModifier != 0) {
      incomeText.color = mapNode.specialProperty.displayColor;
    }
    else {
      incomeText.color = defaultIncomeColor;
    }

    if (mapNode.specialProperty.researchModifier != 0) {
      researchText.color = mapNode.specialProperty.displayColor;
    }
    else {
      researchText.color = defaultResearchColor;
    }
    // Planets on non-Planetary terrain take the property's colour in their title.
    if (type == MapNode.Type.Planet && mapNode.terrain != MapNode.TerrainType.Planetary) {
      nameText.color = mapNode.specialProperty.displayColor;
    }
    else {
      nameText.color = defaultTitleColor;
    }
  }
}
