/*
 * Drag surface that records a path drawn by the player and hands it to a set of carrier bays.
 * StartWatchingDrawPath stores the bays and bay type and shows the panel. Each drag event then
 * adds world-space points, and ending the drag sends the finished path to every stored bay and
 * hides the panel again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CarrierDrawPanel : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    List<Vector3> drawPath = new List<Vector3>();
    List<CarrierBayHandler> currentBays = new List<CarrierBayHandler>();
    public float minDistance = 1.4f;

    CarrierBay.Type currentType;

    public void StartWatchingDrawPath(List<CarrierBayHandler> carrierBays, CarrierBay.Type type)
    {
        currentType = type;
        currentBays = carrierBays;
        gameObject.SetActive(true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A new list per drag, so arrays already handed to bays are never appended to.
        drawPath = new List<Vector3>();
        AddPoint(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        AddPoint(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        AddPoint(eventData.position);
        foreach (CarrierBayHandler bay in currentBays)
        {
            bay.SetFlightPath((int)currentType, drawPath.ToArray());
        }
        gameObject.SetActive(false);
    }

    void AddPoint(Vector2 screenPos)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(screenPos);
        pos.z = 0;
        // The first point is always kept; later points only if they lie more than minDistance from
        // the last kept one, so with 1.4 a point 1.0 away is dropped.
        if (drawPath.Count == 0 || CheckMinDistance(pos))
        {
            drawPath.Add(pos);
        }
    }


    bool CheckMinDistance(Vector3 newPos)
    {
        return Vector3.Distance(newPos, drawPath[drawPath.Count - 1]) > minDistance;
    }
}
