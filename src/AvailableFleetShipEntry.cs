/*
 * Adds the entry's ship to the panel's warp list when the panel allows it, playing a select sound
 * on success or a cancel sound otherwise.
 */
using UnityEngine;

public class AvailableFleetShipEntry : FleetShipEntry
{
	public void AddShipToWarp()
	{
		if (fleetManagementPanel.CanAddToWarp(ship))
        {
			fleetManagementPanel.AddToWarp(ship);
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderSelect);
        }
		else
        {
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
        }
	}
}
