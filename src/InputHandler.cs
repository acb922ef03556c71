/*
 * Base for per-object input handlers, with virtual hooks SelectionManager calls to copy a leader's
 * order to the other selected ships.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class InputHandler : MonoBehaviour
{
    protected SelectionHandler selectionHandler;
    protected bool validInput;

    public virtual void HandleInput(PointerEventData eventData, GameObject caller)
    {
        Debug.Log("clicked");
    }

    /// <summary>
    /// Clears validInput, waits until TouchManager has decided the touch state, and only for a
    /// single touch marks the input valid and selects this handler's ship when a SelectionHandler
    /// is set.
    /// </summary>
    protected IEnumerator WatchForSingleTouch()
    {
        validInput = false;
        while (TouchManager.instance.deciding)
        {
            yield return null;
        }
        if (TouchManager.instance.state == TouchManager.State.SingleTouch)
        {
            validInput = true;
            if(selectionHandler != null)
            SelectionManager.instance.SetSelected(selectionHandler);
        }
    }

    /// <summary>
    /// Empty by default; overridden where a follower should copy the leader's order.
    /// </summary>
    public virtual void PassOrder(TemporaryOrder orderToCopy, Vector3 targetPoint, float length, GameObject leader)
    {

    }

    public virtual void FinishPassOrder(TemporaryOrder orderToCopy)
    {

    }
}
