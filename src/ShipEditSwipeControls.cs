/*
 * Turns pointer gestures on the ship edit view into navigation. When swiping is enabled, ending a
 * drag steps the fleet choice panel's edit entry, and a release without dragging hides the edit
 * panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShipEditSwipeControls : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler, IPointerUpHandler, IPointerDownHandler {

	public GameObject editPanel;
	public FleetShipChoicePanel choicePanel;

	public bool useSwipe = false;

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!useSwipe) {
			return;
		}

		// A rightward drag gives +1; a leftward or zero drag gives -1.
		if (eventData.position.x - eventData.pressPosition.x > 0) {
			choicePanel.EditNextEntry(1);
		}
		else {
			choicePanel.EditNextEntry(-1);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!eventData.dragging) {
			editPanel.SetActive(false);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
	}
}
