/*
 * A selectable button for one weapon component. Init stores the component, its weapon choice and a
 * layout index, then draws the button from the chosen weapon. Select passes the entry to its
 * callback, which ShipWeaponChoicePanel uses to fill its module display.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents the display of a weapon component for a ship.
/// </summary>
public class ShipWeaponEntry : MonoBehaviour, IMenuSelectable
{
    public Image weaponImage;

    public WeaponComponent weaponComponent { get; private set; }
    public int index { get; private set; }

    private System.Action<ShipWeaponEntry> selectedCallback;
    private CustomShipWeapon customWeapon;
    private Weapon selectedWeapon;

    public void Init(WeaponComponent weaponComponent, CustomShipWeapon customWeapon, int index, System.Action<ShipWeaponEntry> selectedCallback)
    {
        this.customWeapon = customWeapon;
        this.index = index;
        this.weaponComponent = weaponComponent;
        this.selectedCallback = selectedCallback;

        UpdateAppearance();
    }

    public void SetSelected(bool newState)
    {
    }

    public void Select()
    {
        selectedCallback.Invoke(this);
    }

    public void UpdateAppearance()
    {
        // The weapon is read from the current choice on each call, so calling this after the
        // choice changes refreshes the label, tint and icon.
        selectedWeapon = customWeapon.GetWeapon();
        GetComponentInChildren<Text>().text = selectedWeapon.weaponName;
        weaponImage.color = ShipConfig.instance.weaponTypeMaterials[(int)selectedWeapon.weaponType].GetColor("_EmisColor");
        // Both the icon and the tint are indexed by the weapon type's enum value, so both arrays
        // need an item for every type.
        weaponImage.sprite = WeaponConfig.instance.weaponIcons[(int)selectedWeapon.weaponType];
    }
}
