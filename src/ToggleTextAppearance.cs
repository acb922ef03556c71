/*
 * Colors and uniformly scales a graphic to match the on or off state of the Toggle on this same
 * object, and syncs again on each enable.
 */
using UnityEngine;
using UnityEngine.UI;


public class ToggleTextAppearance : MonoBehaviour 
{
    public Graphic graphicToChange;

    public Color disabledColor;
    public Color enabledColor;

    public float disabledSize;
    public float enabledSize;

    #region Monobehaviour Functions

    void OnEnable()
    {
        UpdateToggleAppearance();
    }

    #endregion

    #region Public Functions

    public void UpdateToggleAppearance()
    {
        // The Toggle is looked up on every call, so this throws if none is on this object.
        var tog = this.GetComponent<Toggle>();
        if (tog.isOn)
        {
            graphicToChange.color = enabledColor;
            graphicToChange.transform.localScale = Vector3.one * enabledSize;
        }
        else
        {
            graphicToChange.color = disabledColor;
            graphicToChange.transform.localScale = Vector3.one * disabledSize;
        }
    }

    #endregion
}
