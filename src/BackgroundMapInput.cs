/*
 * Handles touch on the campaign map background: a tap selects whatever lies near it or releases
 * the current selection, a double tap through OnScreenPointerClick switches camera mode at the
 * tapped point, and single-finger drags pan the camera. Both click paths share one double-tap
 * state, and the tap tolerance follows the zoom through a curve.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackgroundMapInput : MonoBehaviour, IPointerClickHandler, IDragHandler, IPointerDownHandler
{
    public const float MAX_DOUBLE_TAP_DISTANCE = .12f;

    public float moveRate;
    public float doubleClickTime = .1f;
    public float holdDownTime = .5f;
    public float forgivenessSize;
    public float selectShipOverOrderRange;

    /// <summary>
    /// Previous tap for CheckDoubleClick; lastClick 0 with touchId -1 means no tap is armed.
    /// </summary>
    private float lastClick = 0;
    private Vector2 screenPos = Vector2.zero;
    private int touchId = -1;
    bool multiTouching;
    private float pointerDownTime;

    public void OnPointerClick(PointerEventData eventData)
    {
        // CheckDoubleClick runs first on every click so it records the tap; the second tap of a
        // double tap is then dropped here rather than selecting.
        if (!CheckDoubleClick(eventData) && !eventData.dragging)
        {
            // The overlap radius comes from forgivenessRate evaluated at the current zoom, so the
            // tolerance changes as the camera zooms.
            GameObject overlapped = CampaignUiConfig.instance.CheckOverlapInput(eventData.pointerCurrentRaycast.worldPosition, CampaignUiConfig.instance.forgivenessRate.Evaluate(CameraRig.instance.currentZoom));

            if (overlapped != null)
            {
                overlapped.SendMessageUpwards("OnPointerClick", eventData, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                CampaignUIManager.instance.ReleaseSelection(true);
            }
        }
    }

    /// <summary>
    /// Like OnPointerClick but takes the screen position and converts it with Camera.main; a double
    /// tap switches camera mode at that world point instead of being dropped.
    /// </summary>
    public void OnScreenPointerClick(PointerEventData eventData)
    {
        if (CheckDoubleClick(eventData) && !eventData.dragging)
        {
            CameraRig.instance.SwitchMode(Camera.main.ScreenToWorldPoint(eventData.position));
        }
        else if (!eventData.dragging)
        {
            GameObject overlapped = CampaignUiConfig.instance.CheckOverlapInput(Camera.main.ScreenToWorldPoint(eventData.position), CampaignUiConfig.instance.forgivenessRate.Evaluate(CameraRig.instance.currentZoom));

            if (overlapped != null)
            {
                overlapped.SendMessageUpwards("OnPointerClick", eventData, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                CampaignUIManager.instance.ReleaseSelection(true);
            }
        }
    }

    /// <summary>
    /// Distance from the press point to the target's Collider2D bounds, zero when inside them,
    /// compared with the zoom-converted range.
    /// </summary>
    private bool WithinClickRange(PointerEventData eventData, GameObject target)
    {
        float distance;

        Bounds bounds = target.GetComponent<Collider2D>().bounds;

        distance = Vector3.Distance(bounds.ClosestPoint(eventData.pointerPressRaycast.worldPosition), eventData.pointerPressRaycast.worldPosition);

        return distance < CameraRig.instance.ConvertToShipZoom(selectShipOverOrderRange);
    }

    /// <summary>
    /// Matches a second tap from the same pointer within doubleClickTime real seconds and under
    /// MAX_DOUBLE_TAP_DISTANCE in screen-percent units; a non-drag miss re-arms with the new tap, a
    /// dragging miss disarms.
    /// </summary>
    private bool CheckDoubleClick(PointerEventData eventData)
    {
        float dist = TouchHelper.ScreenPercent(eventData.position - screenPos).magnitude;

        if (Time.realtimeSinceStartup - lastClick < doubleClickTime && eventData.pointerId == touchId && dist < MAX_DOUBLE_TAP_DISTANCE)
        {
            touchId = -1;
            lastClick = 0;
            return true;
        }
        else if (!eventData.dragging)
        {
            if (eventData.pointerId != touchId)
            {
                touchId = eventData.pointerId;
            }
            screenPos = eventData.position;
            lastClick = Time.realtimeSinceStartup;
            return false;
        }
        else
        {
            touchId = -1;
            lastClick = 0;
            return false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Pans only in the single-touch state, by the screen-percent delta times moveRate.
        if (TouchManager.instance.state == TouchManager.State.SingleTouch)
        {
            CameraRig.instance.Move(MathHelper.ScreenPercent(eventData.delta) * moveRate);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
    }


}
