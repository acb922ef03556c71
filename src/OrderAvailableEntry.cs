/*
 * Shows one campaign selectable as a row in the strip: a race-coloured icon, the fleet strength
 * when the entry is a CampaignFleetSelection, and a marker when it still has orders. A click, or
 * Select, passes the entry and this row to the callback given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One selectable (a fleet) at the selected map node in the available-orders strip.
/// </summary>
public class OrderAvailableEntry : MonoBehaviour, IPointerClickHandler
{
	public Image icon;
	public Text strengthText;
	public GameObject selectedObject;
	public GameObject actionAvailableObject;

	public ICampaignSelectable entry { get; private set; }
	MapNode mapNode;
	Action<ICampaignSelectable, OrderAvailableEntry> selectCallback;

	public void Init(ICampaignSelectable entry, MapNode mapNode, Action<ICampaignSelectable, OrderAvailableEntry> selectCallback)
	{
		this.entry = entry;
		this.mapNode = mapNode;
		this.selectCallback = selectCallback;

		if (icon != null)
			icon.color = RaceConfig.instance.GetRaceColor(entry.GetRace());
		CampaignFleetSelection fleetSelection = entry as CampaignFleetSelection;
		if (strengthText != null)
			strengthText.text = fleetSelection != null ? fleetSelection.fleet.strength.ToString() : string.Empty;
		if (actionAvailableObject != null)
			actionAvailableObject.SetActive(HasOrders());
		// Every row starts unselected.
		SetSelected(false);
	}

	/// <summary>
	/// Only the player's own selectables that have not acted have orders to give.
	/// </summary>
	public bool HasOrders()
	{
		return entry != null && entry.GetRace() == CampaignPlayerManager.instance.playerRace && entry.HasAction();
	}

	public void SetSelected(bool selected)
	{
		if (selectedObject != null)
			selectedObject.SetActive(selected);
	}

	public void Select()
	{
		// Init must run first: before it, selectCallback is null and calling it throws.
		selectCallback(entry, this);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Select();
	}
}
