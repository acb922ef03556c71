/*
 * Background input that only moves the camera: single-finger drags pan it and a double tap
 * switches camera mode at the tapped world point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraOnlyInput : MonoBehaviour, IDragHandler, IPointerClickHandler
{
    public float moveRate;
    public float doubleClickTime = .1f;

    private float lastClick = 0;
    private Vector2 screenPos = Vector2.zero;
    private int touchId = -1;
    private float pointerDownTime;

    public void OnPointerClick(PointerEventData eventData)
    {
        // CheckDoubleClick runs before the drag test so every click updates the tap state.
        if (CheckDoubleClick(eventData) && !eventData.dragging)
        {
            CameraRig.instance.SwitchMode(eventData.pointerCurrentRaycast.worldPosition);
        }
    }

    /// <summary>
    /// Arms on a non-drag tap, matches a second tap from the same pointer inside doubleClickTime
    /// real seconds, and disarms after a match or on a dragging event.
    /// </summary>
    private bool CheckDoubleClick(PointerEventData eventData)
    {
        float dist = TouchHelper.ScreenPercent(eventData.position - screenPos).magnitude;

        // The same distance limit as in the other background inputs.
        if (Time.realtimeSinceStartup - lastClick < doubleClickTime && eventData.pointerId == touchId && dist < BackgroundInput.MAX_DOUBLE_TAP_DISTANCE)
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
        // Pans by the screen-percent delta times moveRate, only with one touch.
        if (TouchManager.instance.state == TouchManager.State.SingleTouch)
        {
            CameraRig.instance.Move(MathHelper.ScreenPercent(eventData.delta) * moveRate);
        }
    }
}
