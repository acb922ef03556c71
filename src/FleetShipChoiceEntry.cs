/*
 * One row in the ship picker. Init fills the labels and class icon from a Ship and keeps the add
 * callback. AddShip hands that Ship back through the callback. ShowAvailability disables the
 * button when the ship costs more than the points left.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents the selection of a ship to add to a fleet.
/// </summary>
public class FleetShipChoiceEntry : MonoBehaviour
{
    public Button addButton;
    public Text shipName;
    public Text shipFleetCost;
    public Image shipIcon;

    public Ship ship;

    private System.Action<Ship> callback;

    public void Init(Ship ship, System.Action<Ship> addShipCallback)
    {
        // The button is fetched from this same object, replacing whatever was assigned in the
        // inspector.
        addButton = GetComponent<Button>();

        this.ship = ship;
        shipName.text = ship.shipName;
        shipFleetCost.text = ship.fleetCost.ToString();
        shipIcon.sprite = UIConfig.instance.shipClassIcons[(int)ship.shipClass];
        this.callback = addShipCallback;
    }

    public void AddShip()
    {
        callback.Invoke(ship);
    }

    public void ShowAvailability(int pointsLeft)
    {
        // A cost equal to the points left still counts as affordable: cost 30 with 30 left enables
        // the button, and cost 31 disables it.
        addButton.interactable = ship.fleetCost <= pointsLeft;
    }
}
