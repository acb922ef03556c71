/*
 * Converts a list of CustomFleet into CustomFleetSaveData entries for XML serialization under the
 * CampaignSave root, and GetFleets rebuilds CustomFleet objects from them in the same order; the
 * empty constructor lets XmlSerializer create the object when reading.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml.Serialization;

/// <summary>
/// Writes a data file (currently used for fleets) to a readable form.
/// </summary>
[XmlRootAttribute("CampaignSave")]
public class FleetSaveData {
	public List<CustomFleetSaveData> fleets = new List<CustomFleetSaveData>();

	public FleetSaveData() {

	}

	public FleetSaveData(List<CustomFleet> customFleets) {
		fleets = new List<CustomFleetSaveData>();
		for (int i = 0; i < customFleets.Count; i++) {
			fleets.Add(new CustomFleetSaveData(customFleets[i]));
		}
	}

	public List<CustomFleet> GetFleets() {
		List<CustomFleet> customFleets = new List<CustomFleet>();
		for (int i = 0; i < fleets.Count; i++) {
			customFleets.Add(fleets[i].GetCustomFleet());
		}
		return customFleets;
	}
}
