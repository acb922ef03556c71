/*
 * Turns the live campaign into XML-serializable data and reads it back. CampaignSaveData captures
 * map nodes, races, tutorial hint flags and turn and player state from the running managers. Each
 * of the smaller data classes converts one game object to plain fields and back.
 * CampaignSaveHandler writes the data with XmlSerializer to a file per slot and raises OnSave
 * after each write. Loading and save checks look in the internal, external and persistent-data
 * locations, in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlRootAttribute("CampaignSave")]
public class CampaignSaveData
{
	[XmlArray("MapNodes")]
	[XmlArrayItem("MapNode")]
	public List<MapNodeData> mapNodes = new List<MapNodeData>();
	public List<CampaignRaceSaveData> races = new List<CampaignRaceSaveData>();
	public List<int> suppressedTutorialHints = new List<int>();
	public List<int> usedTutorialHints = new List<int>();
	public int turn;
	public int raceId;
	public int turnNumber;
	public int scoringNodes;
	public bool gameWon;
	public int fleetCounter;
	public int saveSlot;
	/// <summary>
	/// XmlSerializer builds through the parameterless constructor, so these defaults remain when a
	/// file lacks the element.
	/// </summary>
	public int aiDifficulty = 2;
	public int aiCampaignDifficulty = 1;

	public int version;
	const int VERSION = 2;

	public CampaignSaveData()
	{}

	public CampaignSaveData(CampaignMapManager mapManager)
	{
		saveSlot = mapManager.saveSlot;
		for(int i = 0; i < mapManager.mapNodes.Count; i++)
			mapNodes.Add(new MapNodeData(mapManager.mapNodes[i]));
		for(int i = 0; i < mapManager.races.Count; i++)
			races.Add(new CampaignRaceSaveData(mapManager.races[i]));
		// Hints are stored by popup type as an int, split into suppressed and used lists, and a
		// popup can appear in both.
		for(int i = 0; i < CampaignUiConfig.instance.popups.Length; i++)
		{
			if(CampaignUiConfig.instance.popups[i].suppressed)
				suppressedTutorialHints.Add((int)CampaignUiConfig.instance.popups[i].type);
			if(CampaignUiConfig.instance.popups[i].used)
				usedTutorialHints.Add((int)CampaignUiConfig.instance.popups[i].type);
		}

		scoringNodes = mapManager.scoringNodes;
		// Enums are stored as ints and cast back when read.
		turn = (int)CampaignTurnManager.instance.turn;
		raceId = (int)CampaignPlayerManager.instance.playerRace;
		turnNumber = CampaignTurnManager.instance.turnNumber;
		gameWon = CampaignVictoryManager.instance.gameWon;
		fleetCounter = CampaignPlayerManager.instance.fleetCounter;
		aiDifficulty = CampaignPlayerManager.instance.aiDifficulty;
		aiCampaignDifficulty = CampaignPlayerManager.instance.aiCampaignDifficulty;
		version = VERSION;
	}

	public List<MapNode> GetMapNodes()
	{
		List<MapNode> generatedMapNodes = new List<MapNode> ();
		for (int i = 0; i < mapNodes.Count; i++)
			generatedMapNodes.Add(new MapNode(mapNodes[i]));
		return generatedMapNodes;
	}

	/// <summary>
	/// Matches the stored int race and returns null if the save has no entry for that race.
	/// </summary>
	public CampaignRaceSaveData GetRace(Race.Type type)
	{
		for(int i = 0; i < races.Count; i++)
		{
			if(races[i].race == (int)type)
				return races[i];
		}
		return null;
	}

	/// <summary>
	/// Counts scoring nodes owned by the saved player race. Example: 6 owned of 20 scoring nodes
	/// gives 0.3. With scoringNodes 0, float division gives Infinity or NaN instead of throwing.
	/// </summary>
	public float GetPercentMapControlled()
	{
		float numControlled = 0;
		for(int i = 0; i < mapNodes.Count; i++)
		{
			if((MapNode.TerrainType)mapNodes[i].terrain != MapNode.TerrainType.Empty
				&& (Race.Type)mapNodes[i].owner == (Race.Type)raceId)
			{
				numControlled += 1;
			}
		}
		return numControlled / scoringNodes;
	}
}

public class CampaignSaveHandler
{
	/// <summary>
	/// Starts as an empty delegate, so invoking it needs no null check; SavePopup adds its handler
	/// here.
	/// </summary>
	public static Action OnSave = () => {};
	public const string SAVE_NAME = "campaignSaveData";
	public const string SAVE_NAME_END = ".xml";

	public static bool HasSave(int saveSlot)
	{
		return File.Exists(GetSavePathInternal(saveSlot)) || File.Exists(GetSavePathExternal(saveSlot)) || File.Exists(GetSavePathDefault(saveSlot)); 
	}

	public static string GetSavePathInternal(int saveSlot)
	{
		// The name is prefix, slot and extension, so slot 3 gives campaignSaveData3.xml.
		return Path.Combine (StoragePath.GetInternalStoragePath (), SAVE_NAME + saveSlot + SAVE_NAME_END);
	}

	public static string GetSavePathExternal(int saveSlot)
	{
		return Path.Combine (StoragePath.GetExternalStoragePath (), SAVE_NAME + saveSlot + SAVE_NAME_END);
	}

	public static string GetSavePathDefault(int saveSlot)
	{
		return Path.Combine (Application.persistentDataPath, SAVE_NAME + saveSlot + SAVE_NAME_END);
	}

	public static void Save(CampaignSaveData saveData, int saveSlot)
	{
		// Nothing is written unless the map manager reports it is ready. The internal path is
		// tried, tried again after an exception, and then the persistent-data path is tried; an
		// exception from that last attempt is not caught here. FileMode.Create truncates any
		// existing file, and OnSave fires once Serialize returns.
		if (CampaignMapManager.ReadyToSave()) {
			try {
				XmlSerializer serializer = new XmlSerializer (typeof(CampaignSaveData));
				using (FileStream stream = new FileStream (GetSavePathInternal (saveSlot), FileMode.Create)) {
					serializer.Serialize (stream, saveData);
					OnSave ();
				}
			} catch (Exception ex) {
				Debug.LogError (ex.StackTrace);
				try {
					XmlSerializer serializer = new XmlSerializer (typeof(CampaignSaveData));
					using (FileStream stream = new FileStream (GetSavePathInternal (saveSlot), FileMode.Create)) {
						serializer.Serialize (stream, saveData);
						OnSave ();
					}
				} catch (Exception ex2) {
					Debug.LogError (ex2.StackTrace);
					XmlSerializer serializer = new XmlSerializer (typeof(CampaignSaveData));
					using (FileStream stream = new FileStream (GetSavePathDefault (saveSlot), FileMode.Create)) {
						serializer.Serialize (stream, saveData);
						OnSave ();
					}
				}
			}
		}
	}

	public static CampaignSaveData Load(int saveSlot)
	{
		string finalPath = string.Empty;

		// The search order matches HasSave, so the internal copy wins when more than one exists.
		if (File.Exists (GetSavePathInternal (saveSlot)))
			finalPath = GetSavePathInternal(saveSlot);
		else if (File.Exists (GetSavePathExternal (saveSlot)))
			finalPath = GetSavePathExternal (saveSlot);
		else if (File.Exists (GetSavePathDefault (saveSlot)))
			finalPath = GetSavePathDefault (saveSlot);

		if(finalPath != string.Empty)
		{
			try
			{
			   	XmlSerializer serializer = new XmlSerializer(typeof(CampaignSaveData));
			    using (FileStream stream = new FileStream(finalPath, FileMode.Open))
			    using (XmlReader reader = XmlReader.Create(stream))
			    {
			    	// A read or parse error is logged and null is returned, the same as when no
			    	// file exists.
			    	return serializer.Deserialize(reader) as CampaignSaveData;
			    }
			}
			catch(Exception ex)
			{
				Debug.LogError(ex.StackTrace);
			}
		}
		return null;
	}

	public static void DeleteSave(int saveSlot)
	{
		// Removes the slot's file from all three locations.
		if(File.Exists(GetSavePathInternal(saveSlot)))
			File.Delete(GetSavePathInternal(saveSlot));
		if(File.Exists(GetSavePathExternal(saveSlot)))
			File.Delete(GetSavePathExternal(saveSlot));
		if(File.Exists(GetSavePathDefault(saveSlot)))
			File.Delete(GetSavePathDefault(saveSlot));
	}
}

public class CustomFleetSaveData
{
	public List<CustomShipSaveData> ships;
	public string fleetName;
	public int raceId;

	public CustomFleetSaveData()
	{}

	public CustomFleetSaveData(CustomFleet customFleet)
	{
		ships = new List<CustomShipSaveData>();
		fleetName = customFleet.fleetName;
		raceId = customFleet.raceId;
		for(int i = 0; i < customFleet.customShips.Count; i++)
			ships.Add(new CustomShipSaveData(customFleet.customShips[i]));
	}

	/// <summary>
	/// Ships are rebuilt in their saved list order, and each ship rebuilds its weapons the same
	/// way.
	/// </summary>
	public CustomFleet GetCustomFleet()
	{
		List<CustomShip> shipList = new List<CustomShip>();
		for(int i = 0; i < ships.Count; i++)
			shipList.Add(ships[i].GetCustomShip());
		return new CustomFleet(raceId, fleetName, shipList);
	}
}

public class CustomShipSaveData
{
	public string shipId;
	public int raceId;
	public int experience;
	public int controlGroup;
	public List<CustomShipWeaponSaveData> weapons;

	public CustomShipSaveData()
	{}

	public CustomShipSaveData(CustomShip customShip)
	{
		shipId = customShip.shipId;
		raceId = customShip.raceId;
		experience = customShip.experience;
		controlGroup = customShip.controlGroup;
		weapons = new List<CustomShipWeaponSaveData>();
		for(int i = 0; i < customShip.weapons.Count; i++)
			weapons.Add(new CustomShipWeaponSaveData(customShip.weapons[i]));
	}

	public CustomShip GetCustomShip()
	{
		List<CustomShipWeapon> weaponList = new List<CustomShipWeapon>();
		for(int i = 0; i < weapons.Count; i++)
			weaponList.Add(weapons[i].GetCustomWeapon());
		return new CustomShip(shipId, raceId, weaponList, experience, controlGroup);
	}
}

public class CustomShipWeaponSaveData
{
	public string weaponId;
	public int weaponIndex;
	public int weaponDirection;
	
	public CustomShipWeaponSaveData()
	{}
	
	public CustomShipWeaponSaveData(CustomShipWeapon customWeapon)
	{
		weaponId = customWeapon.weaponId;
		weaponIndex = customWeapon.weaponIndex;
		weaponDirection = customWeapon.weaponDirection;
	}
	
	public CustomShipWeapon GetCustomWeapon()
	{
		return new CustomShipWeapon(weaponId, weaponIndex, weaponDirection);
	}
}

public class MapNodeData
{
	public int id;
	public float xPos;
	public float yPos;
	public int owner;
	public int type;
	public int terrain;
	public int defensiveStrength;
	public int maxDefensiveStrength;
	public bool hasActed;
	public bool discovered;
	public int rank;
	public bool hasDistressSignal;
	public bool isAmbush;
	public CustomFleetSaveData customFleetData;
	public string specialPropertyId;

	public MapNodeData()
	{
	}

	public MapNodeData(MapNode mapNode)
	{
		id = mapNode.id;
		xPos = mapNode.position.x;
		yPos = mapNode.position.y;
		owner = (int)mapNode.owner;
		type = (int)mapNode.type;
		terrain = (int)mapNode.terrain;
		defensiveStrength = mapNode.defensiveStrength;
		maxDefensiveStrength = mapNode.maxDefensiveStrength;
		hasActed = mapNode.hasActed;
		discovered = mapNode.discovered;
		rank = mapNode.rank;
		hasDistressSignal = mapNode.hasDistressSignal;
		isAmbush = mapNode.isAmbush;
		// The node's fleet is saved only if the node reports one, and the special property is
		// stored by its id only.
		CustomFleet customFleet = mapNode.GetCurrentFleet();
		if(customFleet != null)
			customFleetData = new CustomFleetSaveData(customFleet);
		if(mapNode.specialProperty != null)
			specialPropertyId = mapNode.specialProperty.id;
	}
}
