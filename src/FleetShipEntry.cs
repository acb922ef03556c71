/*
 * Shows one ship of a fleet and keeps its state button's interactable flag in step with the
 * enclosing FleetManagementPanel. Init subscribes to the panel's OnChangeValues, each change asks
 * AvailableForInteraction again, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for figuring out which kind of warp state to show.
/// </summary>
public class FleetShipEntry : MonoBehaviour
{
    public Image shipImage;
    public Button changeStateButton;
    public Text shipName;
    public Text shipFleetCost;

    public Ship ship;

    protected FleetManagementPanel fleetManagementPanel;

    public void Init(Ship ship)
    {
        fleetManagementPanel = GetComponentInParent<FleetManagementPanel>();

        this.ship = ship;
        shipName.text = ship.shipName;
        shipImage.sprite = ship.shipGraphics.avatar;
        shipFleetCost.text = ship.fleetCost.ToString();
        changeStateButton.interactable = fleetManagementPanel.AvailableForInteraction(this);
        fleetManagementPanel.OnChangeValues += OnValueChange;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the panel from calling into a destroyed entry; this relies on Init
        // having set the panel.
        fleetManagementPanel.OnChangeValues -= OnValueChange;
    }

    /// <summary>
    /// The method is virtual so subclasses can react to panel changes beyond the button state.
    /// </summary>
    protected virtual void OnValueChange()
    {
        changeStateButton.interactable = fleetManagementPanel.AvailableForInteraction(this);
    }
}
