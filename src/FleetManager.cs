/*
 * Holds the saved skirmish fleets per race id in customFleets. They are filled at Start from one
 * XML file per race, and the whole file for that race is written back whenever a fleet is added or
 * removed. GetFleets creates a missing race's list on demand, so calls for a race without a file
 * still work.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved skirmish fleets, a list per race, each race's kept in its own file.
/// </summary>
public class FleetManager : MonoBehaviour {
	public static FleetManager instance;

	/// <summary>
	/// Together with SAVE_NAME_END, race 2's file is skirmishFleets2.xml under
	/// Application.persistentDataPath.
	/// </summary>
	const string SAVE_NAME = "skirmishFleets";
	const string SAVE_NAME_END = ".xml";

	public Dictionary<int, List<CustomFleet>> customFleets = new Dictionary<int, List<CustomFleet>>();

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Loads in Start so that RaceConfig is awake; every race gets a list, even an empty one.
	/// </summary>
	void Start() {
		for (int i = 0; i < RaceConfig.instance.races.Count; i++) {
			if (RaceConfig.instance.races[i] == null) {
				continue;
			}
			int raceId = RaceConfig.instance.races[i].raceId;
			customFleets[raceId] = Load(raceId);
		}
	}

	public CustomFleet AddCustomFleet(string fleetName, int raceId, List<CustomShip> ships) {
		CustomFleet customFleet = new CustomFleet(raceId, fleetName, ships);
		GetFleets(raceId).Add(customFleet);
		SaveChoices(raceId);
		return customFleet;
	}

	public void RemoveFleet(int raceId, CustomFleet customFleet) {
		// The file is rewritten even when the fleet was not in the list.
		GetFleets(raceId).Remove(customFleet);
		SaveChoices(raceId);
	}

	public void SaveChoices(int raceId) {
		XmlSerializer serializer = new XmlSerializer(typeof(FleetSaveData));
		// FileMode.Create truncates an existing file, so it holds exactly the current list.
		using (FileStream stream = new FileStream(GetSavePath(raceId), FileMode.Create)) {
			serializer.Serialize(stream, new FleetSaveData(GetFleets(raceId)));
		}
	}

	List<CustomFleet> GetFleets(int raceId) {
		if (!customFleets.ContainsKey(raceId)) {
			customFleets[raceId] = new List<CustomFleet>();
		}
		return customFleets[raceId];
	}

	List<CustomFleet> Load(int raceId) {
		if (!File.Exists(GetSavePath(raceId))) {
			return new List<CustomFleet>();
		}
		try {
			XmlSerializer serializer = new XmlSerializer(typeof(FleetSaveData));
			using (FileStream stream = new FileStream(GetSavePath(raceId), FileMode.Open)) {
				return ((FleetSaveData)serializer.Deserialize(stream)).GetFleets();
			}
		} catch (System.Exception e) {
			// Any read or parse failure is logged and gives an empty list, and the file stays
			// until the next save of that race overwrites it.
			Debug.LogError("could not load the fleets of race " + raceId + ": " + e.Message);
			return new List<CustomFleet>();
		}
	}

	static string GetSavePath(int raceId) {
		return Path.Combine(Application.persistentDataPath, SAVE_NAME + raceId + SAVE_NAME_END);
	}
}
