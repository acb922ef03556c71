/*
 * Plays a cancel sound, unparents this warp entry, refreshes the warp panel, then destroys it.
 */
using UnityEngine;

public class WarpFleetShipEntry : FleetShipEntry {

	public void RemoveFromWarp()
	{
		SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
		transform.SetParent(null);
		fleetManagementPanel.UpdateWarp();
		Destroy(gameObject);
	}
}
