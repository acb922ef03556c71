/*
 * Lets a UI element be dragged within clamped offsets from a rest point, invokes a callback when
 * the drag reaches an extent, and eases the element back to rest afterwards. Init must run first
 * because it sets the rect, rest point and callback; until then the drag handlers return early.
 * With scrolling enabled, mostly vertical drags and the begin and end of each drag are forwarded
 * to a parent ScrollRect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections;

public class UiFollowMouse : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    #region Variables

    public Vector2 minMove;
    public Vector2 maxMove;

    public float snapTime = 2;
    public float dragReductionMod = .8f;

    private Action hitExtentCallback;

    private Vector2 startLocation;
    private RectTransform rect;

    /// <summary>
    /// Cleared by OnDrag, so a running ReturnToResting loop stops and leaves the element where the
    /// drag puts it.
    /// </summary>
    private bool returning;
    private bool usingScroll;

    private bool firing;

    #endregion

    #region Monobehaviour Functions

    void OnEnable()
    {
        //Set firing to false when re enabled. Useful if we get a pointer up before the timeout closes
        firing = false;
    }

    void OnDisable()
    {
        //Set firing to false when disabled. Useful if we get a pointer up before the timeout closes
        firing = false;
    }

    #endregion

    #region Callback Functions

    public void Init(Action callback, bool usingScroll = false)
    {
        enabled = true;
        rect = GetComponent<RectTransform>();

        // When a child TweenUiContinousOnEnable is initialized, its start position is used as the rest
        // point instead of the current position.
        if (GetComponentInChildren<TweenUiContinousOnEnable>() && GetComponentInChildren<TweenUiContinousOnEnable>().initialized)
        {
            startLocation = GetComponentInChildren<TweenUiContinousOnEnable>().GetStartPos();
        }
        else
        {
            startLocation = rect.anchoredPosition;
        }
 
        hitExtentCallback = callback;
        this.usingScroll = usingScroll;
    }

    #endregion

    #region Mouse Handling Functions

    public void OnDrag(PointerEventData eventData)
    {
        returning = false;

        if (rect == null)
        {
            return;
        }

        // Example: pressed at (100, 100) and now at (300, 100) with dragReductionMod 0.8 gives
        // (160, 0), which a maxMove.x of 120 clamps to 120, an extent.
        Vector2 movement = (eventData.position - eventData.pressPosition) * dragReductionMod;

        movement.x = Mathf.Clamp(movement.x, minMove.x, maxMove.x);
        movement.y = Mathf.Clamp(movement.y, minMove.y, maxMove.y);

        if (usingScroll)
        {
            // A delta of (4, 3) counts as vertical because 2 < 3, so the element stays put and the
            // parent may scroll instead.
            if ( Mathf.Abs(eventData.delta.x) / 2f < Mathf.Abs(eventData.delta.y))
            {
                //Let our parent scroll, if it exists
                if (GetComponentInParent<ScrollRect>() != null && GetComponent<ScrollRect>() == null)
                {
                    GetComponentInParent<ScrollRect>().SendMessage("OnDrag", eventData);
                }
                return;
            }
        }

        rect.anchoredPosition = startLocation + movement;

        //We fire each time we hit the edge of our rect
        if (movement.x == minMove.x || movement.x == maxMove.x)
        {
            // The nonzero check means an extent of 0, which movement equals whenever it is clamped
            // to rest, never fires.
            if (movement.x != 0 && !firing)
            {
                StartCoroutine(Fire());
                return;
            }
        }

        if (movement.y == minMove.y || movement.y == maxMove.y)
        {
            if (movement.y != 0 && !firing)
            {
                StartCoroutine(Fire());
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (rect == null)
        {
            return;
        }

        if (usingScroll && GetComponentInParent<ScrollRect>() != null)
        {
            GetComponentInParent<ScrollRect>().SendMessage("OnEndDrag", eventData);
        }

        if (!returning)
        {
            StartCoroutine(ReturnToResting());
        }
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// The firing flag and 0.1 s wait stop repeated drag frames at an extent from invoking the
    /// callback more than once per window.
    /// </summary>
    private IEnumerator Fire()
    {
        if (!returning)
        {
            StartCoroutine(ReturnToResting());
        }

        if (!firing)
        {
            hitExtentCallback();
            firing = true;

            yield return new WaitForSeconds(.1f);

            firing = false;
        }
    }

    private IEnumerator ReturnToResting()
    {
        returning = true;

        while (returning && Vector2.Distance(startLocation, GetComponent<RectTransform>().anchoredPosition) > .001f)
        {
            // Moves the fraction Time.deltaTime * snapTime of the remaining gap each frame, about
            // 3% at 60 fps with snapTime 2, so it eases out and needs the final snap below.
            Vector2 newPos = Vector2.Lerp(rect.anchoredPosition, startLocation, Time.deltaTime * snapTime);

            rect.anchoredPosition = newPos;

            yield return null;
        }

        if (returning)
        {
            rect.anchoredPosition = startLocation;
            returning = false;
        }
    }

    #endregion

    public void OnBeginDrag(PointerEventData eventData)
    {
        //Let our parent scroll, if it exists
        if (usingScroll && GetComponentInParent<ScrollRect>() != null)
        {
            GetComponentInParent<ScrollRect>().SendMessage("OnBeginDrag", eventData);
        }
    }
}
