/*
 * Carries battle setup and results across scene loads. PrimeForBattle fills fleets, races, damage
 * modifiers and fight flags from a campaign map node and its attacker; the battle scene then calls
 * RecordDamage and SetPlayerWinner, and ClearData resets the state flags. Instance creates a
 * persistent object on demand, while a SceneData placed in a scene claims the slot only if it is
 * still empty one frame after start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneData : MonoBehaviour{
	[NonSerialized]public CustomFleet attackingFleet;
	[NonSerialized]public CustomFleet defendingFleet;
	[NonSerialized]public DamageModifiers playerDamageMods;
	[NonSerialized]public DamageModifiers aiDamageMods;
	/// <summary>
	/// Stays at 2 until PrimeForBattle copies the campaign difficulty.
	/// </summary>
	[NonSerialized]public int aiDifficulty = 2;
	[NonSerialized]public float defenderStrength;
	[NonSerialized]public MapNode.Type nodeType;
	[NonSerialized]public MapNode.TerrainType terrainType;
	[NonSerialized]public bool playerVictory;
	[NonSerialized]public int attackerId;
	[NonSerialized]public int targetNodeId;
	[NonSerialized]public bool playerIsAttacker;
	/// <summary>
	/// Indexed like the fleet's customShips list, one entry per ship.
	/// </summary>
	[NonSerialized]public float[] attackerDamage;
	[NonSerialized]public float[] defenderDamage;
	[NonSerialized]public int aiRaceId;
	[NonSerialized]public bool isAmbush;
	[NonSerialized]public bool isEscort;
	Race.Type aiRace;
	[NonSerialized]public bool setupForBattle;
	[NonSerialized]public bool waitingForBattle;
	[NonSerialized]public bool finishedBattle;
	[NonSerialized]public bool usingSave;
	static SceneData instance;
	/// <summary>
	/// Created lazily and kept across scene loads.
	/// </summary>
	public static SceneData Instance{
		get{
			if (instance == null){
				var newInstanceObject = new GameObject("SceneData");
				instance = newInstanceObject.AddComponent<SceneData>();
				DontDestroyOnLoad(newInstanceObject);
			}
			return instance;
		}
	}
	IEnumerator Start(){
		// Waits one frame, so an instance already made by Instance keeps the slot, and this
		// component is neither registered nor destroyed.
		yield return null;
		if (SceneData.instance == null){
			SceneData.instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
	public void ClearData(){
		setupForBattle = false;
		waitingForBattle = false;
		finishedBattle = false;
		usingSave = false;
	}
	public void PrimeForBattle(MapNode targetNode, CampaignFleet attacker){
		// playerIsAttacker must be set first because DetermineAiRaceId reads it.
		playerIsAttacker = DetermineIfPlayerIsAttacker(targetNode, attacker);
		DetermineAiRaceId(targetNode, attacker);
		setupForBattle = true;
		finishedBattle = false;
		waitingForBattle = false;
		ConstructAttackingFleet(attacker);
		ConstructDefendingFleet(targetNode, attacker);
		nodeType = targetNode.type;
		terrainType = targetNode.terrain;
		playerVictory = false;
		attackerId = attacker.id;
		targetNodeId = targetNode.id;
		aiDifficulty = CampaignPlayerManager.instance.aiDifficulty;
		// Runs after both fleets exist, because the escort swap below needs them and isEscort.
		SetupSpecialFights(targetNode);
		playerDamageMods = CampaignPlayerManager.instance.GetPlayerRace().damageMods;
		// A None race gets default modifiers.
		aiDamageMods = aiRace == Race.Type.None ? new DamageModifiers() : CampaignMapManager.instance.GetCampaignRace(aiRace).damageMods;
		if (isEscort && !playerIsAttacker){
			SwitchFleets();
		}
	}
	/// <summary>
	/// Fleets swap together with their damage arrays, so indices still match ships;
	/// defenderStrength is set only here.
	/// </summary>
	void SwitchFleets(){
		var oldAttacker = attackingFleet;
		var oldAttackerDamage = attackerDamage;
		attackingFleet = defendingFleet;
		attackerDamage = defenderDamage;
		defendingFleet = oldAttacker;
		defenderDamage = oldAttackerDamage;
		defenderStrength = defendingFleet.size;
		Debug.Log("Switched fleets");
	}
	bool DetermineIfPlayerIsAttacker(MapNode targetNode, CampaignFleet attacker){
		// For a distress signal from the player's own race, an ambush node makes the player the
		// attacker; otherwise only Drudge or Insurgency do.
		if (CampaignPlayerManager.instance.playerRace == attacker.race && targetNode.hasDistressSignal){
			if (targetNode.isAmbush){
				return true;
			}
			return attacker.race == Race.Type.Drudge || attacker.race == Race.Type.Insurgency;
		}
		return CampaignPlayerManager.instance.playerRace == attacker.race;
	}
	void SetupSpecialFights(MapNode mapNode){
		// Only an empty node with no occupiers and a distress signal is a special fight; an ambush
		// flag picks ambush, otherwise escort.
		if (mapNode.type == MapNode.Type.Empty && mapNode.occupiers.Count == 0 && mapNode.hasDistressSignal){
			isAmbush = mapNode.isAmbush;
			isEscort = !mapNode.isAmbush;
		}
		else{
			isAmbush = false;
			isEscort = false;
		}
	}
	void DetermineAiRaceId(MapNode targetNode, CampaignFleet attacker){
		if (playerIsAttacker){
			aiRace = targetNode.owner;
		}
		else{
			aiRace = attacker.race;
		}
		// aiRaceId is looked up only for a None race; otherwise it keeps its previous value.
		if (aiRace == Race.Type.None){
			if (targetNode.occupiers.Count == 0){
				aiRaceId = targetNode.GetCurrentFleet().raceId;
			}
			else{
				aiRaceId = CampaignConflictManager.instance.GetDefendingFleet(targetNode).GetCustomFleet().raceId;
			}
		}
	}
	void ConstructAttackingFleet(CampaignFleet attacker){
		if (attacker.customFleet == null){
			// The generated fleet is stored on the campaign fleet, so later battles reuse it.
			attacker.SetCustomFleet(CustomFleet.GenerateCustomFleet(RaceConfig.instance.races[(int)attacker.race],attacker.strength,true,true));
		}
		attackingFleet = attacker.customFleet;
		attackerDamage = new float[attackingFleet.customShips.Count];
	}
	void ConstructDefendingFleet(MapNode targetNode, CampaignFleet attacker){
		var defender = CampaignConflictManager.instance.GetDefendingFleet(targetNode);
		if (defender != null){
			defendingFleet = defender.GetCustomFleet();
		}
		else{
			// With no defending campaign fleet, the node's own fleet defends.
			defendingFleet = targetNode.GetCurrentFleet();
		}
		defenderDamage = new float[defendingFleet.customShips.Count];
	}
	public void SetPlayerWinner(bool playerWon){
		playerVictory = playerWon;
		finishedBattle = true;
		waitingForBattle = false;
	}
	public void SetLoadingCampaign(bool useSave){
		usingSave = useSave;
	}

	public void RecordDamage(Ship ship, bool playerOwned, float damage){
		if (attackingFleet == null || defendingFleet == null || attackerDamage == null || defenderDamage == null){
			return;
		}
		// Selects which side's record gets the damage: for example, playerOwned true with
		// playerIsAttacker false records into defenderDamage.
		bool hitsAttacker = playerOwned ? playerIsAttacker : !playerIsAttacker;
		List<int> potentialTargetIds = DeterminePotential(hitsAttacker ? attackingFleet : defendingFleet, ship);
		float[] damageTaken = hitsAttacker ? attackerDamage : defenderDamage;
		// Damage goes to one random ship with a matching shipId, or is dropped if none match. For
		// shipIds [3,5,3] and ship 3, index 0 or 2 is picked.
		if (potentialTargetIds.Count > 0){
			int pick = UnityEngine.Random.Range(0, potentialTargetIds.Count);
			damageTaken[potentialTargetIds[pick]] += damage;
		}
	}
	List<int> DeterminePotential(CustomFleet fleet, Ship ship){
		List<int> ids = new List<int>();
		for (int i = 0; i < fleet.customShips.Count; i++){
			if (fleet.customShips[i].shipId == ship.shipId){
				ids.Add(i);
			}
		}
		return ids;
	}
}
