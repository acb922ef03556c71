/*
 * Lays out a ship's weapons and carrier bay as selectable entries and shows the picked one in
 * moduleDisplay. Either SetupShip overload records the ship, damage mods and bonus. CleanupOld
 * then destroys the previous entries, SortWeapons splits the weapon components into broadside and
 * frontal lists and finds the carrier bay, and ShowWeapons builds entries wired to SelectEntry or
 * SelectModule. Throughout, whether customShip is null decides if saved choices or a plain ship's
 * own weapons are used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a ship and its weapon choices.
/// </summary>
public class ShipWeaponChoicePanel : MonoBehaviour
{
    public GameObject broadsideLayoutUpper;
    public GameObject broadsideLayoutLower;
    public GameObject frontalLayout;

    public ShipModuleDisplay moduleDisplay;

    public GameObject carrierObject;
    public Text carrierText;
    public Text carrierTitleText;
    public Vector2 weaponChoiceSize;

    private CustomShip customShip;
    private Ship ship;
    private float damageBonus;
    private DamageModifiers damageMods;

    /// <summary>
    /// SortWeapons gathers the components here and ShowWeapons turns them into entries. The entry
    /// lists below hold the spawned rows so that CleanupOld can destroy them.
    /// </summary>
    private List<WeaponComponent> broadsideWeapons = new List<WeaponComponent>();
    private List<WeaponComponent> frontalWeapons = new List<WeaponComponent>();

    private List<ShipWeaponEntry> broadsideUpperEntries = new List<ShipWeaponEntry>();
    private List<ShipWeaponEntry> broadsideLowerEntries = new List<ShipWeaponEntry>();
    private List<ShipWeaponEntry> frontalEntries = new List<ShipWeaponEntry>();
    private List<ShipModuleEntry> moduleEntries = new List<ShipModuleEntry>();
    private CarrierBayHandler carrierBay;

    private List<IMenuSelectable> selected = new List<IMenuSelectable>();

    public void SetupShip(CustomShip customShip, DamageModifiers damageMods)
    {
        this.damageMods = damageMods;
        this.customShip = customShip;
        // The rank bonus multiplier becomes an extra fraction: a bonus of 1.2 gives damageBonus
        // 0.2. damageMods is set before SortWeapons, which reads it when writing the carrier text.
        damageBonus = RaceConfig.instance.GetBonusFromRank(RaceConfig.instance.DetermineRank(customShip.experience)) - 1f;
        CleanupOld();
        // The weapon components come from the ship that the custom ship produces, and AddEntry
        // later reads their saved choices.
        SortWeapons(customShip.GetShip());
        ShowWeapons();
    }

    public void SetupShip(Ship ship, DamageModifiers damageMods)
    {
        // A plain ship has no rank, so no bonus.
        damageBonus = 0f;
        // Clearing customShip switches every later lookup to the plain ship's own weapons.
        customShip = null;
        this.ship = ship;
        this.damageMods = damageMods;
        CleanupOld();
        SortWeapons(ship);
        ShowWeapons();
    }

    private void SortWeapons(Ship ship)
    {
        selected.Clear();

        broadsideWeapons.Clear();
        frontalWeapons.Clear();

        //this weird thing is to prevent champion ships from adding their weapons more than once.
        foreach (WeaponComponent weapon in ship.GetComponentsInChildren<WeaponComponent>())
        {
            // A broadside weapon is skipped when the list already holds one with the same slot
            // index, and a skipped one does not fall into the frontal branch. Frontal weapons are
            // added without that check.
            if (weapon.direction == WeaponComponent.Direction.Broadside && !ContainsBroadsideWeapon(weapon))
            {
                broadsideWeapons.Add(weapon);
            }
            else if (weapon.direction == WeaponComponent.Direction.Front)
            {
                frontalWeapons.Add(weapon);
            }
        }

        // GetComponent gives null for ships without a carrier bay. That hides the carrier section
        // and skips its entry.
        carrierBay = ship.GetComponent<CarrierBayHandler>();
        UpdateCarrierInfo(carrierBay);
    }

    private bool ContainsBroadsideWeapon(WeaponComponent weapon)
    {
        for (int i = 0; i < broadsideWeapons.Count; i++)
        {
            // The comparison is by slot index only, not by component identity.
            if (broadsideWeapons[i].weaponSlot.index == weapon.weaponSlot.index)
                return true;
        }
        return false;
    }

    private void CleanupOld()
    {
        Clean(broadsideUpperEntries);
        Clean(broadsideLowerEntries);
        Clean(frontalEntries);
        Clean(moduleEntries);

        // Resets the detail view so nothing from the previous ship stays on show.
        moduleDisplay.Init();
    }

    private void Clean(List<ShipWeaponEntry> entries)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            Destroy(entries[i].gameObject);
        }
        entries.Clear();
    }

    private void Clean(List<ShipModuleEntry> entries)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            Destroy(entries[i].gameObject);
        }
        entries.Clear();
    }

    private void ShowWeapons()
    {
        for (int i = 0; i < broadsideWeapons.Count; i++)
        {
            // Each broadside weapon appears twice, once in the upper layout and once in the lower,
            // with the same index.
            AddEntry(broadsideWeapons[i], broadsideUpperEntries, i, broadsideLayoutUpper);
            AddEntry(broadsideWeapons[i], broadsideLowerEntries, i, broadsideLayoutLower);
        }

        for (int i = 0; i < frontalWeapons.Count; i++)
        {
            AddEntry(frontalWeapons[i], frontalEntries, i, frontalLayout);
        }

        if (carrierBay != null)
        {
            // Only the single bay found by GetComponent is listed, at index 0.
            AddEntry(carrierBay, moduleEntries, 0, carrierObject);
        }
    }

    private void AddEntry(WeaponComponent weapon, List<ShipWeaponEntry> entries, int index, GameObject newParent)
    {
        GameObject newEntry = Instantiate(UIConfig.instance.shipWeaponEntryPrefab);
        if (customShip != null)
        {
            // A custom ship supplies the weapon saved for this component. A plain ship gets its
            // choice from CustomShipWeapon.GetCustomShipWeapon for the component.
            newEntry.GetComponent<ShipWeaponEntry>().Init(weapon, customShip.GetSavedWeapon(weapon), index, SelectEntry);
        }
        else
        {
            newEntry.GetComponent<ShipWeaponEntry>().Init(weapon, CustomShipWeapon.GetCustomShipWeapon(weapon), index, SelectEntry);
        }
        newEntry.transform.SetParent(newParent.transform, false);

        entries.Add(newEntry.GetComponent<ShipWeaponEntry>());
    }

    private void AddEntry(Component shipComponent, List<ShipModuleEntry> entries, int index, GameObject newParent)
    {
        GameObject newEntry = Instantiate(UIConfig.instance.shipModuleEntryPrefab);
        if (customShip != null)
        {
            newEntry.GetComponent<ShipModuleEntry>().Init((CarrierBayHandler)shipComponent, customShip.GetSavedComponent(shipComponent), index, SelectModule);
        }
        else
        {
            newEntry.GetComponent<ShipModuleEntry>().Init((CarrierBayHandler)shipComponent, CustomShipWeapon.GetSavedComponent(shipComponent), index, SelectModule);
        }
        newEntry.transform.SetParent(newParent.transform, false);

        entries.Add(newEntry.GetComponent<ShipModuleEntry>());
    }

    private void SelectEntry(ShipWeaponEntry entry)
    {
        // A null entry clears the display; otherwise, whether customShip is set chooses the plain
        // or the custom overload.
        if (entry != null && customShip == null)
        {
            moduleDisplay.Init(ship, entry.weaponComponent, damageBonus, damageMods);
        }
        else if (entry != null)
        {
            moduleDisplay.Init(customShip, entry.weaponComponent, damageBonus, damageMods);
        }
        else
        {
            moduleDisplay.Init();
        }
    }

    private void SelectModule(ShipModuleEntry entry)
    {
        if (entry != null && customShip == null)
        {
            // Carrier bays are shown with a zero damage bonus, whatever the ship's rank.
            moduleDisplay.Init(ship, entry.carrierBayHandler, 0f, damageMods);
        }
        else if (entry != null)
        {
            moduleDisplay.Init(customShip, entry.carrierBayHandler, 0f, damageMods);
        }
        else
        {
            moduleDisplay.Init();
        }
    }

    private void UpdateCarrierInfo(CarrierBayHandler carrierBay)
    {
        carrierObject.SetActive(carrierBay != null);

        if (carrierBay != null)
        {
            carrierTitleText.text = carrierBay.weapon.weaponName;

            // Each line is added only when that craft count is above zero, with strikecraftMod
            // added on: 4 interceptors and a mod of 1 give "Interceptors: 5".
            string info = string.Empty;

            if (carrierBay.weapon.numFighters > 0)
            {
                info += "Interceptors: " + (carrierBay.weapon.numFighters + damageMods.strikecraftMod) + "\n";
            }

            if (carrierBay.weapon.numBombers > 0)
            {
                bool bombersAreAssaultCraft = false;
                // Bombers are labelled assault craft when any bomber bay's craft fires a shot
                // carrying a StatusBullet component.
                foreach (CarrierBay bay in carrierBay.GetComponentsInChildren<CarrierBay>())
                {
                    if (bay.type == CarrierBay.Type.Bomber && bay.prefab.GetComponent<StrikecraftWeapon>().shotPrefab.GetComponent<StatusBullet>() != null)
                    {
                        bombersAreAssaultCraft = true;
                    }
                }
                if (bombersAreAssaultCraft)
                {
                    info += "Assault Craft: " + (carrierBay.weapon.numBombers + damageMods.strikecraftMod) + "\n";
                }
                else
                {
                    info += "Bombers: " + (carrierBay.weapon.numBombers + damageMods.strikecraftMod) + "\n";
                }
            }

            // Green marks counts raised by a positive strikecraftMod; a zero or negative mod shows
            // white.
            carrierText.color = damageMods.strikecraftMod > 0 ? Color.green : Color.white;
            carrierText.text = info;
        }
    }
}
