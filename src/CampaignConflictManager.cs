/*
 * Decides whether a fleet's move onto a map node starts a conflict and resolves it. ShowConflict
 * zooms the camera and opens the info panel with autoresolve, battle and retreat callbacks. These
 * callbacks set finishedInteraction and retreating for other code to read. ResolveConflict builds
 * a ConflictResult, either from a random roll against curves in CampaignConfig or from the battle
 * damage stored in SceneData. ShowConflictResults hands that result to the resolution panel with
 * ApplyConflictResults as its callback, which awards experience and then removes destroyed ships.
 * The target, attacker and saved camera position are kept between ShowConflict and the later
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ConflictResult
{
	/// <summary>
	/// Conquered means the attacker won and WonTotalVictory held. WonButNotConquered is any other
	/// attacker win. Lost means the attacker lost.
	/// </summary>
	public enum Type
	{
		Conquered,
		Lost,
		WonButNotConquered
	}

	public CampaignFleet attackingFleet;
	public MapNode target;
	public float startingAttackerStrength;
	public float startingDefenderStrength;
	public float difference;
	public float attackerDamage;
	public float defenderDamage;
	public CustomFleet startingAttackerFleet;
	public CustomFleet startingDefenderFleet;
	public List<CustomShip> attackerDestroyed;
	public List<CustomShip> defenderDestroyed;
	public bool crushingVictory;
	public Type type;
	/// <summary>
	/// Rebuilds both damage totals as the summed fleetCost of each destroyed list, so both lists
	/// must be set.
	/// </summary>
	public void UpdateDamageDone()
	{
		attackerDamage = 0;
		defenderDamage = 0;
		for (int i = 0; i < attackerDestroyed.Count; i++)
			attackerDamage += attackerDestroyed[i].GetShip().fleetCost;
		for (int i = 0; i < defenderDestroyed.Count; i++)
			defenderDamage += defenderDestroyed[i].GetShip().fleetCost;
	}
}

public class CampaignConflictManager : MonoBehaviour
{
	public static CampaignConflictManager instance;

	public float combatZoomLevel;
	public Vector3 combatZoomOffset;
	public bool debugAlwaysWin;

	MapNode targetNode;
	CampaignFleet attackingFleet;
	Vector3 currentCamTarget;
	float currentCamZoom;
	bool zoomedIn;

	public bool finishedInteraction { get; private set; }
	public bool retreating { get; private set; }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Uses only the strongest occupying fleet, and the node's own defensiveStrength only when no
	/// fleet occupies it; the two are not added together here.
	/// </summary>
	public float DetermineDefenderStrength(MapNode target)
	{
		CampaignFleet defFleet = GetDefendingFleet(target);
		if (defFleet == null)
			return target.defensiveStrength;
		return defFleet.strength;
	}

	/// <summary>
	/// On equal strengths the first occupier found is kept; with no occupiers it returns null.
	/// </summary>
	public CampaignFleet GetDefendingFleet(MapNode target)
	{
		CampaignFleet defFleet = null;
		float maxFleetStrength = float.MinValue;
		for (int i = 0; i < target.occupiers.Count; i++)
		{
			if (target.occupiers[i].strength > maxFleetStrength)
			{
				defFleet = target.occupiers[i];
				maxFleetStrength = defFleet.strength;
			}
		}
		return defFleet;
	}

	public float DetermineMaxDefenderStrength(CampaignFleet attacker, MapNode target)
	{
		float defenderStrength = 0;
		for (int i = 0; i < target.occupiers.Count; i++)
			defenderStrength += target.occupiers[i].strength;
		defenderStrength += target.defensiveStrength;
		return defenderStrength;
	}

	public float DetermineChanceOfAttackerWin(CampaignFleet attacker, MapNode target)
	{
		float defenderStrength = DetermineDefenderStrength(target);
		float maxDefenderStrength = DetermineMaxDefenderStrength(attacker, target);

		// For example, a defender of 100 with a bonus of 1.2 gives a cutoff of 120, and an
		// attacker of 150 then gives a difference of (150 - 120) / 120 = 0.25, which the curve
		// turns into a win chance.
		float cutoff = defenderStrength * CampaignAiConfig.instance.defenderBonusForAutoresolve[(int)target.type];
		// Strength is scaled by a per node type autoresolve bonus before comparing.
		float difference = (attacker.strength - cutoff) / cutoff;

		return CampaignConfig.instance.chanceToWinAttack.Evaluate(difference);
	}

	/// <summary>
	/// playerWon is read only when useBattleResults is true; otherwise the outcome is rolled.
	/// </summary>
	public ConflictResult ResolveConflict(CampaignFleet attacker, MapNode target, bool playerWon = false, bool useBattleResults = false)
	{
		if (useBattleResults)
			return ResolveFoughtConflict(attacker, target, playerWon);
		else
			return ResolveAutoConflict(attacker, target);
	}

	ConflictResult ResolveFoughtConflict(CampaignFleet attacker, MapNode target, bool playerWon)
	{
		ConflictResult result = new ConflictResult();
		result.attackingFleet = attacker;
		result.target = target;
		
		CampaignFleet defender = GetDefendingFleet(target);

		// playerWon is from the player's side, so when the AI attacks, a player win means the
		// attacker lost.
		if (attacker.race == CampaignPlayerManager.instance.playerRace)
		{
			if (playerWon)
				result.type = WonTotalVictory(target) ? ConflictResult.Type.Conquered : ConflictResult.Type.WonButNotConquered;
			else
				result.type = ConflictResult.Type.Lost;
		}
		else {
			if (playerWon)
				result.type = ConflictResult.Type.Lost;
			else
				result.type = WonTotalVictory(target) ? ConflictResult.Type.Conquered : ConflictResult.Type.WonButNotConquered;
		}

		// In a fought battle the per-ship damage spreads come from SceneData, and the scalar
		// damage of 0 is not what decides losses.
		CalculateDamageCampaignFleet(attacker, SceneData.Instance.attackerDamage, 0, true, result);
		if (defender != null)
			CalculateDamageCampaignFleet(defender, SceneData.Instance.defenderDamage, 0, false, result);
		else
			CalculateDamageMapNode(target, SceneData.Instance.defenderDamage, 0, result);

		return result;
	}

	ConflictResult ResolveAutoConflict(CampaignFleet attacker, MapNode target)
	{
		ConflictResult result = new ConflictResult();
		result.attackingFleet = attacker;
		result.target = target;

		CampaignFleet defender = GetDefendingFleet(target);

		float defenderStrength = defender != null ? defender.strength : target.defensiveStrength;
		// For example, an attacker of 150 against 100 gives 0.5. This uses raw strengths, while
		// the win chance below applies the per-type autoresolve bonus.
		float difference = (attacker.strength - defenderStrength) / defenderStrength;
		result.difference = difference;

		float chance = DetermineChanceOfAttackerWin(attacker, target);
		// The attacker wins when the roll is at or below the chance, so a chance of 1 always wins.
		bool attackerWon = UnityEngine.Random.value <= chance;

		bool conquered = attackerWon && WonTotalVictory(target);
		if (attackerWon)
        {
            if (!conquered)
            {
				result.type = ConflictResult.Type.WonButNotConquered;
            }
            else
            {
				result.type = ConflictResult.Type.Conquered;
            }
        }
        else
        {
			result.type = ConflictResult.Type.Lost;
        }

		// The attacker's damage uses the negated difference, so a stronger side takes less. With a
		// difference of 0.5, the attacker's curve is read near -0.5 and the defender's near +0.5.
		CalculateDamageCampaignFleet(attacker, null, DetermineDamage(-1f * difference, attacker.strength), true, result);
		if (defender != null)
			CalculateDamageCampaignFleet(defender, null, DetermineDamage(difference, defender.strength), false, result);
		else
			CalculateDamageMapNode(target, null, DetermineDamage(difference, target.defensiveStrength), result);

		return result;
	}

	bool WonTotalVictory(MapNode target)
	{
		// The node falls only if no fleet occupies it, or if one fleet does and the node itself
		// has no defensive strength.
		return target.occupiers.Count == 0 || (target.occupiers.Count == 1 && target.defensiveStrength == 0);
	}

	public bool CheckHasConflict(CampaignFleet user, MapNode target)
	{
		// Each move starts clear of an earlier retreat, also where no conflict UI shows.
		retreating = false;
		// A move onto an owned node causes a conflict unless that node has no occupiers and zero
		// defensive strength, in which case the move is unopposed.
		if (target.owner == user.race)
			return false;
		if (target.owner == Race.Type.None)
			return CheckHasConflictOnEmpty(user, target);
		if (target.owner != Race.Type.None && target.occupiers.Count == 0 && target.defensiveStrength == 0)
			return false;
		return true;
	}

	public bool CheckHasConflictOnEmpty(CampaignFleet user, MapNode target)
	{
		// For unowned nodes, a graveyard is contested if anything defends it, and a distress
		// signal is contested only by its defensive strength. Any other unowned node is never
		// contested.
		if (target.type == MapNode.Type.Graveyard)
			return target.occupiers.Count > 0 || target.defensiveStrength > 0;
		if (target.hasDistressSignal)
			return target.defensiveStrength > 0;
		return false;
	}

	float DetermineDamage(float difference, float strength)
	{
		// With a difference of 0.5 and a variation of 0.1, the curve is read somewhere between 0.4
		// and 0.6. The damage is that value times the strength, clamped so it never reaches the
		// whole strength.
		float jitteredDifference = Random.Range(difference - CampaignConfig.instance.attritionVariation, difference + CampaignConfig.instance.attritionVariation);
		float damage = strength * CampaignConfig.instance.attritionFromDifference.Evaluate(jitteredDifference);
		return Mathf.Clamp(damage, 0, strength - 1);
	}



	void CalculateDamageCampaignFleet(CampaignFleet fleet, float[] damageSpread, float damage, bool isAttacker, ConflictResult conflictResult)
	{
		List<CustomShip> destroyedShips;
		if (damageSpread == null)
			destroyedShips = CustomFleet.DamageFleet(fleet.GetCustomFleet(), damage, isAttacker ? conflictResult.type == ConflictResult.Type.Lost : conflictResult.type != ConflictResult.Type.Lost);
		else
			destroyedShips = CustomFleet.DamageFleet(fleet.GetCustomFleet(), damageSpread, isAttacker ? conflictResult.type == ConflictResult.Type.Lost : conflictResult.type != ConflictResult.Type.Lost);

		// The recorded damage is the summed fleetCost of the ships reported destroyed, not the raw
		// damage value passed in.
		int destroyedShipCost = 0;
		for (int i = 0; i < destroyedShips.Count; i++)
			destroyedShipCost += destroyedShips[i].GetShip().fleetCost;

		if (isAttacker)
		{
			conflictResult.startingAttackerStrength = fleet.customFleet.cost;
			conflictResult.attackerDamage = destroyedShipCost;
			conflictResult.startingAttackerFleet = fleet.customFleet;
			conflictResult.attackerDestroyed = destroyedShips;
		}
		else
		{
			conflictResult.startingDefenderStrength = fleet.customFleet.cost;
			conflictResult.defenderDamage = destroyedShipCost;
			conflictResult.startingDefenderFleet = fleet.customFleet;
			conflictResult.defenderDestroyed = destroyedShips;
		}
	}


	void CalculateDamageMapNode(MapNode mapNode, float[] damageSpread, float damage, ConflictResult conflictResult)
	{
		List<CustomShip> destroyedShips;
		// With no occupying fleet, the node's current garrison fleet stands in as the defender in
		// the result.
		CustomFleet mapNodeFleet = mapNode.GetCurrentFleet();
		if (damageSpread == null)
			destroyedShips = CustomFleet.DamageFleet(mapNodeFleet, damage, conflictResult.type != ConflictResult.Type.Lost);
		else
			destroyedShips = CustomFleet.DamageFleet(mapNodeFleet, damageSpread, conflictResult.type != ConflictResult.Type.Lost);

		int destroyedShipCost = 0;
		for (int i = 0; i < destroyedShips.Count; i++)
			destroyedShipCost += destroyedShips[i].GetShip().fleetCost;

		conflictResult.startingDefenderStrength = mapNodeFleet.cost;
		conflictResult.defenderDamage = destroyedShipCost;
		conflictResult.startingDefenderFleet = mapNodeFleet;
		conflictResult.defenderDestroyed = destroyedShips;
	}

	void ApplyDamage(CampaignFleet fleet, List<CustomShip> destroyed)
	{
		fleet.customFleet.DestroyShips(destroyed);
		// A fleet left with no ships is destroyed. Otherwise its strength is reset to the
		// remaining size, and the player is told about losses only during their own turn.
		if (fleet.customFleet.size == 0)
			Destroy(fleet.gameObject);
		else
		{
			fleet.strength = fleet.customFleet.size;
			fleet.view.UpdateAppearance();

			if (destroyed.Count > 0 && CampaignTurnManager.instance.IsPlayersTurn() && fleet.race == CampaignPlayerManager.instance.playerRace)
				CampaignEventPopupManager.instance.HandleFleetDamaged(fleet);
		}
	}

	void ApplyDamage(MapNode mapNode, List<CustomShip> destroyed)
	{
		// Damage not used up by the destroyed ships carries on to the node itself.
		float remainingDamage = mapNode.GetCurrentFleet().DestroyShips(destroyed);
		mapNode.Damage(remainingDamage);
	}

	void ApplyExperience(CustomFleet fleet, List<CustomShip> destroyed)
	{
		if (fleet != null)
		{
			int expGained = 0;
			for (int i = 0; i < destroyed.Count; i++)
				expGained += RaceConfig.instance.experiencePerFleetPoint * destroyed[i].GetShip().fleetCost;
			fleet.ApplyExperience(expGained);
		}
	}

	public void ShowConflictResults(CampaignFleet attacker, MapNode target, ConflictResult result)
	{
		// This is cleared so readers wait until the resolution panel calls ApplyConflictResults,
		// which sets it again.
		finishedInteraction = false;
		CampaignUIManager.instance.conflictResolutionPanel.DisplayConflict(target, attacker, result, ApplyConflictResults);
	}

	public void ShowConflict(CampaignFleet attacker, MapNode target)
	{
		retreating = false;
		finishedInteraction = false;
		targetNode = target;
		attackingFleet = attacker;
		// The current camera target and zoom are saved so ReturnCameraToStart can restore them
		// after the combat zoom.
		currentCamTarget = CameraRig.instance.target;
		currentCamZoom = CameraRig.instance.currentZoom;
		CameraRig.instance.SetTarget(target.position + combatZoomOffset);
		CameraRig.instance.SetZoomTarget(combatZoomLevel);
		CampaignUIManager.instance.conflictInfoPanel.DisplayConflict(target, attacker, UseAutoresolve, FightBattle, Retreat);
		zoomedIn = true;
	}

	public void ApplyConflictResults(ConflictResult result)
	{
		// The defender is looked up again here, so the node's occupiers should not change between
		// resolving and applying. Each side gains experience from the other side's losses before
		// any ships are removed.
		CampaignFleet defender = GetDefendingFleet(result.target);
		ApplyExperience(result.attackingFleet.GetCustomFleet(), result.defenderDestroyed);
		if (defender != null)
			ApplyExperience(defender.GetCustomFleet(), result.attackerDestroyed);
		else
			ApplyExperience(result.target.GetCurrentFleet(), result.attackerDestroyed);
		ApplyDamage(result.attackingFleet, result.attackerDestroyed);
		if (defender != null)
			ApplyDamage(defender, result.defenderDestroyed);
		else
			ApplyDamage(result.target, result.defenderDestroyed);
		finishedInteraction = true;
	}

	void FinishInteraction()
	{
		finishedInteraction = true;
	}

	/// <summary>
	/// Only marks the interaction as finished, with retreating left false; no result is computed
	/// here.
	/// </summary>
	void UseAutoresolve()
	{
		FinishInteraction();
	}

	void FightBattle()
	{
		// Without a stored target and attacker, the battle scene is not loaded and the interaction
		// simply ends.
		if (targetNode != null && attackingFleet != null)
		{
			// The campaign is saved before the battle scene loads, since loading replaces the
			// current scene; after PrimeForBattle, so a fleet generated for the battle is saved.
			SceneData.Instance.PrimeForBattle(targetNode, attackingFleet);
			CampaignSaveHandler.Save(new CampaignSaveData(CampaignMapManager.instance), CampaignMapManager.instance.saveSlot);
			SceneStateManager.instance.LoadSingleplayer();
		}
		else
			finishedInteraction = true;
	}

	void Retreat()
	{
		retreating = true;
		finishedInteraction = true;
		ReturnCameraToStart();
	}

	public void ReturnCameraToStart()
	{
		// zoomedIn makes the restore happen once per ShowConflict; later calls, or calls without a
		// zoom, do nothing.
		if (zoomedIn)
		{
			zoomedIn = false;
			CameraRig.instance.SetTarget(currentCamTarget);
			CameraRig.instance.SetZoomTarget(currentCamZoom);
		}
	}
}
