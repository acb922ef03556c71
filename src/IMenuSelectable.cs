/*
 * Contract for menu entries that can be marked selected or not.
 */
using UnityEngine;

public interface IMenuSelectable
{
    void SetSelected(bool newState);
}
