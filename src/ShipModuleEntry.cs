/*
 * A selectable button for a ship's carrier bay. Init stores the bay, its weapon choice and an
 * index, then draws the button from that weapon. Select reports the entry to the callback given by
 * ShipWeaponChoicePanel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents the display of a carrier module for a ship.
/// </summary>
public class ShipModuleEntry : MonoBehaviour, IMenuSelectable
{
    public CarrierBayHandler carrierBayHandler { get; private set; }
    public int index { get; private set; }

    private System.Action<ShipModuleEntry> selectedCallback;
    private CustomShipWeapon customWeapon;
    private Weapon selectedWeapon;

    public void Init(CarrierBayHandler carrierBayHandler, CustomShipWeapon customWeapon, int index, System.Action<ShipModuleEntry> selectedCallback)
    {
        this.customWeapon = customWeapon;
        this.index = index;
        this.carrierBayHandler = carrierBayHandler;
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
        // The weapon is read afresh from the choice on each call, so calling this again after the
        // choice changes relabels and recolours the button.
        selectedWeapon = customWeapon.GetWeapon();
        GetComponentInChildren<Text>().text = selectedWeapon.weaponName;
        // The tint comes from the emission colour of the material indexed by this weapon type.
        GetComponent<Image>().color = ShipConfig.instance.weaponTypeMaterials[(int)selectedWeapon.weaponType].GetColor("_EmisColor");
    }
}
