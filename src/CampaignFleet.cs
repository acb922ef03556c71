/*
 * Represents one fleet on the campaign map. It records the map node the fleet occupies, its
 * strength and its race, and keeps the node's occupier list, the race AI and the player manager's
 * fleet registry in step with that state. Init must run before the other calls, because it fetches
 * the view and the campaign race that most methods use. A move changes the logical node at once
 * through ChangeNode, which also refreshes sight and trims planned moves, while a coroutine
 * separately eases the transform toward visualMoveTarget. Visibility follows the sight manager's
 * OnSightChanged event, which Start subscribes to and OnDestroy removes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CampaignFleet : MonoBehaviour
{	
	public int id;
	public float strength;
	public MapNode currentNode;
	public Race.Type race;
	MapNode visualMoveTarget;
	SpriteRenderer[] renderers;
	
	public CampaignFleetView view { get; private set; }
	public CampaignRace campaignRace { get; private set; }
	public bool hasActed { get; private set; }
	public bool moving { get; private set; }
	/// <summary>
	/// Read from race research on every access, so it follows research changes; campaignRace must
	/// already be set by Init.
	/// </summary>
	public float speed { get { return campaignRace.research.GetMoveRange(); } }
	public List<MapNode> movePlans { get; private set; }
	public int experienceModifier { get; private set; }

	public CustomFleet customFleet { get; private set; }
	
	void Start()
	{
		SetMoveGraphics();

		CampaignSightManager.OnSightChanged += UpdateVisibility;
	}
	
	/// <summary>
	/// When newId is -1, the player manager assigns the id; any other value, such as one taken from
	/// a save, is registered as given. Registration with the race AI and the manager happens here,
	/// and OnDestroy undoes both.
	/// </summary>
	public void Init(CampaignRace campaignRace, int startingStrength, int newId = -1)
	{
		this.race = campaignRace.type;
		view = GetComponent<CampaignFleetView>();
		view.Init();
		this.campaignRace = campaignRace;
		strength = startingStrength;		
		campaignRace.raceAi.RegisterFleet(this);
		if(newId == -1)
		{
			id = CampaignPlayerManager.instance.RegisterFleet(this);
		}
		else
		{
			id = newId;
			CampaignPlayerManager.instance.RegisterFleet(this, id);
		}
		view.UpdateAppearance();
	}
	
	public void IncreaseStrength(int amount)
	{
		strength+= amount;
		view.UpdateAppearance();
	}
	
	void OnDestroy()
	{
		// The null checks let a fleet destroyed before Init, or after the manager is gone, run
		// this cleanup without errors.
		if(campaignRace != null)
			campaignRace.raceAi.UnregisterFleet(this);
		if(CampaignPlayerManager.instance != null)
			CampaignPlayerManager.instance.UnregisterFleet(this);
		if(currentNode != null) 
			currentNode.occupiers.Remove(this);

		CampaignSightManager.OnSightChanged -= UpdateVisibility;
	}

	public void SetCustomFleet(CustomFleet newFleet)
	{
		customFleet = newFleet;
		// The fleet's current experience modifier is passed to the new custom fleet, so its
		// minimum experience matches the fleet.
		customFleet.SetMinExperience(experienceModifier);
		view.UpdateSprite(customFleet);
	}
	
	// Moving
	void SetMoveGraphics()
	{
		//if visibility for view
		if( GetComponent<CampaignMapSight>() != null )
			GetComponent<CampaignMapSight>().Init(this.speed);
	}
	
	/// <summary>
	/// Places the fleet with no animation and without the sight and move-plan updates of a normal
	/// move. visualMoveTarget is also set, so a later ShowMove has a valid destination.
	/// </summary>
	public void SetStartNode(MapNode startingNode)
	{
		ChangeNode(startingNode, true);
		transform.position = currentNode.position + CampaignUiConfig.instance.fleetOffset;
		transform.rotation = Quaternion.identity;
		visualMoveTarget = startingNode;
	}
	
	/// <summary>
	/// The fleet leaves the old node's occupiers before joining the new node's, so it is not left
	/// listed on two nodes. Passing starting as true skips the sight recalculation and the
	/// move-plan check.
	/// </summary>
	public void ChangeNode(MapNode newNode, bool starting = false)
	{
		if(currentNode != null)
			currentNode.occupiers.Remove(this);
		currentNode = newNode;
		if(newNode != null)
			newNode.occupiers.Add(this);
		if(!starting)
		{
			CampaignSightManager.instance.CheckDetermineSight(race);
			CheckUpdateMovePlans(newNode);
		}
		//If we entered the players tile
		UpdateVisibility();
	}
	
	/// <summary>
	/// A fleet with no node is placed directly. Otherwise the logical node changes first and
	/// hasActed is set. A new animation starts only when none is running, because a running
	/// ShowMove rereads visualMoveTarget every frame and picks up the new destination. instant
	/// snaps the fleet to the target through FinishMove.
	/// </summary>
	public void MoveToNode(MapNode mapNode, bool instant = false)
	{
		if(currentNode == null)
			SetStartNode(mapNode);
		else
		{
			visualMoveTarget = mapNode;
			//change node instantly
			ChangeNode(mapNode);
			hasActed = true;
			//if we are not moving, and this is not a re-load, start a move animation
			if(!moving && !instant)
				StartCoroutine(ShowMove());
			else if(instant)//stop the old move animation and do the instant move
				FinishMove();
		}
	}
	
	// Shows a fleet moving without actually moving it
	public void ShowMoveToNode(MapNode mapNode, bool instant = false)
	{
		visualMoveTarget = mapNode;
		if(!instant)
		{
			if(!moving)
				StartCoroutine(ShowMove());
		}
		else
		{
			transform.position = visualMoveTarget.position + CampaignUiConfig.instance.fleetOffset;
			view.UpdateAppearance();
		}
	}
	
	IEnumerator ShowMove()
	{
		moving = true;
		//move the visual fleet assset until it gets near its destination
		while(Vector3.Distance(transform.position, visualMoveTarget.position + CampaignUiConfig.instance.fleetOffset) > 0.05f)
		{
			transform.position = Vector3.Lerp(transform.position, 
				visualMoveTarget.position + CampaignUiConfig.instance.fleetOffset, Time.deltaTime * 10);
			yield return null;
		}
		moving = false;
		view.UpdateAppearance();
	}

	public void SetExperienceModifier(int experienceModifier)
	{
		this.experienceModifier = experienceModifier;
		if(customFleet != null)
			customFleet.SetMinExperience(experienceModifier);
	}
	
	void FinishMove()
	{
		transform.position = visualMoveTarget.position + CampaignUiConfig.instance.fleetOffset;
		moving = false;
		view.UpdateAppearance();
	}
	
	public bool CanMoveTo(MapNode mapNode)
	{
		// Compares the straight-line distance between node positions with the research move range;
		// currentNode must not be null.
		return Vector3.Distance(mapNode.position, currentNode.position) <= speed;
	}
	
	// Fleets responses
	public float Damage(float damage, bool applyToCustomFleet = true)
	{
		// When a custom fleet exists and applyToCustomFleet is true, the custom fleet decides how
		// much damage lands. Strength is then rounded to a whole number: 10 minus 3.4 gives 6.6,
		// which rounds to 7. The amount applied is returned.
		float actualDamage = damage;
		if(customFleet != null && applyToCustomFleet)
		{
			actualDamage = customFleet.DetermineDamage(damage);
		}
		strength -= actualDamage;
		strength = Mathf.Round(strength);
		view.UpdateSprite(customFleet);
		return actualDamage;
	}
	
	void UpdateVisibility()
	{
		// The fleet counts as visible only when its current node's sight state is Visible. Child
		// sprite renderers are cached on the first call, and any destroyed since then are skipped.
		bool visible = CampaignSightManager.instance.GetVisualSightState(currentNode) == CampaignSightInfo.SightStatus.Visible;
		view.UpdateVisibility(visible);
		if(renderers == null)
			renderers = GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < renderers.Length; i++)
		{
			if(renderers[i] != null)
				renderers[i].enabled = visible;
		}
	}
	
	public void SetActionAvailable(bool available)
	{
		hasActed = !available;
		view.UpdateAppearance();
	}

	public CustomFleet GetCustomFleet()
	{
		// The custom fleet is rebuilt whenever there is none or its cost no longer equals
		// strength, for example after Damage or IncreaseStrength. Research decides whether
		// cruisers and capital ships may be used.
		if(customFleet == null || customFleet.cost != strength)
		{
			customFleet = CustomFleet.GenerateCustomFleet(RaceConfig.instance.GetRace(race), strength,
			                                              campaignRace.research.CanUseCruisers(), campaignRace.research.CanUseCapital());
			customFleet.SetMinExperience(experienceModifier);
		}
		return customFleet;
	}

	public void SetPlannedMoves(List<MapNode> newPlans)
	{
		movePlans = newPlans;
	}

	void CheckUpdateMovePlans(MapNode targetNode)
	{
		// Reaching a node in the plan drops that node and redraws the view; moving anywhere off
		// the plan clears the whole plan.
		if(movePlans != null && movePlans.Contains(targetNode))
		{
			movePlans.Remove(targetNode);
			view.UpdateMovePlans();
		}
		else
			movePlans = null;
	}

	public bool AttemptMovePlan()
	{
		// Combat is predicted when the first planned node belongs to another race and holds fleets
		// or defenses. The move order is issued either way. movePlans must be non-empty, which
		// HasMovePlan checks.
		bool combat = movePlans[0].owner != race && (movePlans[0].occupiers.Count > 0 || movePlans[0].defensiveStrength > 0);
		CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), this, movePlans[0]);
		return combat;
	}

	public bool HasMovePlan()
	{
		// A plan can be acted on only if one exists, the fleet has not acted yet, and its first
		// node lies within move range and is not the current node.
		if(movePlans == null || movePlans.Count == 0 || hasActed)
			return false;
		List<MapNode> nearby = currentNode.GetNearby(speed);
		if(nearby.Contains(movePlans[0]) && movePlans[0] != currentNode)
			return true;
		return false;
	}
}
