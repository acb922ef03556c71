/*
 * After each race's order phase, checks whether that race has lost or won. It loses when it has no
 * homeworld or planet and no fleets, and wins with enough homeworlds or a large enough share of
 * scoring nodes. Either outcome pauses the turn loop and shows the matching screen, and a loss
 * also marks the race as lost so the turn order skips it. Once gameWon is set, through RestartGame
 * or SetWon, no further checks run.
 */
using System;
using UnityEngine;

public class CampaignVictoryManager : MonoBehaviour
{
	public static CampaignVictoryManager instance;
    public CampaignRaceLostScreen raceLostScreen;
    public GameObject playerLostScreen;
    public GameObject playerWonScreen;

	public int numHomeworldsControlledToWin;
	public float percentMapControlled;
    public bool gameWon = false;

	void Awake()
	{
		instance = this;
        CampaignTurnManager.OnFinishOrderPhase += CheckRaceState;
	}

    void OnDestroy()
    {
        CampaignTurnManager.OnFinishOrderPhase -= CheckRaceState;
    }

	void CheckRaceState(Race.Type race)
	{
        if (gameWon)
        {
            return;
        }

		// Both checks always run, and a loss takes precedence when both are true.
		bool lost = CheckLost(race);
		bool won = CheckWon(race);

		if(lost || won)
		{
            CampaignTurnManager.instance.SetPause(true);

			if(lost)
			{
                if(race == CampaignPlayerManager.instance.playerRace)
                {
                    playerLostScreen.gameObject.SetActive(true);
                }
                else
                {
                    raceLostScreen.DisplayRaceDestroyed(race);
                }

                CampaignMapManager.instance.GetCampaignRace(race).SetLost(true);
			}
			else
			{
                // Another race reaching the win condition is the player's defeat.
                if(race == CampaignPlayerManager.instance.playerRace)
                {
                    playerWonScreen.SetActive(true);
                }
                else
                {
                    playerLostScreen.SetActive(true);
                }
			}
		}
	}

	/// <summary>
	/// Owning any Homeworld or Planet node keeps the race alive; without one, it survives only
	/// while it has at least one fleet.
	/// </summary>
	bool CheckLost(Race.Type race)
	{
		CampaignRace campaignRace = CampaignMapManager.instance.GetCampaignRace(race);
		for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
		{
			if(CampaignMapManager.instance.mapNodes[i].owner == race)
			{
				if(CampaignMapManager.instance.mapNodes[i].type == MapNode.Type.Homeworld || CampaignMapManager.instance.mapNodes[i].type == MapNode.Type.Planet)
				{
					return false;
				}
			}
		}

        if (campaignRace.raceAi.GetFleets().Count > 0)
        {
            return false;
        }

		return true;
	}

	bool CheckWon(Race.Type race)
	{
		CampaignRace campaignRace = CampaignMapManager.instance.GetCampaignRace(race);
		float numNodesOwned = 0;
		int numHomeworlds = 0;

		for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
		{
			if(CampaignMapManager.instance.mapNodes[i].owner == race && CampaignMapManager.instance.mapNodes[i].terrain != MapNode.TerrainType.Empty)
			{
				numNodesOwned ++;

				if(CampaignMapManager.instance.mapNodes[i].type == MapNode.Type.Homeworld)
				{
					numHomeworlds ++;
				}
			}
		}

		if(numHomeworlds >= numHomeworldsControlledToWin)
		{
			return true;
		}

		// numNodesOwned is a float, so the division is fractional and percentMapControlled acts as
		// a fraction. For example, 0.5 with 12 of 24 scoring nodes owned gives 0.5 and counts as a
		// win. Only owned nodes with non-empty terrain are counted.
		if(percentMapControlled <= numNodesOwned / CampaignMapManager.instance.scoringNodes)
		{
			return true;
		}

		return false;
	}

    /// <summary>
    /// Setting gameWon stops all later checks; the method then unpauses the turn loop and hides
    /// every result screen so play continues.
    /// </summary>
    public void RestartGame()
    {
        gameWon = true;

        CampaignTurnManager.instance.SetPause(false);
        raceLostScreen.gameObject.SetActive(false);
        playerLostScreen.SetActive(false);
        playerWonScreen.SetActive(false);
    }

    public void SetWon(bool newState)
    {
        gameWon = newState;
    }
}
