/*
 * Draws a campaign fleet on the map: its strength number, a tint showing whether it is selected or
 * has acted, a sprite for its largest ship class, a selection marker, and lines for planned moves.
 * Init must run before UpdateAppearance or Update, because it caches the fleet, the selection
 * component and the race's base colour. UpdateMovePlans rebuilds the move lines on every call and
 * starts a single DrawLines coroutine. That coroutine switches the lines on or off each frame for
 * as long as any lines exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class CampaignFleetView : MonoBehaviour 
{ 
	public GameObject selectionObject;
	public GameObject actionAvailableObject;
	public SpriteRenderer strengthBackground;
	public TextMesh strengthText;
	public SpriteRenderer fleetAppearance;
	public Sprite frigateSprite;
	public Sprite cruiserSprite;
	public Sprite capitalSprite;
	public Color[] raceColors;
	public Color hasActedColor;
	
	List<VectorLine> movePlanLines = new List<VectorLine>();
	CampaignFleet fleet;
	CampaignFleetSelection selection;
	int fleetIndex;
	bool showingLines;
	Color baseColor;

	void OnDisable()
	{
		// This resets the flag so a later UpdateMovePlans can start DrawLines again. Deactivating
		// the GameObject stops its coroutines and also calls OnDisable.
		showingLines = false;
	}

	void OnDestroy()
	{
		if(movePlanLines != null)
		{
			VectorLine.Destroy(movePlanLines);
		}
	}
	public void Init()
	{
		fleet = GetComponent<CampaignFleet>();
		selection = GetComponentInChildren<CampaignFleetSelection>();
		// raceColors is indexed by the race enum value, so it needs an entry for each race a fleet
		// can have.
		baseColor = raceColors[(int)fleet.race];
	}
	
	public void UpdateAppearance()
	{
		strengthText.text = fleet.strength.ToString();
		Color newColor = baseColor;
		if(selection.selected)
		{
			// Being selected takes priority over having acted. Averaging with white lightens the
			// colour halfway, so red (1,0,0) becomes (1,0.5,0.5).
			newColor = (baseColor + Color.white) / 2f;
		}
		else if(fleet.hasActed)
		{
			newColor = (baseColor + hasActedColor) / 2f;
		}
		
		strengthBackground.color = RaceConfig.instance.GetRaceColor(fleet.race);
		actionAvailableObject.SetActive(!fleet.hasActed);

		fleetAppearance.color = newColor;
		UpdateMovePlans();
		
	}

	public void UpdateVisibility(bool shown)
	{
		if(strengthText != null) strengthText.gameObject.SetActive(shown);
	}

	void Update () 
	{
		selectionObject.SetActive(!fleet.moving);
		if(!fleet.moving)
		{
			// The fleet's index among the node's occupiers chooses an offset, so fleets sharing a
			// node get separate marker spots. selectionOffset needs at least as many entries as a
			// node can hold fleets.
			fleetIndex = fleet.currentNode.occupiers.IndexOf(fleet);
			selectionObject.transform.position = fleet.currentNode.position + CampaignConfig.instance.selectionOffset[fleetIndex];
		}
	}

	public void UpdateMovePlans()
	{
		// All old lines are destroyed and rebuilt from scratch, so the list only ever holds lines
		// for the current plan.
		VectorLine.Destroy(movePlanLines);
		movePlanLines = new List<VectorLine>();
		if(fleet.movePlans == null) return;
		for(int i = 0; i < fleet.movePlans.Count; i++)
		{
			// The legs form a chain: the first starts at the current node and each later leg
			// starts at the previous planned node.
			MapNode previousNode = i == 0 ? fleet.currentNode : fleet.movePlans[i - 1];
			MapNode nextNode = fleet.movePlans[i];
			List<Vector3> points = new List<Vector3>();
			// The direction points from the next node back to the previous one. The start point
			// moves toward the next node and the end point moves back toward the previous one,
			// each by lineOffset. This makes every leg stop short of both node centres.
			Vector3 direction = (previousNode.position - nextNode.position).normalized;
			points.Add(previousNode.position - direction * CampaignUiConfig.instance.lineOffset);
			points.Add(nextNode.position + direction * CampaignUiConfig.instance.lineOffset);
			LineInfo lineInfo = CampaignUiConfig.instance.campaignMoveLineInfo;
			VectorLine newLine = new VectorLine("movePath", points, lineInfo.GetWidth(false), LineType.Discrete, Joins.None);
			lineInfo.SetupLine(newLine, false);
			newLine.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
			newLine.SetColor(ColorHelper.ChangeAlpha(Color.cyan, 0.5f));
			newLine.Draw3D();
			movePlanLines.Add(newLine);
		}
		// The showingLines flag stops a second coroutine from starting while one is already
		// running.
		if(movePlanLines.Count > 0 && !showingLines)
		{
			StartCoroutine(DrawLines());
		}
	}

	IEnumerator DrawLines()
	{
		showingLines = true;
		while(movePlanLines.Count > 0)
		{
			// Lines are visible only when the fleet has not acted, is not moving, it is the
			// player's turn, the move panel is closed and no orders are being processed.
			bool showLines = !fleet.hasActed && !fleet.moving && CampaignTurnManager.instance.IsPlayersTurn() && !CampaignPlayerManager.instance.movePanel.gameObject.activeInHierarchy && !CampaignOrderManager.instance.processing;
			for(int i = 0; i < movePlanLines.Count; i++)
			{
				movePlanLines[i].active = showLines;
			}
			// Visibility is checked again every frame. The loop ends once UpdateMovePlans leaves
			// the list empty.
			yield return null;
		}
		showingLines = false;
	}

	public void UpdateSprite(CustomFleet customFleet)
	{
		if(customFleet == null)
		{
			fleetAppearance.sprite = frigateSprite;
			return;
		}
		// Battleships take priority over cruisers, and frigates are the fallback.
		if(customFleet.battleships > 0) fleetAppearance.sprite = capitalSprite;
		else if(customFleet.cruisers > 0) fleetAppearance.sprite = cruiserSprite;
		else fleetAppearance.sprite = frigateSprite;
	}
}
