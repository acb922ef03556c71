/*
 * Tints the first UI Graphic on this object or its children with colorToUse while a pointer is
 * held down on it, and restores the colour captured at Awake on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeColorOnPointerDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Color colorToUse;

    Color startColor;

    void Awake()
    {
        startColor = GetComponentInChildren<UnityEngine.UI.Graphic>().color;
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        GetComponentInChildren<UnityEngine.UI.Graphic>().color = colorToUse;
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        GetComponentInChildren<UnityEngine.UI.Graphic>().color = startColor;
    }

    
}
