/*
 * Keeps one PowerButton per power in PowerManager.instance.currentPowers, refreshed on the static
 * OnUpdatePowers event, and each frame shows the controlling player's order pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's command panel: a PowerButton for each of PowerManager's powers, laid out again
/// whenever they change, and the player's order pool.
/// </summary>
public class CommandPanel : MonoBehaviour
{
	public GameObject powerButtonPrefab;
	public Transform grid;
	public Text orderPoolText;
	/// <summary>
	/// This pool only grows: buttons beyond the current power count are hidden, never destroyed.
	/// </summary>
	readonly List<PowerButton> buttons = new List<PowerButton>();

	void Awake()
	{
		PowerManager.OnUpdatePowers += UpdatePowers;
	}

	void OnDestroy()
	{
		// Unsubscribing keeps the static event from calling a destroyed panel.
		PowerManager.OnUpdatePowers -= UpdatePowers;
	}

	void UpdatePowers()
	{
		List<Power> powers = PowerManager.instance.currentPowers;
		while (buttons.Count < powers.Count)
			buttons.Add(Instantiate(powerButtonPrefab, grid, false).GetComponent<PowerButton>());
		for (int i = 0; i < buttons.Count; i++)
		{
			// With 5 buttons and 3 powers, buttons 3 and 4 are hidden and skipped.
			buttons[i].gameObject.SetActive(i < powers.Count);
			if (i >= powers.Count) continue;
			buttons[i].SetPower(powers[i]);
			buttons[i].name = powers[i].id;
			buttons[i].GetComponentInChildren<Text>().text = powers[i].powerName + " (" + powers[i].orderCost + ")";
		}
	}

	void Update()
	{
		Player player = PlayerManager.instance != null ? PlayerManager.instance.controllingPlayer : null;
		// PowerManager.instance is read only when a player exists, and the pool shows one decimal,
		// e.g. 4.56 as 4.6.
		orderPoolText.text = player != null && PowerManager.instance.currentPowers.Count > 0 ? "Orders " + player.orderPool.ToString("0.0") : "";
	}
}
