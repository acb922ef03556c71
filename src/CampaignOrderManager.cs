/*
 * Carries out map actions: fleet moves and teleports, building or upgrading on nodes, and settling
 * battles, including those that return from the separate battle scene. UseOrder and ChangeNodeType
 * refuse to start while the processing flag is set, so only one action coroutine runs at a time.
 * Orders go through HandleOrder to HandleMove; a move either takes the node outright or, when
 * there is a conflict, shows the conflict UI, resolves it and passes the result to the private
 * HandleBattle. That overload applies the outcome, changes node ownership and autosaves when the
 * player is involved. Loot, finances, alerts and sight are refreshed along the way.
 */
using System;
using System.Collections;
using UnityEngine;



public class CampaignOrderManager : MonoBehaviour {
	// Singleton instance to handle map order logic
	public static CampaignOrderManager instance;

	// Actions
	public static Action<CampaignOrder> OnPlayerOrderUsed = a => {};

	// Selectors
	public CampaignOrderPanel orderPanel;
	public CampaignPhasePanel phasePanel;
	public CampaignOrderAvailablePanel availablePanel;

	// Game settings
	public float minimumResolveTime;
	public float buildTime;

	// State
	public bool playerFinishedSelecting { get; private set; }
	public bool processing { get; private set; }



	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Reads the target node, the attacker and the outcome from SceneData and passes them on as
	/// arguments before ClearData runs. A player attack on an unoccupied node with a distress
	/// signal goes to the distress panel; every other case goes to a regular battle that uses the
	/// results from the battle scene.
	/// </summary>
	public void HandleBattle() {
		// Battle handling from the battle scene (generally resources used won't need adding)
		MapNode target = CampaignMapManager.instance.mapNodeDict[SceneData.Instance.targetNodeId];
		CampaignFleet attacker = CampaignPlayerManager.instance.GetFleetById(SceneData.Instance.attackerId);
		if (target.hasDistressSignal && target.occupiers.Count == 0 && attacker.race == CampaignPlayerManager.instance.playerRace) {
			CampaignUIManager.instance.distressPanel.HandleFinishedDistress(target, attacker, SceneData.Instance.playerVictory);
		} else {
			// Just a regular battle finishing
			StartCoroutine(HandleBattle(target, attacker, SceneData.Instance.playerVictory, true));
		}
		CameraRig.instance.SetStartingPosition(target.position);
		SceneData.Instance.ClearData();
	}

	/// <summary>
	/// Returns false, and starts nothing, if another action is still running, so callers must
	/// handle a refused order.
	/// </summary>
	public bool UseOrder(CampaignOrder order, CampaignFleet user, MapNode target) {
		if (processing) { return false; }
		StartCoroutine(HandleOrder(order, user, target));
		return true;
	}

	public bool ChangeNodeType(MapNode target, MapNode.Type type) {
		if (processing) { return false; }
		StartCoroutine(ChangeType(target, type));
		return true;
	}

	/// <summary>
	/// Unrecognised order ids, and a null order, move nothing, but the fleet's action is still used
	/// up and finances are refreshed on the player's turn.
	/// </summary>
	public IEnumerator HandleOrder(CampaignOrder order, CampaignFleet user, MapNode target) {
		processing = true;
		CampaignUIManager.instance.ReleaseSelection(false);
		if (order != null) {
			if (CampaignTurnManager.instance.turn == CampaignPlayerManager.instance.playerRace) {
				instance.phasePanel.ShowPhase(order.orderAdjective, 1f);
			}

			if (order.orderId == "move") {
				yield return StartCoroutine(HandleMove(user, target));
			} else if (order.orderId == "teleport") {
				user.SetPlannedMoves(null);
				yield return StartCoroutine(HandleMove(user, target, true));
			}
		}

		if (user != null) {
			user.SetActionAvailable(false);
		}
		processing = false;
		if (CampaignTurnManager.instance.IsPlayersTurn()) {
			CampaignMapManager.instance.UpdateFinances();
		}
	}

