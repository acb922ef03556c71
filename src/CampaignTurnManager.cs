/*
 * Runs the campaign turn loop as a coroutine. Each pass waits out any pause, raises
 * OnStartOrderPhase for the current race, shows a banner and autosaves. It then waits until that
 * race reports finished orders, raises OnFinishOrderPhase, and moves to the next race that hasn't
 * lost. The turn number increases only when the player race's phase begins. When the game resumes
 * from a save after a battle, StartGame marks loading finished only once battle processing ends.
 */
using System;
using System.Collections;
using UnityEngine;
using RAIN.Core;
using RAIN.Motion;
using RAIN.Navigation.Graph;
using RAIN.Navigation;

public class CampaignTurnManager : MonoBehaviour
{
	public const int FIRST_TURN = 1;
	/// <summary>
	/// Empty delegates let the loop invoke these events without subscribers.
	/// </summary>
	public static Action<Race.Type> OnStartOrderPhase = (a) => { };
	public static Action<Race.Type> OnFinishOrderPhase = (a) => { };

	public static CampaignTurnManager instance;
	public Race.Type turn;
	public int turnNumber;
	public bool playing;
	public bool paused;
	public bool finishedLoading;
	CampaignRace currentRace;
	/// <summary>
	/// Set by SetSaved; the next phase start then skips the turn number increment once and clears
	/// the flag.
	/// </summary>
	bool saved = false;

	void Awake()
	{
		instance = this;
	}

    public void StartGame()
    {
        CameraRig.instance.SetStartingPosition(CampaignPlayerManager.instance.GetPlayerRace().homeworld.position);
        CampaignUIManager.instance.RemoveLoadingPanel();
        StartCoroutine(ManageGame());
        if (SceneData.Instance.usingSave && SceneData.Instance.finishedBattle)
        {
            CampaignOrderManager.instance.HandleBattle();
            StartCoroutine(WaitForBattle());
        }
        else
        {
            finishedLoading = true;
        }
    }

    IEnumerator WaitForBattle()
    {
        while (CampaignOrderManager.instance.processing)
        {
            yield return null;
        }

        finishedLoading = true;
    }

	IEnumerator ManageGame()
	{
		playing = true;

		// The pause flag is checked only at the top of a pass, so a pause requested mid-phase
		// takes effect once the current race finishes its orders.
		while(playing)
		{
			while(paused)
			{
				yield return null;
			}

			currentRace = CampaignMapManager.instance.GetCampaignRace(turn);

			if (saved)
            {
                saved = false;
            }
            else if(currentRace.type == CampaignPlayerManager.instance.playerRace)
			{
				turnNumber ++;
			}

			OnStartOrderPhase(turn);

			if(currentRace.type == CampaignPlayerManager.instance.playerRace)
			{
				CampaignOrderManager.instance.phasePanel.ShowPhase("Turn " + turnNumber, 3);
			}
			else
			{
                CampaignOrderManager.instance.phasePanel.ShowPhase(RaceConfig.instance.races[(int)turn].raceName + "'s turn", 1);
			}

            // Saves at the start of every race's phase, after the OnStartOrderPhase listeners have
            // run.
            CampaignSaveHandler.Save(new CampaignSaveData(CampaignMapManager.instance), CampaignMapManager.instance.saveSlot);

			while(!currentRace.finishedOrders)
			{
				yield return null;
			}

			OnFinishOrderPhase(turn);

			turn = GoToNextRace(turn);
		}
	}

	/// <summary>
	/// Skips races marked lost. For example, from Drudge with Insurgency lost, the result is
	/// Commonwealth.
	/// </summary>
	Race.Type GoToNextRace(Race.Type type)
	{
		bool found = false;
		Race.Type currentType = type;

		while(!found)
		{
			currentType = NextRace(currentType);
			found = !CampaignMapManager.instance.GetCampaignRace(currentType).lost;
		}

		return currentType;
	}

	/// <summary>
	/// Fixed cycle: Commonwealth, Deism, Drudge, Insurgency, then back to Commonwealth. Any other
	/// value also maps to Commonwealth.
	/// </summary>
	Race.Type NextRace(Race.Type type)
	{
		switch(type)
		{
			case Race.Type.Commonwealth:
			{
				return Race.Type.Deism;
			}
			case Race.Type.Deism:
			{
				return Race.Type.Drudge;
			}
			case Race.Type.Drudge:
			{
				return Race.Type.Insurgency;
			}
			case Race.Type.Insurgency:
			{
				return Race.Type.Commonwealth;
			}
			default:
			{
				return Race.Type.Commonwealth;
			}
		}
	}

	public bool IsPlayersTurn()
	{
		return playing &&  turn == CampaignPlayerManager.instance.playerRace;
	}

	public void FinishGame()
	{
		playing = false;
	}

	public void SetPause(bool newState)
	{
		paused = newState;
	}
    
	public void SetSaved()
    {
        saved = true;
    }
}
