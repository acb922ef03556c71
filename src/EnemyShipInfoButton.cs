/*
 * A clickable marker placed at the lower-right corner of a ship's normal sprite. When clicked, it
 * passes the ship to the callback given in Init.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EnemyShipInfoButton : MonoBehaviour, IPointerClickHandler
{
    Ship ship;

    Action<Ship> clickCallback;

    public void Init(Ship ship, Action<Ship> callback)
    {
        this.ship = ship;
        clickCallback = callback;

        Bounds shipBounds = ship.shipGraphics.normalObject.GetComponent<SpriteRenderer>().bounds;

        // Bounds max.x and min.y give the sprite's bottom-right corner, with z set to 0.
        transform.position = new Vector3(shipBounds.max.x, shipBounds.min.y);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        clickCallback.Invoke(ship);
    }
}
