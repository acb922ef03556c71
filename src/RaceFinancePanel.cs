using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's economy: credits, income from structures, fleet upkeep, net income and research
/// income, as CampaignRaceEconomy works them out.
/// </summary>
public class RaceFinancePanel : MonoBehaviour
{
	public Text creditsText;
	public Text structureIncomeText;
	public Text upkeepText;
	public Text incomeText;
	public Text researchIncomeText;

	public void ShowEconomyPanel()
	{
		gameObject.SetActive(true);

		CampaignRace race = CampaignPlayerManager.instance.GetPlayerRace();
		race.raceEconomy.UpdateIncome();

		int structureIncome = 0;
		List<MapNode> mapNodes = CampaignMapManager.instance.mapNodes;
		for (int i = 0; i < mapNodes.Count; i++)
		{
			if (mapNodes[i].owner == race.type)
				structureIncome += mapNodes[i].GetIncome();
		}

		creditsText.text = race.raceEconomy.credits.ToString();
		structureIncomeText.text = "+" + structureIncome;
		// Upkeep is whatever the fleets take off the structures' income.
		upkeepText.text = "-" + (structureIncome - race.raceEconomy.income);
		incomeText.text = (race.raceEconomy.income >= 0 ? "+" : "") + race.raceEconomy.income;
		incomeText.color = race.raceEconomy.income >= 0 ? Color.white : Color.red;
		researchIncomeText.text = "+" + race.raceEconomy.researchIncome;
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