	public IEnumerator ChangeType(MapNode target, MapNode.Type newType) {
		processing = true;
		CampaignRace user = CampaignMapManager.instance.GetCampaignRace(target.owner);
		CampaignUIManager.instance.ReleaseSelection(false);
		// Choosing the node's current type upgrades it one rank, and choosing any other type
		// resets it to rank 0. For example, a node of type A at rank 1 becomes rank 2 if A is
		// chosen again, or rank 0 of type B through SetType.
		int rankToSet = target.type == newType ? target.rank + 1 : 0;

		if (user.type == CampaignPlayerManager.instance.playerRace) {
			instance.phasePanel.ShowPhase("Building " + CampaignConfig.instance.typeInfo[(int)newType].structureNames[rankToSet], 1f);
		}

		if (rankToSet == 0) {
			target.SetType(newType);
		} else {
			target.SetRank(rankToSet);
		}
		yield return null;
		target.mapNodeObject.orderHandler.SetActionAvailable(false);
		target.mapNodeObject.UpdateAppearance();
		processing = false;
		if (CampaignTurnManager.instance.IsPlayersTurn()) {
			CampaignMapManager.instance.UpdateFinances();
			// The alert text and icon are read after the change, so they describe the new type and
			// rank.
			CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.buildStructureAlertPrefab, target, CampaignConfig.instance.typeInfo[(int)target.type].actionDescriptions[target.rank], CampaignConfig.instance.typeInfo[(int)target.type].icons[target.rank]);
			CampaignSightManager.instance.DetermineCurrentSight();
		}
	}

	/// <summary>
	/// Public entry point: it marks processing, resolves the conflict and waits for the shared
	/// result handling to finish before clearing the flag.
	/// </summary>
	public IEnumerator HandleBattle(MapNode target, CampaignFleet attacker, bool playerWon, bool useBattleResults = false) {
		processing = true;
		attacker.ShowMoveToNode(target, true);
		ConflictResult result = CampaignConflictManager.instance.ResolveConflict(attacker, target, playerWon, useBattleResults);
		yield return StartCoroutine(HandleBattle(target, attacker, result, false));
		processing = false;
	}

	private IEnumerator HandleBattle(MapNode target, CampaignFleet attacker, ConflictResult result, bool useBattleResults = false) {
		// Battles that involve the player show the result screen and wait for the player; battles
		// between AI races apply their results at once.
		bool includesPlayer = target.owner == CampaignPlayerManager.instance.playerRace || attacker.race == CampaignPlayerManager.instance.playerRace;
		if (includesPlayer) {
			CampaignConflictManager.instance.ShowConflictResults(attacker, target, result);
			while (!CampaignConflictManager.instance.finishedInteraction) {
				yield return null;
			}
			yield return null;
		} else {
			CampaignConflictManager.instance.ApplyConflictResults(result);
			yield return null;
		}

		// Update node/fleet based on battle
		if (result.type == ConflictResult.Type.Conquered) {
			attacker.MoveToNode(target);
			// Loot is checked while the node still belongs to the defender, because CheckScoreLoot
			// gives nothing once the owner matches the attacker's race; the defender is also
			// looked up before ChangeRace.
			CheckScoreLoot(attacker, target);
			CampaignRace defender = CampaignMapManager.instance.GetCampaignRace(target.owner);
			target.ChangeRace(attacker.race);
			if (defender != null && defender.type == CampaignPlayerManager.instance.playerRace) {
				defender.AddLostSystem(target);
			}
			if (CampaignTurnManager.instance.IsPlayersTurn()) {
				if (target.terrain != MapNode.TerrainType.Empty) {
					CampaignEventPopupManager.instance.ConqueredSystem(target);
				}
			}
		} else if (result.type == ConflictResult.Type.WonButNotConquered) {
			// The fleet won without taking the node, so it is shown moving back to its own node; a
			// crushing victory gives it its action back.
			attacker.ShowMoveToNode(attacker.currentNode);
			if (result.crushingVictory) {
				attacker.SetActionAvailable(true);
			}
		}
		while (attacker != null && attacker.moving) {
			yield return null;
		}
		yield return null;
		if (CampaignTurnManager.instance.IsPlayersTurn()) {
			CampaignSightManager.instance.DetermineCurrentSight();
		}

		// An autosave follows only battles where the player was owner or attacker.
		if (includesPlayer) {
			yield return null;
			CampaignSaveHandler.Save(new CampaignSaveData(CampaignMapManager.instance), CampaignMapManager.instance.saveSlot);
		}
		yield return null;
	}

	private IEnumerator HandleMove(CampaignFleet user, MapNode target, bool instant = false) {
		// Special handling for distress signals
		bool distress = user.race == CampaignPlayerManager.instance.playerRace && target.hasDistressSignal;
		if (distress) {
			user.ShowMoveToNode(target, instant);
			while (user != null && user.moving) {
				yield return null;
			}
			CampaignUIManager.instance.distressPanel.ShowDistress(target, user);
			while (!CampaignUIManager.instance.distressPanel.finishedDeciding) {
				yield return null;
			}
			yield return null;
		}

		// Handle fleet move
		bool fighting = CampaignConflictManager.instance.CheckHasConflict(user, target);
		
		if (!fighting) {
			user.MoveToNode(target, instant);
			while (user != null && user.moving) {
				yield return null;
			}
			// As in battles, loot and the lost-system record are handled before ChangeRace, while
			// the previous owner is still set.
			CheckScoreLoot(user, target);
			if (target.owner != user.race && CampaignTurnManager.instance.IsPlayersTurn() && target.terrain != MapNode.TerrainType.Empty) {
				CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.conquerAlertPrefab, target, "Conquered");
				CampaignEventPopupManager.instance.ConqueredSystem(target);
			}
			if (instant) {
				CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.buildFleetAlertPrefab, target, "Teleported");
			}
			if (target.owner != user.race && target.owner == CampaignPlayerManager.instance.playerRace) {
				CampaignMapManager.instance.GetCampaignRace(target.owner).AddLostSystem(target);
			}
			target.ChangeRace(user.race);
			target.ClearDistress();
		} else {
			user.ShowMoveToNode(target);
			while (user != null && user.moving) {
				yield return null;
			}

			// Handle intro UI
			if (CampaignTurnManager.instance.IsPlayersTurn() || target.owner == CampaignPlayerManager.instance.playerRace) {
				// If it's not the player's enemy node (and its not the players turn), don't show the UI
				CampaignConflictManager.instance.ShowConflict(user, target);
				while (!CampaignConflictManager.instance.finishedInteraction) {
					yield return null;
				}
				yield return null;
			}

			if (!CampaignConflictManager.instance.retreating) {
				// Gain results from battle, if not retreating
				ConflictResult result = CampaignConflictManager.instance.ResolveConflict(user, target);
				// Any result other than Lost counts as a win for the distress panel, which then
				// deals with the outcome instead of HandleBattle.
				if (distress) {
					bool playerWon = result.type != ConflictResult.Type.Lost;
					CampaignUIManager.instance.distressPanel.HandleFinishedDistress(target, user, playerWon);
					while (!CampaignUIManager.instance.distressPanel.finishedDeciding) {
						yield return null;
					}
				} else {
					yield return StartCoroutine(HandleBattle(target, user, result));
				}
			} else {
				// Move back to old position
				user.ShowMoveToNode(user.currentNode);
				while (user != null && user.moving) {
					yield return null;
				}
			}
			target.ClearDistress();
			yield return null;
		}
	}

	private void CheckScoreLoot(CampaignFleet user, MapNode target) {
		// Handle loot gain from exploring/winning battle
		if (target.owner == user.race) {
			return;
		} else {
			Race userRace = RaceConfig.instance.GetRace(user.race);
			// Loot is the base amount for the node's type and rank, multiplied by the race's loot
			// bonus for that type and rounded; for example, 50 times 1.2 gives 60 credits.
			int amount = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)target.type].lootAmount[target.rank] * userRace.bonusLootMod[(int)target.type]);
			if (amount > 0) {
				CampaignMapManager.instance.GetCampaignRace(user.race).raceEconomy.ChangeCredits(amount);
				if (CampaignTurnManager.instance.IsPlayersTurn()) {
					CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.lootAlertPrefab, target, "+" + amount.ToString());
				}
			}

			// Destroy non-home structures (to stop infinite stalling/increasing loot)
			if (target.type != MapNode.Type.Empty && target.type != MapNode.Type.Homeworld) {
				target.Destroy(target.type);
			}
		}
	}
}
