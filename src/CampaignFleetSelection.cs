/*
 * Exposes a fleet to the campaign's selection and order menus. It finds the CampaignFleet on a
 * parent object, toggles a selection indicator, and sends each order id chosen in a menu to the
 * matching manager or UI panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignFleetSelection : MonoBehaviour, IMenuSelectable, ICampaignSelectable
{
	public GameObject selectionIndicator;

	public bool selected { get; private set; }
	public CampaignFleet fleet { get; private set; }

	void Awake()
	{
		fleet = GetComponentInParent<CampaignFleet>();
	}

	void Start()
	{
		SetSelected(false);
	}

	public void SetSelected(bool newState)
	{
		selected = newState;
		selectionIndicator.SetActive(newState);
		fleet.view.UpdateAppearance();
		// Selecting the fleet shows the move panel for it; Deselect clears that panel instead.
		if(selected)
			CampaignPlayerManager.instance.movePanel.DisplayMove(fleet, null);
	}

	public List<CampaignOrder> GetOrders(Race.Type race)
	{
		List<CampaignOrder> orders = new List<CampaignOrder>();
		orders.AddRange(CampaignConfig.instance.defaultFleetOrders);
		// The race type indexes the special-order array; a null entry means that race has no
		// special fleet order.
		if(CampaignConfig.instance.raceSpecialFleetOrders[(int)race] != null)
			orders.Add(CampaignConfig.instance.raceSpecialFleetOrders[(int)race]);
		return orders;
	}

	public void UseOrder(CampaignOrder order, CampaignRace user)
	{
		// Any order other than move discards the planned route. Only defend is issued at once, on
		// the current node. Refit, teleport and mitosis open panels, and move or an unknown id
		// does nothing further here.
		if(order.orderId != "move")
			fleet.SetPlannedMoves(null);
		if(order.orderId == "defend")
		{
			CampaignOrderManager.instance.UseOrder(order, fleet, fleet.currentNode);
		}
		else if(order.orderId == "refit")
			CampaignUIManager.instance.refitFleetPanel.ShowRefitPanel(fleet);
		else if(order.orderId == "teleport")
			CampaignUIManager.instance.teleportPanel.SetupTeleport(fleet);
		else if(order.orderId == "mitosis")
			CampaignPlayerManager.instance.buildFleetPanel.ShowBuildPanel(fleet, CampaignPlayerManager.instance.GetPlayerRace());
	}
	
	public bool HasAction()
	{
		return !fleet.hasActed;
	}
	
	public Race.Type GetRace()
	{
		return fleet.race;
	}

	public void SetActionAvailable(bool available)
	{
		fleet.SetActionAvailable(available);
	}

	public Vector3 GetPosition()
	{
		return fleet.currentNode.position;
	}

	public void Deselect()
	{
		CampaignPlayerManager.instance.movePanel.DisplayMove(null, null);
	}

	public MapNode GetMapNode()
	{
		return fleet.currentNode;
	}
}
