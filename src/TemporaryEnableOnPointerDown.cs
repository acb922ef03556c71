/*
 * Keeps the target object active only while a pointer is held down on this UI element.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TemporaryEnableOnPointerDown : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public GameObject toEnable;

    public void OnPointerDown(PointerEventData eventData)
    {
        toEnable.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        toEnable.SetActive(false);
    }

}
