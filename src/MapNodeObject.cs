/*
 * Draws a MapNode in the scene and takes clicks on it. SetMapNode links the object and node in
 * both directions, subscribes to sight changes and adds the order handler, so it must run before
 * any appearance update. UpdateAppearance asks the sight manager for the node's state and draws it
 * as visible, hidden (dimmed, strength shown as "?") or undiscovered (blanked). Visible and hidden
 * states also mark the node discovered. Nodes with empty terrain are drawn by ShowEmpty, tinted by
 * the race that owns most structures nearby.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

// Script for actual objects placed on the map near the node's position
public class MapNodeObject : MonoBehaviour, IPointerClickHandler
{
	public SpriteRenderer[] typeSpriteRenderers;
    public SpriteRenderer[] renderersToColor;
    public SpriteRenderer terrainSpriteRenderer;
    public SpriteRenderer boxRenderer;
    public SpriteRenderer specialPropertyRenderer;
	public GameObject selectionIndicator;
	public GameObject selectionBox;
    public GameObject canBuildIcon;
    public GameObject canUpgradeIcon;
    public GameObject canBuildFleet;
    public GameObject boxHighlight;
    public float boxColorMultiplier;
    public float highlightColorMultiplier;
	public MapNode mapNode;
	public MapNodeOrderHandler orderHandler { get; private set; }
	public TextMesh strengthText;
	public float startingSize;
	
	bool selected;
	CampaignSightInfo.SightStatus sightStatus;
	System.Action<MapNodeObject> selectedCallback;
	CustomFleet currentCustomFleet;
	List<MapNode> nearby = new List<MapNode>();

	public void SetMapNode(MapNode mapNode, System.Action<MapNodeObject> selectedCallback)
	{
		this.mapNode = mapNode;
		mapNode.SetMapNodeObject(this);
		this.selectedCallback = selectedCallback;
		// The static event is unsubscribed in OnDestroy. Without that, a sight change would call
		// into a destroyed object.
		CampaignSightManager.OnSightChanged += UpdateAppearance;
		// The handler's Awake finds this component, so it is added only after this component
		// exists.
		orderHandler = gameObject.AddComponent<MapNodeOrderHandler>();
        // The neighbour list is computed once here. Only empty-terrain nodes use it, to pick their
        // tint.
        if(mapNode.terrain == MapNode.TerrainType.Empty) nearby = mapNode.GetNearby(CampaignConfig.instance.areaControlledDistance);
        UpdateAppearance();
        orderHandler.SetSelected(false);
	}

	void OnDestroy()
	{
		CampaignSightManager.OnSightChanged -= UpdateAppearance;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks only select nodes that are currently visible, and only while the player is not
		// handling fleet moves.
		if(sightStatus == CampaignSightInfo.SightStatus.Visible && !CampaignPlayerManager.instance.handlingFleetMoves)
		{
			selectedCallback(this);
			CameraRig.instance.SnapToTargetIfOutsideViewingBox(mapNode.position);
		}
	}

	public void UpdateAppearance()
	{
        sightStatus = CampaignSightManager.instance.GetVisualSightState(mapNode);
        switch(sightStatus)
        {
            case CampaignSightInfo.SightStatus.Visible: 
                ShowVisible(); 
                // Once set, discovered stays true; the undiscovered branch never clears it.
                mapNode.discovered = true;
                break;
            case CampaignSightInfo.SightStatus.Hidden:
                ShowHidden();
                mapNode.discovered = true;
                break;
            case CampaignSightInfo.SightStatus.Undiscovered: ShowUndiscovered(); break;
        }
	}

    void ShowEmpty()
    {
        strengthText.gameObject.SetActive(false);
        boxHighlight.SetActive(false);
        terrainSpriteRenderer.sprite = CampaignConfig.instance.terrainTypeSprites[(int)mapNode.terrain];
        Color colorToUse = DetermineEmptyColor();
        if(sightStatus == CampaignSightInfo.SightStatus.Hidden)
        {
            // Hidden empty nodes go through ChangeColor with 0.4, while hidden structure nodes use
            // 0.5.
            colorToUse = ColorHelper.ChangeColor(colorToUse, 0.4f);
        }
        for(int i = 0; i < typeSpriteRenderers.Length; i++)
        {
            typeSpriteRenderers[i].sprite = CampaignConfig.instance.emptyNodeSprite;
            typeSpriteRenderers[i].color = colorToUse;
            // Each renderer is kept on only if its object is on the MapGraphics layer. Renderers
            // on other layers are switched off.
            typeSpriteRenderers[i].enabled = typeSpriteRenderers[i].gameObject.layer == LayerMask.NameToLayer("MapGraphics");
        }
        for(int i = 0; i < renderersToColor.Length; i++)
        {
            renderersToColor[i].color = colorToUse * highlightColorMultiplier;
        }
        canBuildFleet.SetActive(false);
        canBuildIcon.SetActive(false);
        canUpgradeIcon.SetActive(false);
        specialPropertyRenderer.gameObject.SetActive(false);
    }

    Color DetermineEmptyColor()
    {
        // The counts array is sized by the race list, so every owner's index must fall inside it.
        int[] raceCount = new int[RaceConfig.instance.races.Count];
        for(int i = 0; i < nearby.Count; i++)
        {
            // Only neighbours holding a structure count, the same types that ControlsArea accepts.
            if(nearby[i].type != MapNode.Type.Empty && nearby[i].type != MapNode.Type.Graveyard)
            {
                raceCount[(int)nearby[i].owner]++;
            }
        }

        int highestCount = 0;
        int highestRace = -1;
        for(int i = 0; i < raceCount.Length; i++)
        {
            // The strict comparison means ties go to the lower race index. Counts [0,2,2] pick
            // race 1, and all zeros fall back to the None colour.
            if(raceCount[i] > highestCount)
            {
                highestCount = raceCount[i];
                highestRace = i;
            }
        }

        if(highestRace == -1)
        {
            return RaceConfig.instance.GetRaceColor(Race.Type.None);
        }
        return RaceConfig.instance.GetRaceColor((Race.Type)highestRace);

    }

	void ShowVisible()
	{
		ShowNode(RaceConfig.instance.GetRaceColor(mapNode.owner), true);
	}

	void ShowHidden()
	{
		ShowNode(ColorHelper.ChangeColor(RaceConfig.instance.GetRaceColor(mapNode.owner), 0.5f), false);
	}

	void ShowNode(Color colorToUse, bool showStrengthText)
	{
        if(mapNode.terrain == MapNode.TerrainType.Empty)
        {
            ShowEmpty();
        }
        else
        {
            for(int i = 0; i < typeSpriteRenderers.Length; i++)
            {
                typeSpriteRenderers[i].sprite = CampaignConfig.instance.typeInfo[(int)mapNode.type].icons[mapNode.rank];
                typeSpriteRenderers[i].color = colorToUse;
                typeSpriteRenderers[i].enabled = true;
            }
            Color boxColor = colorToUse * boxColorMultiplier;
            // Multiplying the colour also scales its alpha, so alpha is reset to fully opaque.
            boxColor.a = 1f;
            strengthText.color = boxColor;
            for(int i = 0; i < renderersToColor.Length; i++)
            {
                renderersToColor[i].color = colorToUse * highlightColorMultiplier;
            }
            terrainSpriteRenderer.sprite = CampaignConfig.instance.terrainTypeSprites[(int)mapNode.terrain];
            if(showStrengthText) strengthText.text = mapNode.defensiveStrength.ToString();
            else strengthText.text = "?";
            strengthText.gameObject.SetActive(true);
            // Build, fleet and upgrade icons appear only on the player's own nodes that still have
            // their action.
            if(mapNode.owner == CampaignPlayerManager.instance.playerRace && !mapNode.hasActed)
            {
                canBuildFleet.SetActive(mapNode.CanBuildFleets());
                canBuildIcon.SetActive(mapNode.CanBuildOn());
                canUpgradeIcon.SetActive(mapNode.CanUpgrade());
            }
            else
            {
                canBuildFleet.SetActive(false);
                canBuildIcon.SetActive(false);
                canUpgradeIcon.SetActive(false);
            }

            // A null property or one flagged empty hides the icon.
            if(mapNode.specialProperty == null || mapNode.specialProperty.empty)
            {
                specialPropertyRenderer.gameObject.SetActive(false);
            }
            else
            {
                specialPropertyRenderer.gameObject.SetActive(true);
                specialPropertyRenderer.sprite = mapNode.specialProperty.displayIcon;
                specialPropertyRenderer.color = mapNode.specialProperty.displayColor;
            }
        }
	}

	void ShowUndiscovered()
	{
        for(int i = 0; i < typeSpriteRenderers.Length; i++)
        {
            typeSpriteRenderers[i].sprite = CampaignConfig.instance.unknownSprite;
            typeSpriteRenderers[i].color = Color.grey;
            typeSpriteRenderers[i].sprite = null;
        }
        terrainSpriteRenderer.sprite = null;
        strengthText.gameObject.SetActive(false);
        canBuildFleet.SetActive(false);
        canBuildIcon.SetActive(false);
        canUpgradeIcon.SetActive(false);
        specialPropertyRenderer.gameObject.SetActive(false);
	}

	List<Vector3> GetPath(Vector3 start, Vector3 end)
	{
		List<Vector3> path = new List<Vector3>();
		path.Add(start);
		path.Add(end);
		return path;
	}

	public CampaignSightInfo.SightStatus GetSightStatus()
	{
		return sightStatus;
	}
}
