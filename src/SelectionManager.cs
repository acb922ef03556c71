/*
 * Holds the list of selected ships and turns taps on the battlefield into orders for them. Most
 * list changes go through SetSelected, which raises OnChangeSelected; box select and control
 * groups clear once and then add ships without deselecting. HandleClickOrder either moves the
 * whole group in formation to a point or gives every ship the first order the target offers the
 * first selected ship, then shows an order popup and clears the selection. Leader orders reach the
 * rest of the selection through each handler's InputHandler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SelectionManager : MonoBehaviour
{
    public static SelectionManager instance;

    public float cancelSelectionRange;

    /// <summary>
    /// Empty delegates so they can be invoked without listeners; OnShowMoveUI gets the negation of
    /// SetOrderOverlay's flag.
    /// </summary>
    public static Action<bool> OnShowMoveUI = (a) => { };
    public static Action OnChangeSelected = () => { };

    private void Awake()
    {
        selected = new List<SelectionHandler>();
        instance = this;
    }

    public List<SelectionHandler> selected { get; private set; }

    /// <summary>
    /// Re-selecting a member already in the list returns before anything changes, OnChangeSelected
    /// included. Null always clears, whatever deselectPrevious says; with deselectPrevious false
    /// the handler is added to the current list. Null entries are skipped when deselecting. The
    /// voice plays only with playSound set, the previous selection replaced, and something
    /// selected.
    /// </summary>
    public void SetSelected(SelectionHandler newSelection, bool deselectPrevious = true, bool playSound = false)
	{
		//no need to do anything if the new selection is already selcted
		if (selected.Contains(newSelection) && newSelection != null)
		{
			return;
		}

        if (deselectPrevious || newSelection == null)
        {
            foreach (SelectionHandler selection in selected)
            {
                if (selection != null)
                    selection.Deselect();
            }
            selected.Clear();
        }
        if (newSelection != null)
        {
            selected.Add(newSelection);
            newSelection.Select();
        }

        if (deselectPrevious && selected.Count > 0 && playSound)
        {
            VocalManager.instance.PlayVocals(VocalEntry.LineName.UnitSelected);
        }
        OnChangeSelected();
    }

    public void AttemptRemoveFromSelection(SelectionHandler removed)
    {
        if (selected.Contains(removed))
        {
            selected.Remove(removed);
            OnChangeSelected();
        }
    }

    public void Deselect()
    {
        SetSelected(null);
    }

    public void SetOrderOverlay(bool online)
    {
        SetSelected(null);
        OnShowMoveUI(!online);
    }

    public void SelectBox(Vector3 startPos, Vector3 endPos)
    {
        SetSelected(null);

        // Only colliders on the controlling player's friendly ship layers are found, and only
        // those whose own object has a SelectionHandler are added, one at a time without clearing.
        Collider2D[] cols = Physics2D.OverlapAreaAll(startPos, endPos, FactionManager.instance.GetFriendlyShipLayers(PlayerManager.instance.controllingPlayer.faction));
        GameObject newSelectionObject;

        foreach (Collider2D c in cols)
        {
            newSelectionObject = c.gameObject;

            if (newSelectionObject.GetComponent<SelectionHandler>() != null)
            {
                SetSelected(newSelectionObject.GetComponent<SelectionHandler>(), false);
            }
        }
        // The voice plays once for the whole box, not per ship.
        if (selected.Count > 0)
        {
            VocalManager.instance.PlayVocals(VocalEntry.LineName.UnitSelected);
        }
    }

    internal bool IsMultiSelecting()
    {
        // True only with two or more ships selected.
        return selected.Count > 1;
    }

    /// <summary>
    /// Hands the leader's order to every other selected ship's input handler, passing the leader's
    /// object.
    /// </summary>
    public void PassOrder(TemporaryOrder orderToCopy, InputHandler leader, Vector3 targetPoint, float length)
    {
        foreach (SelectionHandler selection in selected)
        {
            if (selection != null && selection.GetInputHandler() != leader)
            {
                selection.GetInputHandler().PassOrder(orderToCopy, targetPoint, length, leader.gameObject);
            }
        }
    }

    public void FinishPassOrder(InputHandler leader, TemporaryOrder orderToCopy)
    {
        foreach (SelectionHandler selection in selected)
        {
            if (selection != null && selection.GetInputHandler() != leader)
            {
                selection.GetInputHandler().FinishPassOrder(orderToCopy);
            }
        }
        // Shows the popup and clears the selection once the copied order is finished.
        DisplayOrderPopup(orderToCopy.orderType);

        SetSelected(null);
    }

    public GameObject GetPotentialClickOrder(Vector3 target)
    {
        if (selected.Count == 0)
        {
            return null;
        }

        // Order targets are judged for the first selected ship only.
        return InputManager.instance.GetPossibleOrderTarget(target, selected[0].GetComponent<Ship>());
    }

    public bool HandleClickOrder(Vector3 target, GameObject possibleTarget)
    {
        // False means no order was used, so the caller falls back to selecting or clearing.
        if (selected.Count == 0)
        {
            return false;
        }

        if (PlayerManager.instance.controllingPlayer.aiControlled)
        {
            GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(GameEvent.Type.AiControlling, target));
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
            return false;
        }

        // With one ship selected, a tap too close to it cancels the selection and counts as
        // handled. The radius is touch scale times cancelSelectionRange, halved when a target is
        // under the tap; with scale 1 and range 2, a ground tap within 2 units or a target tap
        // within 1 unit only deselects.
        if (selected.Count == 1)
        {
            if ((possibleTarget == null && CheckTooClose(selected[0].transform.position, target, 1f)) || (possibleTarget != null && CheckTooClose(selected[0].transform.position, target, .5f)))
            {
                SetSelected(null);
                return true;
            }
        }

        if (possibleTarget == null)
        {
            // Each ship keeps its place relative to the group center, turned toward the move
            // direction, so the group arrives spread out instead of on one point.
            Vector3 centerPoint = GetCurrentSelectionCenterPoint();
            //go to location 
            foreach (SelectionHandler selection in selected)
            {
                selection.GetComponent<ShipBehaviourHandler>().GiveOrder(
                    new OrderMove(selection.GetComponent<Ship>(), GetTargetWithOffset(centerPoint, target, selection.transform.position, 1f, 2.5f)));
            }
            DisplayOrderPopup(Order.Type.Move);
        }
        else
        {
            // Options are asked for the first selected ship and the first one is given to every
            // ship; with no option the tap is not used and the selection stays.
            Order.Type[] options = possibleTarget.GetComponent<IOrderTarget>().GetOrderOptions(selected[0].GetComponent<Ship>());

            if (options == null || options.Length == 0)
            {
                return false;
            }

            foreach (SelectionHandler selection in selected)
            {
                selection.GetComponent<ShipBehaviourHandler>().GiveOrder(options[0], null, possibleTarget);
            }
            DisplayOrderPopup(options[0]);
        }

        SetSelected(null);
        return true;
    }

    public void SelectGroup(int group)
    {
        SetSelected(null);
        foreach (Ship ship in PlayerManager.instance.controllingPlayer.fleet.ships)
        {
            if (ship.controlGroup == group)
            {
                SetSelected(ship.GetComponentInChildren<SelectionHandler>(), false);
            }
        }
        if (selected.Count > 0)
        {
            VocalManager.instance.PlayVocals(VocalEntry.LineName.UnitSelected);
        }
    }

    private void DisplayOrderPopup(Order.Type type)
    {
        // The popup sits above the group: x and z are the average position but y is the highest
        // ship's y. The average divides by selected.Count, so at least one ship must be selected.
        Vector3 average = Vector3.zero;
        float height = float.MinValue;
        for (int i = 0; i < selected.Count; i++)
        {
            average += selected[i].transform.position;
            if (selected[i].transform.position.y > height)
            {
                height = selected[i].transform.position.y;
            }
        }
        average /= selected.Count;
        average.y = height;

        // A single ship gets an indicator tied to that ship; a group gets one at the combined
        // point one unit up, with the order's color, icon and text, and its voice line when the
        // order info asks for one.
        if (selected.Count == 1)
        {
            GameObject alertObj = PoolManager.instance.SpawnPrefab(UIConfig.instance.orderAlertPrefab, transform.position, Quaternion.identity);
            alertObj.GetComponent<OrderIndicator>().Init(selected[0].GetComponent<Ship>(), type);
        }
        else
        {
            GameObject alertObj = PoolManager.instance.SpawnPrefab(UIConfig.instance.orderAlertPrefab, transform.position, Quaternion.identity);
            OrderInfo info = UIConfig.instance.GetOrderInfo(type);
            alertObj.GetComponent<OrderIndicator>().Init(average + Vector3.up, info.color, info.icon, info.actionText);
            if (info.useVocals)
            {
                VocalManager.instance.PlayVocals(info.vocalLine);
            }
        }
    }

    public void CancelOrder()
    {
        if (selected == null)
        {
            return;
        }

        // Every selected ship is given OrderNone, then the selection is cleared.
        foreach (SelectionHandler selection in selected)
        {
            selection.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderNone(selection.GetComponent<Ship>()));
        }

        SetSelected(null);
    }

    private bool CheckTooClose(Vector3 position, Vector3 target, float mod)
    {
        // The radius scales with the UI touch scale; mod keeps it or shrinks it.
        return Vector3.Distance(position, target) < UIConfig.instance.GetUITouchScale() * cancelSelectionRange * mod;
    }

    private Vector3 GetCurrentSelectionCenterPoint()
    {
        Vector3 center;
        center = new Vector3();
        for (int i = 0; i < selected.Count; i++)
        {
            center += selected[i].transform.position;
        }
        // Mean of the selected positions, divided by the count, so it expects a non-empty
        // selection.
        return center / selected.Count;
    }

    /// <summary>
    /// Turns the ship's direction from the group center by the angle of the move direction and
    /// places the ship that far from the target, clamped to minDistance..maxDistance. Center (0,0),
    /// ship (0,2), target (10,0): angle 0, result (10,2); target (0,10): 90 degrees turns (0,1)
    /// into (-1,0), result (-2,10). A ship at the center has a zero direction and lands on the
    /// target.
    /// </summary>
    private Vector3 GetTargetWithOffset(Vector3 centerPoint, Vector3 targetPoint, Vector3 startPosition, float minDistance, float maxDistance)
    {
        float distToCenter = Vector3.Distance(centerPoint, startPosition);

        Vector3 offset = (startPosition - centerPoint).normalized;

        Vector3 diff = targetPoint - centerPoint;
        float targetAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        targetAngle = MathHelper.ConvertAngleToPositive(targetAngle);

        offset = Quaternion.Euler(0, 0, targetAngle) * offset;

        return targetPoint + offset.normalized * Mathf.Clamp(distToCenter, minDistance, maxDistance);
    }
}
