/*
 * Scene-wide holder of campaign UI prefabs, tuning values, line styles and popup definitions,
 * reached through the static instance set in Awake. Its helpers pick the nearest touch-layer
 * collider around a point, optionally filtered by required components. They also spawn a node
 * highlight, draw a straight line between two points pulled in by an offset, and look up a popup
 * definition by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class CampaignUiConfig : MonoBehaviour
{
    public static CampaignUiConfig instance;

    public float lineOffset;
    public GameObject orderEntryPrefab;
    public float lineDrawSpeed;
    public GameObject fogOfWarLightPrefab;
    public GameObject OrderAvailableEntryPrefab;
    public GameObject campaignResearchEntryPrefab;
    public GameObject conquerAlertPrefab;
    public GameObject lootAlertPrefab;
    public GameObject buildStructureAlertPrefab;
    public GameObject buildFleetAlertPrefab;
    public GameObject popupAlertPrefab;
    public GameObject nodeSelectionPrefab;
    public GameObject nodeBuildHighlightPrefab;
    public GameObject nodLostHighlightPrefab;
    public GameObject battlePopup;
    public GameObject distressPopup;

    public GameObject campaignCustomShipPrefab;

    public float emptyNodeSight;
    
    public Vector3 fleetOffset;
    public AnimationCurve shipTouchScaleCurve;
    public AnimationCurve lineDrawCurve;
    public AnimationCurve forgivenessRate;

    //Line Styles
    public LineInfo campaignMoveLineInfo;
    public LineInfo campaignMoveAttackInfo;
    public LineInfo campaignTeleportInfo;

    public CampaignEventPopup[] popups;

    void Awake()
    {
        instance = this;

        // Each line style's end cap is prepared once, when this config awakes.
        campaignMoveLineInfo.SetupEndCap();
        campaignMoveAttackInfo.SetupEndCap();
        campaignTeleportInfo.SetupEndCap();
    }

    /// <summary>
    /// The radius passes through CameraRig.ConvertToShipZoom before the 2D overlap query. A
    /// collider qualifies only if every required type is found on it or a parent; a null required
    /// array means no filtering. The result is null when nothing qualifies.
    /// </summary>
    public GameObject CheckOverlapInput(Vector3 worldPos, float radius, Type[] required = null)
    {
        Collider2D[] overlaps = Physics2D.OverlapCircleAll(worldPos, CameraRig.instance.ConvertToShipZoom(radius), LayerConfig.instance.touchLayer);
        GameObject closest = null;
        float distance = float.MaxValue;

        for (int i = 0; i < overlaps.Length; i++)
        {
            if (required != null)
            {
                bool missingRequired = false;
                for (int o = 0; o < required.Length; o++)
                {
                    if (overlaps[i].GetComponentInParent(required[o]) == null)
                    {
                        missingRequired = true;
                        break;
                    }                    
                }

                if (missingRequired)
                {
                    continue;
                }
            }

            // Bounds.ClosestPoint returns the point itself when it lies inside, so covering
            // colliders score 0. Because the comparison is strict, the first in array order wins a
            // tie.
            float newDist = Vector3.Distance(overlaps[i].bounds.ClosestPoint(worldPos), worldPos);
            if (newDist < distance)
            {
                distance = newDist;
                closest = overlaps[i].gameObject;
            }
        }

        return closest;
    }

    public void HighlightNode(MapNode mapNode)
    {
        Instantiate(nodeSelectionPrefab, mapNode.position, nodeSelectionPrefab.transform.rotation);
    }

    /// <summary>
    /// Pulls both ends toward each other by offset. For example, pos1 (0,0,0), pos2 (10,0,0) and
    /// offset 1 give points (1,0,0) and (9,0,0). When the two positions are equal, the normalized
    /// direction is zero and no offset applies.
    /// </summary>
    public VectorLine CreateVectorLine(Vector3 pos1, Vector3 pos2, LineInfo lineInfo, float offset, Color color)
    {
        List<Vector3> points = new List<Vector3>();
        Vector3 direction = (pos1 - pos2).normalized;

        points.Add(pos1 - direction * offset);
        points.Add(pos2 + direction * offset);

        VectorLine animatedLine = new VectorLine("vectorLine", points, lineInfo.GetWidth(false), LineType.Continuous, Joins.Fill);
        lineInfo.SetupLine(animatedLine, false);
        animatedLine.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
        animatedLine.color = color;
        animatedLine.Draw3D();

        return animatedLine;
    }

    /// <summary>
    /// Linear search returning the first match. A missing type logs an error and returns null,
    /// which callers must handle.
    /// </summary>
    public CampaignEventPopup GetCampaignPopup(CampaignEventPopup.Type type)
    {
        for(int i = 0; i < popups.Length; i++)
        {
            if(type == popups[i].type)
            {
                return popups[i];
            }
        }

        Debug.LogError("---couldn't find popup of type: " + type);
        return null;
    }
}
