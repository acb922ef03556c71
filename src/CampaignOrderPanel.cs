/*
 * Shows the orders available for the selected campaign system or fleet and the buttons for moving
 * between selections. DisplayOrders stores the selection and its map node and checks whether the
 * player owns that node. It then sets up the buttons, fills the pooled order entries and writes
 * the description. The panel stays visible only while something is selected, and Update hides it
 * once the selection is cleared. Each bound entry gets HandleOrder and FailOrder as callbacks, and
 * the button handlers pass selection changes to CampaignUIManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class CampaignOrderPanel : MonoBehaviour
{
	public GameObject grid;

	public GameObject selectWorldButton;
	public GameObject selectFleetButton;
	public GameObject selectNextFleetButton;
	public GameObject viewFleetButton;
	public GameObject multiMoveButton;

	public Text panelDescription;

	public float textSpace = 0f;
	/// <summary>
	/// A fixed pool of entry widgets matched to orders by index; orders past its count are never
	/// shown.
	/// </summary>
	public List<CampaignOrderEntry> entries;

	public float zPos;

	private ICampaignSelectable currentlySelecting;
	private MapNode mapNode;

	private bool friendly;

	private void Awake()
	{
		// Starts hidden until DisplayOrders selects something.
		gameObject.SetActive(false);
	}

	public void DisplayOrders(List<CampaignOrder> orders, ICampaignSelectable selectable)
	{
		currentlySelecting = selectable;

		if(currentlySelecting != null)
		{
			mapNode = currentlySelecting.GetMapNode();

			friendly = mapNode.owner == CampaignPlayerManager.instance.playerRace;

			if (friendly)
			{
				SetupButtons(currentlySelecting is CampaignFleetSelection);

				DisplayNew(orders, currentlySelecting);
			}
			else
			{
				// Enemy selections get an empty order list so every entry is hidden; SetupButtons
				// still runs and turns every button off, because each button condition requires
				// friendly.
				SetupButtons(currentlySelecting is CampaignFleetSelection);
				DisplayNew(new List<CampaignOrder>(), currentlySelecting);
			}

			SetupDescription(currentlySelecting is CampaignFleetSelection);
		}
		else
		{
			mapNode = null;
		}

		gameObject.SetActive(currentlySelecting != null);
	}

	private void SetupDescription(bool isFleet)
    {
        // Only systems on empty terrain stop here; a fleet on an empty node falls through to the
        // normal text.
        if(mapNode.terrain == MapNode.TerrainType.Empty && isFleet == false)
        {
            panelDescription.text = "Empty System \n\nNo Action Available";
            return;
        }

		if (friendly)
		{
			
			if (currentlySelecting.HasAction())
			{
                panelDescription.text = (isFleet ? "Fleet Selected\n\n" : "System Selected\n\n")+  "Action Available";
			}
			else
			{
				panelDescription.text = (isFleet ? "Fleet Selected\n\n" : "System Selected\n\n") + "Action Used";
			}
		}
		else
		{
            panelDescription.text = isFleet ? "Enemy Fleet Selected\n\nNo Action Available" : "Enemy System Selected\n\nNo Action Available";
		}
	}

	private void SetupButtons(bool isFleet)
	{
		selectWorldButton.SetActive(false);
		selectFleetButton.SetActive(false);
		viewFleetButton.SetActive(false);
		selectNextFleetButton.SetActive(false);
		multiMoveButton.SetActive(false);

		selectWorldButton.SetActive(isFleet && friendly);
        // The cast runs only when isFleet is true, because && stops at the first false operand.
        multiMoveButton.SetActive(isFleet && friendly && !((CampaignFleetSelection)currentlySelecting).fleet.hasActed);
		selectFleetButton.SetActive(!isFleet && mapNode.occupiers.Count > 0 && friendly);
		
		viewFleetButton.SetActive(isFleet && friendly);
		// Cycling needs at least two fleets on the node.
		selectNextFleetButton.SetActive(isFleet && mapNode.occupiers.Count > 1 && friendly);
	}

    private void DisplayNew(List<CampaignOrder> orders, ICampaignSelectable selectable)
    {
		for(int a = 0; a < entries.Count; a++)
		{
			// Order a always goes to entry a, so an illegal order leaves its entry hidden rather
			// than shifting later orders up.
			if(a < orders.Count && orders[a].IsLegal(selectable))
			{
                entries[a].gameObject.SetActive(false);
                entries[a].Init(orders[a], selectable.HasAction(), 
                                new System.Action<CampaignOrder> (HandleOrder),
                                new System.Action<CampaignOrder> (FailOrder));
			}
			else
			{
				entries[a].gameObject.SetActive(false);
			}
		}
		
		// Counts every active grid child with a LayoutElement that isn't ignoring layout. For
		// example, three bound entries plus one hidden entry give a total of 3.
		int total = 0;
		for(int a = 0; a < grid.transform.childCount; a++)
		{
			LayoutElement layoutElement = grid.transform.GetChild(a).gameObject.GetComponent<LayoutElement>();
			if(layoutElement != null && !layoutElement.ignoreLayout && grid.transform.GetChild(a).gameObject.activeSelf) total++;
		}
		
		ResizeGrid(total);
		
		if(orders.Count > entries.Count) Debug.LogError("UI can't handle this many potential orders");

    }
	
	private void ResizeGrid(int numEntries)
	{
		// The first entry serves as the size template, so the pool must hold at least one entry.
		UiHelper.ResizeHorizontalGrid(grid, entries[0].gameObject, numEntries, textSpace);
	}

	public void HidePanel()
	{
		gameObject.SetActive(false);
	}

	private void HandleOrder(CampaignOrder order)
	{
		// Only one order is processed at a time; clicks made while another is running are refused
		// with a message.
		if(CampaignOrderManager.instance.processing)
		{
			CampaignOrderManager.instance.phasePanel.ShowPhase("Processing other order...", 1f);
			return;
		}

		if(currentlySelecting != null)
		{
			currentlySelecting.UseOrder(order, CampaignMapManager.instance.GetCampaignRace(CampaignPlayerManager.instance.playerRace));
			CampaignOrderManager.OnPlayerOrderUsed(order);
			
		}
	}
	
	private void FailOrder(CampaignOrder order)
	{
		// Shows a message only for no selection or a spent action; any other failure is silent.
		if(currentlySelecting == null)
		{
			CampaignOrderManager.instance.phasePanel.ShowPhase("Nothing selected...", 2f);
		}
		else if(!currentlySelecting.HasAction())
		{
			CampaignOrderManager.instance.phasePanel.ShowPhase("Unit has already acted this turn...", 2f);
		}
	}

	public void SelectWorld()
	{
		CampaignUIManager.instance.SelectNode(mapNode);
	}

	public void SelectFleet()
	{
		if(mapNode != null && mapNode.occupiers.Count > 0)
		{
			SelectFirstAvailable();
		}
	}

	public void ViewFleet()
	{
		if(currentlySelecting != null && currentlySelecting is CampaignFleetSelection)
		{
			CampaignUIManager.instance.fleetViewPanel.ShowFleet(((CampaignFleetSelection) currentlySelecting).fleet);
		}
	}

	public void SelectNextFleet()
	{
		if(mapNode != null && mapNode.occupiers.Count > 0)
		{
			// The index ends one past the last selected occupier. With three fleets, selecting the
			// second gives 2, the third; selecting the third gives 3, which wraps to 0; with none
			// selected it stays 0.
			int index = 0;

			for(int a = 0; a < mapNode.occupiers.Count; a++)
			{
				if(mapNode.occupiers[a].GetComponentInChildren<CampaignFleetSelection>().selected)
				{
					index = a + 1;
				}
			}

			if(index >= mapNode.occupiers.Count)
			{
				CampaignUIManager.instance.SelectFleet(mapNode.occupiers[0]);
			}
			else
			{
				CampaignUIManager.instance.SelectFleet(mapNode.occupiers[index]);
			}
		}
	}

	public void HandleMultiMove()
	{
		if(currentlySelecting != null && currentlySelecting is CampaignFleetSelection)
		{
			CampaignPlayerManager.instance.movePanel.DisplayMultiMove(((CampaignFleetSelection)currentlySelecting).fleet);
		}
	}

	private void SelectFirstAvailable()
	{
		// Prefers the first fleet that hasn't acted and falls back to the first occupier.
		for(int a = 0; a < mapNode.occupiers.Count; a++)
		{
			if(!mapNode.occupiers[a].hasActed)
			{
				CampaignUIManager.instance.SelectFleet(mapNode.occupiers[a]);
				return;
			}
		}

		CampaignUIManager.instance.SelectFleet(mapNode.occupiers[0]);
	}

	void Update()
	{
		if(currentlySelecting == null)
		{
			gameObject.SetActive(false);
		}
	}

	public void FlashOrder(string orderId)
	{
		for(int a = 0; a < entries.Count; a++)
		{
			// Only visible entries are flashed.
			if(entries[a].gameObject.activeSelf)
			{
				entries[a].FlashArrow(orderId);
			}
		}
	}
}
