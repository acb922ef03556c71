/*
 * Contract for things a ship can be ordered against, plus display scale.
 */
using UnityEngine;

public interface IOrderTarget
{
    Order.Type[] GetOrderOptions(Ship orderUser);
    Vector3 GetDisplayScale();
}
