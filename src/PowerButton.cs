/*
 * UI button bound to one Power. Awake applies the serialized power's icon, a click asks
 * PowerManager to use the power with this button, and pointer-down asks it to show the power.
 * Select and Deselect tint the button white or grey, and only Select plays the order sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PowerButton : MonoBehaviour, IPointerDownHandler
{
    public Power power;
    public Image iconImage;

    private void Awake()
    {
        SetPower(power);
    }

    public void SetPower(Power power)
    {
        this.power = power;

        if (power != null)
            iconImage.sprite = power.icon;
    }

    public void OnClick()
    {
        PowerManager.instance.UsePower(this);
    }

    public void Select()
    {
        // GetComponentInChildren checks this GameObject before its children, so the Image tinted
        // here is the first one found, which may be iconImage.
        GetComponentInChildren<Image>().color = Color.white;
        iconImage.color = Color.white;

        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderSelect);
    }

    public void Deselect()
    {
        GetComponentInChildren<Image>().color = Color.grey;
        iconImage.color = Color.grey;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PowerManager.instance.ShowPower(power);
    }
}
