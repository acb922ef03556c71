/*
 * Shows the details of one weapon component or carrier bay. The parameterless Init hides the
 * display and clears it. The CustomShip overload looks up the weapon saved for the component and
 * fetches it by id from WeaponConfig, while the Ship overload uses the weapon the component itself
 * holds. current records which component is on show.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for showing a module (weapon or carrier bay, soon to be shield) off to the player.
/// </summary>
public class ShipModuleDisplay : MonoBehaviour
{
    public WeaponDisplay weaponDisplay;
    public WeaponComponentDisplay weaponComponentDisplay;

    private CustomShip customShip;
    private Ship ship;

    public Component current { get; private set; }

    public void Init()
    {
        gameObject.SetActive(false);
        current = null;
        customShip = null;
        ship = null;
    }

    public void Init(CustomShip customShip, Component component, float damageBonus, DamageModifiers damageMods)
    {
        gameObject.SetActive(true);
        current = component;
        this.customShip = customShip;

        if (customShip != null && component != null)
        {
            // Any component that is not a WeaponComponent is cast to CarrierBayHandler, so only
            // those two types can be passed.
            if (component is WeaponComponent)
            {
                // For a customised ship, the saved weapon choice decides what is displayed, not
                // the component's own weapon.
                weaponDisplay.DisplayWeapon(WeaponConfig.instance.GetWeapon(customShip.GetSavedWeapon((WeaponComponent)component).weaponId), damageBonus, damageMods);
                weaponComponentDisplay.DisplayWeaponComponent((WeaponComponent)component, ShipConfig.instance.GetWeaponColor(customShip.GetSavedWeapon((WeaponComponent)component).GetWeapon()));
            }
            else
            {
                // Carrier bays update only the weapon panel; weaponComponentDisplay is not touched
                // on this path.
                weaponDisplay.DisplayWeapon(WeaponConfig.instance.GetWeapon(customShip.GetSavedComponent((CarrierBayHandler)component).weaponId), damageBonus, damageMods);
            }
        }
        else
        {
            // With no ship or no component, the weapon panel is hidden while this display itself
            // stays active.
            weaponDisplay.gameObject.SetActive(false);
        }
    }

    public void Init(Ship ship, Component component, float damageBonus, DamageModifiers damageMods)
    {
        gameObject.SetActive(true);
        current = component;
        this.ship = ship;

        if (ship != null && component != null)
        {
            if (component is WeaponComponent)
            {
                weaponDisplay.DisplayWeapon(((WeaponComponent)component).weapon, damageBonus, damageMods);
                weaponComponentDisplay.DisplayWeaponComponent((WeaponComponent)component, ShipConfig.instance.GetWeaponColor(((WeaponComponent)component).weapon));
            }
            else
            {
                weaponDisplay.DisplayWeapon(((CarrierBayHandler)component).weapon, damageBonus, damageMods);
            }
        }
        else
        {
            weaponDisplay.gameObject.SetActive(false);
        }
    }
}
