/*
 * Shows the chosen arrows, then reparents this UI object under a given element and zeroes its
 * anchored position there.
 */
using UnityEngine;

public class AttachToUiElement : MonoBehaviour 
{
    public GameObject aboveArrow;
    public GameObject leftArrow;
    public GameObject rightArrow;

	#region Public Functions

    public void Init(GameObject uiElement, bool above, bool left, bool right)
    {
        aboveArrow.SetActive(above);

        leftArrow.SetActive(left);

        rightArrow.SetActive(right);

        // False keeps local values, so the zeroed position below is relative to the new parent.
        this.transform.SetParent(uiElement.transform, false);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

	#endregion
}
