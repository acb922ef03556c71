/*
 * Tints the first UI Graphic on this object or its children with colorToUse while a drag is in
 * progress, and puts back its original colour when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeColorOnDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public Color colorToUse;

    Color startColor;

    void Awake()
    {
        // Captured once, so every restore writes this value back and overrides any colour change
        // made elsewhere after Awake.
        startColor = GetComponentInChildren<UnityEngine.UI.Graphic>().color;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponentInChildren<UnityEngine.UI.Graphic>().color = colorToUse;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GetComponentInChildren<UnityEngine.UI.Graphic>().color = startColor;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        GetComponentInChildren<UnityEngine.UI.Graphic>().color = colorToUse;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GetComponentInChildren<UnityEngine.UI.Graphic>().color = startColor;
    }
}
