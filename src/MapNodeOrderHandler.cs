/*
 * Connects a map node object to the campaign order and selection system. It reports owner,
 * position and action availability from the underlying MapNode. It turns the two known order ids
 * into opening either the fleet purchase panel or the structure panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNodeOrderHandler : MonoBehaviour, ICampaignSelectable, IMenuSelectable
{
	public MapNodeObject node { get; private set; }
	bool selected;

	void Awake()
	{
		node = GetComponent<MapNodeObject>();
	}

	public List<CampaignOrder> GetOrders(Race.Type race)
	{
		List<CampaignOrder> orders = new List<CampaignOrder>();
		// Every race gets the same default orders; the race argument is not read. The items are
		// copied into a new list, so callers can change the list without touching the config
		// array.
		orders.AddRange(CampaignConfig.instance.defaultMapNodeOrders);
		return orders;
	}

	public void UseOrder(CampaignOrder order, CampaignRace user)
	{
        // Orders are ignored while order processing is running.
        if(CampaignOrderManager.instance.processing) return;

        if(order.orderId == "purchase_ships")
        {
            // Both panels are opened for the player's race, not for the user argument.
            CampaignPlayerManager.instance.buildFleetPanel.ShowBuildPanel(node.mapNode, CampaignPlayerManager.instance.GetPlayerRace());
		}
        else if(order.orderId == "purchase_building")
        {
            CampaignUIManager.instance.buildStructurePanel.DisplayMapNode(node.mapNode, CampaignPlayerManager.instance.playerRace);
        }
	}

	public bool HasAction()
	{
		return !node.mapNode.hasActed;
	}

	public Race.Type GetRace()
	{
		return node.mapNode.owner;
	}

	public void SetActionAvailable(bool available)
	{
		// Making an action available clears hasActed, and making it unavailable sets it.
		node.mapNode.hasActed = !available;
	}

	public Vector3 GetPosition()
	{
		return node.mapNode.position;
	}

	public void Deselect()
	{
	}

	public MapNode GetMapNode()
	{
		return node.mapNode;
	}

	public void SetSelected(bool newState)
	{
		selected = newState;
        node.selectionIndicator.SetActive(newState);
        if(selected)
        {
            // The popup manager is told only when the node becomes selected, not when it is
            // deselected.
            CampaignEventPopupManager.instance.HandleSelectedNode(node.mapNode);
        }
	}
}
