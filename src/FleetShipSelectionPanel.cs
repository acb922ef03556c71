/*
 * Lists the ships a race can buy and feeds each pick into the FleetShipChoicePanel. Init keeps
 * only the classes allowed by CustomFleet.CanUseShipClass, sorts them and builds one
 * FleetShipChoiceEntry each, wired to AddShip. The class toggles hide or show rows by class.
 * ShowAvailability enables each row's button against the points the choice panel has left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Part of the fleet creation UI. Responsible for choosing ships to add to the fleet,
/// and telling the FleetShipChoicePanel what to add.
/// </summary>
public class FleetShipSelectionPanel : MonoBehaviour
{
    public GameObject grid;
    public GameObject shipChoicePrefab;
    public FleetShipChoicePanel choicePanel;

    private Race currentRace;
    private List<FleetShipChoiceEntry> entries = new List<FleetShipChoiceEntry>();

    public void Init(Race race, bool canUseCruisers = true, bool canUseCapital = true)
    {
        currentRace = race;

        for (int i = 0; i < entries.Count; i++)
        {
            Destroy(entries[i].gameObject);
        }
        entries.Clear();

        // Each available ship is a GameObject, so its Ship component is looked up both for the
        // class test and for the list.
        List<Ship> ships = new List<Ship>();
        for (int i = 0; i < race.availableShips.Length; i++)
        {
            if (CustomFleet.CanUseShipClass(race.availableShips[i].GetComponent<Ship>().shipClass, canUseCruisers, canUseCapital))
                ships.Add(race.availableShips[i].GetComponent<Ship>());
        }

        // List.Sort uses Ship's default comparison, so that comparison alone sets the row order.
        ships.Sort();

        for (int i = 0; i < ships.Count; i++)
        {
            AddEntry(ships[i]);
        }

        // The grid is sized from the number of ships built. ShowShips does not resize it when rows
        // are hidden.
        UiHelper.ResizeVerticalGrid(grid, shipChoicePrefab, ships.Count, 0f);
    }
    
    public void UpdatePoints()
    {
        ShowAvailability();
    }

    private void AddEntry(Ship ship)
    {
        GameObject newChoice = Instantiate(shipChoicePrefab);
        newChoice.GetComponent<FleetShipChoiceEntry>().Init(ship, AddShip);
        newChoice.transform.SetParent(grid.transform, false);
        entries.Add(newChoice.GetComponent<FleetShipChoiceEntry>());
    }

    /// <summary>
    /// Inefficient function to quickly kill ships based on their sizes.
    /// </summary>
    /// <param name="on"></param>
    public void ShowFrigates(bool on)
    {
        // Only a toggle turning on acts; its off event leaves the rows as they are, so switching
        // toggles applies just the newly chosen filter.
        if (!on)
            return;

        ShowShips(true, false, false);
    }
    public void ShowCruisers(bool on)
    {
        if (!on)
            return;

        ShowShips(false, true, false);
    }
    public void ShowBattleships(bool on)
    {
        if (!on)
            return;

        ShowShips(false, false, true);
    }
    public void ShowAll(bool on)
    {
        if (!on)
            return;

        ShowShips(true, true, true);
    }

    private void ShowShips(bool frigate, bool cruiser, bool battleship)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            // Rows of any class other than these three keep their current visibility.
            if (entries[i].ship.shipClass == Ship.Class.Frigate)
            {
                entries[i].gameObject.SetActive(frigate);
            }
            else if (entries[i].ship.shipClass == Ship.Class.Cruiser)
            {
                entries[i].gameObject.SetActive(cruiser);
            }
            else if (entries[i].ship.shipClass == Ship.Class.Battleship)
            {
                entries[i].gameObject.SetActive(battleship);
            }
        }

        // After each filter change, button states are refreshed against the current remaining
        // points.
        ShowAvailability();
    }

    private void ShowAvailability()
    {
        for (int i = 0; i < entries.Count; i++)
        {
            // The points left are passed to each row: max 100 and current 70 give 30.
            entries[i].ShowAvailability(choicePanel.maxPoints - choicePanel.currentPoints);
        }
    }

    private void UpdateGrid()
    {
        float rowHeight = shipChoicePrefab.GetComponent<LayoutElement>().minHeight;

        Vector2 size = grid.GetComponent<RectTransform>().sizeDelta;
        size.y = rowHeight * entries.Count + grid.GetComponent<VerticalLayoutGroup>().padding.top;
        grid.GetComponent<RectTransform>().sizeDelta = size;
    }

    /// <summary>
    /// Inline function that adds a ship to the fleet choices.
    /// </summary>
    /// <param name="ship"></param>
    private void AddShip(Ship ship)
    {
        // A fresh CustomShip with an empty weapon list and zeroes for both numeric arguments is
        // added at the top of the chosen list, subject to the point limit.
        choicePanel.AddEntry(new CustomShip(ship, currentRace.raceId, new List<CustomShipWeapon>(), 0, 0), false, true);
        // The sound plays whether or not the choice panel accepted the ship.
        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderSelect);
        
    }
}
