/*
 * One row in a fleet list. It shows the fleet's name and cost, and forwards choose and delete
 * actions to the callbacks given in Init, passing its own fleet.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CustomFleetEntry : MonoBehaviour
{
	public CustomFleet fleet {get; private set;}
	
	public Text fleetName;
	
	public Text frigateCount;
	
	public Text cruiserCount;
	
	public Text battleshipCount;

	public Text cost;

	Action<CustomFleet> deleteCallback;

	Action<CustomFleet> chooseCallback;

	public void Init(CustomFleet fleet, int target, Action<CustomFleet> deleteCallback, Action<CustomFleet> chooseCallback)
	{
		this.fleet = fleet;

		this.deleteCallback = deleteCallback;

		this.chooseCallback = chooseCallback;

		fleetName.text = fleet.fleetName;

		cost.text = fleet.cost.ToString();

		// Cost is coloured against the target. For example, with a target of 100, a cost of 90
		// turns yellow and 110 turns red. A cost of exactly 100 keeps the text's existing colour.
		if (fleet.cost < target)
		{
			cost.color = Color.yellow;
		}
		else if (fleet.cost > target)
		{
			cost.color = Color.red;
		}

		// The child UiFollowMouse gets Delete as its action.
		GetComponentInChildren<UiFollowMouse>().Init(Delete);
	}

	public void Choose()
	{
		chooseCallback(fleet);
	}

	public void Delete()
	{
		deleteCallback(fleet);
	}

	public void CleanupVisuals()
	{
		gameObject.AddComponent<DetachAndShrinkLayoutElement>().Init(0.4f);
	}
}
