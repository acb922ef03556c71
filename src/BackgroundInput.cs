/*
 * Turns taps, drags and long presses on the battle background into camera pans, ship orders,
 * selection changes and box selection. A tap goes first to any chosen power, then to the
 * selection's order logic or to a ship near the tap, and SelectionManager reports whether an order
 * was used. A drag is forwarded to the object it began on, pans the camera, or sizes the
 * multi-select box after a double tap or a long press. The handlers share the inputUsed flag with
 * the hold-down coroutine: pointer down clears it and any click or drag sets it, so only an
 * untouched press starts box selection when the hold time runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class BackgroundInput : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
{
    /// <summary>
    /// Compared with TouchHelper.ScreenPercent of the pixel offset between two taps, so it is in
    /// screen-percent units, not pixels.
    /// </summary>
    public const float MAX_DOUBLE_TAP_DISTANCE = .12f;

    public float moveRate;
    public float doubleClickTime = .1f;
    public float holdDownTime = .5f;
    public float forgivenessSize;
    public float selectShipOverOrderRange;

    /// <summary>
    /// lastClick, screenPos and touchId hold the previous tap for CheckDoubleClick; lastClick 0
    /// with touchId -1 means no tap is armed.
    /// </summary>
    private float lastClick = 0;
    private Vector2 screenPos = Vector3.zero;
    private int touchId = -1;
    /// <summary>
    /// Object the current drag started on; it receives the drag messages until OnEndDrag clears it.
    /// </summary>
    private GameObject attached;
    bool multiSelecting;
    private float pointerDownTime;
    /// <summary>
    /// Set true by every click and drag and false by pointer down; WatchForHoldDown stops waiting
    /// as soon as it turns true.
    /// </summary>
    private bool inputUsed = true; 

    public void OnPointerClick(PointerEventData eventData)
    {
        // Marks the press as used so a running hold-down watch does not start box selection.
        inputUsed = true;
        if (!eventData.dragging)
        {
            // While a power is chosen, the tap goes to it.
            if (InputManager.instance.UsePower(eventData.pointerCurrentRaycast.worldPosition))
            {
                return;
            }
            GameObject overlapped = UIConfig.instance.CheckOverlapInput(eventData.pointerCurrentRaycast.worldPosition, forgivenessSize);

            // Order target under the tap for the first selected ship, or null when nothing is
            // selected.
            GameObject potentialTarget = SelectionManager.instance.GetPotentialClickOrder(eventData.pointerCurrentRaycast.worldPosition);
            GameObject allyShipOverlap = (overlapped != null && overlapped.GetComponentInParent<Ship>() != null) ? overlapped.GetComponentInParent<Ship>().gameObject : null;

            // Empty ground: with ships selected this sends them there, and the SetSelected(null)
            // afterwards clears the selection also when nothing was selected or no order was
            // given.
            if (overlapped == null && potentialTarget == null)
            {
                SelectionManager.instance.HandleClickOrder(eventData.pointerCurrentRaycast.worldPosition, potentialTarget);
                SelectionManager.instance.SetSelected(null);
            }
            else if (allyShipOverlap != potentialTarget && overlapped != null && overlapped.GetComponentInParent<Ship>() != null)
            {
                if (WithinShipClickRange(eventData, overlapped))
                {
                    overlapped.SendMessageUpwards("OnPointerClick", eventData,SendMessageOptions.DontRequireReceiver);
                    return;
                }
                AttemptToUseOrder(overlapped, potentialTarget, eventData);
            }
            else
            {
                AttemptToUseOrder(overlapped, potentialTarget, eventData);
            }
        }
    }

    /// <summary>
    /// The order is tried first; only when SelectionManager reports no order was used does the tap
    /// fall through to the overlapped object, or clear the selection when there is none.
    /// </summary>
    private void AttemptToUseOrder(GameObject overlapped, GameObject potentialTarget, PointerEventData eventData)
    {
        if (!SelectionManager.instance.HandleClickOrder(eventData.pointerCurrentRaycast.worldPosition, potentialTarget))
        {
            if (overlapped != null)
            {
                overlapped.SendMessageUpwards("OnPointerClick", eventData, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SelectionManager.instance.SetSelected(null);
            }
        }
    }

    /// <summary>
    /// Measures from the press position, not the release, to the nearest point of the object's
    /// Collider2D bounds, which is zero when the press is inside them. The object must carry a
    /// Collider2D itself, and the range is converted by the camera's current zoom.
    /// </summary>
    private bool WithinShipClickRange(PointerEventData eventData, GameObject targetShip)
    {
        float distance;

        Bounds bounds = targetShip.GetComponent<Collider2D>().bounds;

        distance = Vector3.Distance(bounds.ClosestPoint(eventData.pointerPressRaycast.worldPosition), eventData.pointerPressRaycast.worldPosition);

        return distance < CameraRig.instance.ConvertToShipZoom(selectShipOverOrderRange);
    }

    /// <summary>
    /// Returns true for the second of two taps by the same pointer within doubleClickTime real
    /// seconds and less than MAX_DOUBLE_TAP_DISTANCE apart, then disarms. With doubleClickTime .1,
    /// taps 0.08 s apart match, while taps 0.15 s apart do not and the second becomes the new first
    /// tap. A dragging event that does not match disarms.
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
        inputUsed = true;
        // After a double tap or long press the whole drag sizes the box selection.
        if (multiSelecting)
        {
            CameraTouchControls.instance.multiSelectPanel.OnDrag(eventData.position);
            return;
        }

        if (attached != null)
        {
            // While the AI controls the player, each drag event on a grabbed object shows the AI
            // notice and plays the cancel sound instead, and the camera pans below.
            if (!PlayerManager.instance.controllingPlayer.aiControlled)
            {
                attached.SendMessageUpwards("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(GameEvent.Type.AiControlling, eventData.pointerCurrentRaycast.worldPosition));
                SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
            }
        }
        if (attached == null || PlayerManager.instance.controllingPlayer.aiControlled)
        {
            // Pans only in the single-touch state; the move is the frame's screen-percent delta
            // times moveRate.
            if (TouchManager.instance.state == TouchManager.State.SingleTouch)
            {
                CameraRig.instance.Move(MathHelper.ScreenPercent(eventData.delta) * moveRate);
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        inputUsed = true;
        if (multiSelecting || PlayerManager.instance.controllingPlayer.aiControlled)
        {
            return;
        }
        // A double tap whose second tap starts the drag begins box selection; otherwise the drag
        // grabs whatever lies within forgivenessSize of the pointer.
        if (CheckDoubleClick(eventData))
        {
            StartMultiSelect();
        }
        else
        {
            attached = UIConfig.instance.CheckOverlapInput(eventData.pointerCurrentRaycast.worldPosition, forgivenessSize);

            if (attached != null)
            {
                attached.SendMessageUpwards("OnBeginDrag", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The ship is released whenever it was grabbed, also when AI control began during the drag.
        if(attached != null)
        {
            attached.SendMessageUpwards("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
            attached = null; 
        }
        // Ends box selection so later drags pan or grab again.
        multiSelecting = false; 
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDownTime = Time.time;
        inputUsed = false;
        // Each press starts a hold-down watch that box-selects if the press stays unused.
        StartCoroutine(WatchForHoldDown());
    }

    private void StartMultiSelect()
    {
        // Clears the selection and drops the grabbed object so following drag events only resize
        // the box, which starts at the touch center.
        SelectionManager.instance.SetSelected(null);
        CameraTouchControls.instance.multiSelectPanel.OnBeginDrag(TouchManager.GetCenterPixelTouch());
        attached = null;
        multiSelecting = true;
    }

    /// <summary>
    /// Waits one frame, then counts unscaled time so time scaling does not change the hold length,
    /// and keeps waiting while TouchManager is still deciding the touch state. With holdDownTime
    /// .5, a single-finger press left alone for half a second starts box selection; a click or drag
    /// before that ends the wait without it.
    /// </summary>
    private IEnumerator WatchForHoldDown()
    {
        float timePassed = 0;
        yield return null;
        while((timePassed < holdDownTime || TouchManager.instance.deciding) && !inputUsed)
        {
            timePassed += Time.unscaledDeltaTime;
            yield return null;
        }
        if(TouchManager.instance.state == TouchManager.State.SingleTouch && !multiSelecting && !inputUsed)
        {
            StartMultiSelect();
        }
    }
}
