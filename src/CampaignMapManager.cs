/*
 * Builds the campaign map at scene start, either restoring it from the save in the current slot or
 * generating a new random map after the player picks a race, then hands control to the turn
 * manager. The GenerateMap coroutine drives everything, spreading steps over frames: nodes are
 * created or loaded first, indexed by id, then races are created and given homeworlds, and finally
 * the nodes are typed, scored, displayed and filled to full defence. Other managers reach the
 * shared node list, the id dictionary and the race list through the static instance. Save logic
 * checks ReadyToSave, which only turns true once setup has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class CampaignMapManager : MonoBehaviour {
	// Singleton to setup map and handle map-wide logic
	public static CampaignMapManager instance;

	// Actions
	public static Action<CampaignRace> OnCreateRace = a => {};
	/// <summary>
	/// Both actions start as empty lambdas, so they can be invoked even when nothing has
	/// subscribed.
	/// </summary>
	public static Action OnFinishMapSetup = () => {};

	// Map variables
	public CampaignMapHandler mapHandler;
	public List<MapNode> mapNodes = new List<MapNode>();
	/// <summary>
	/// Filled once by StoreMapNodeDict after the node list is final, and looked up by node id, for
	/// example by the order manager when a battle scene returns.
	/// </summary>
	public Dictionary<int, MapNode> mapNodeDict = new Dictionary<int, MapNode>();
	/// <summary>
	/// Each entry is a fraction of the map bounds rather than a world position; every new race uses
	/// one up, so a new game needs at least four entries.
	/// </summary>
	public List<Vector3> startPositions;
	private Bounds bounds;

	// Races
	public List<CampaignRace> races;
	public Race selectedRace;
	private List<MapNode> homeworlds = new List<MapNode>();
	public Dictionary<Race.Type, List<MapNode>> raceNodes { get; private set; }

	// Setup
	public int maxStepsBetweenSpawns;
	public bool useSave;

	// Save data
	public int scoringNodes;
	public int saveSlot;

	// Started - used to know if it's safe to save, starts false until starting game / loaded a save
	private bool startedGame;



	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Clearing the instance here makes ReadyToSave return false once the map has been torn down.
	/// </summary>
	private void OnDestroy() {
		for (int i = 0; i < races.Count; i++) {
			races[i].Cleanup();
		}
		instance = null;
	}

	private void Start() {
		saveSlot = SceneStateManager.currentSaveSlot;
		SoundConfig.instance.SetInCampaign();
		StartCoroutine(GenerateMap());
	}

	private IEnumerator GenerateMap() {
		yield return null;
		bounds = mapHandler.GetBounds();

		// A save is only used when the scene asked for one and the slot holds one; if Load returns
		// null, the new-game branch runs instead.
		bool useSavedCampaign = SceneData.Instance.usingSave && CampaignSaveHandler.HasSave(saveSlot);
		CampaignSaveData saveData = null;
		if (useSavedCampaign) {
			saveData = CampaignSaveHandler.Load(saveSlot);
		}

		// Load the save data if it's present
		if (useSavedCampaign && saveData != null) {
			scoringNodes = saveData.scoringNodes;
			CampaignPlayerManager.instance.playerRace = (Race.Type)saveData.raceId;
			CampaignPlayerManager.instance.SetFleetCounter(saveData.fleetCounter);
			CampaignVictoryManager.instance.SetWon(saveData.gameWon);
			CampaignEventPopupManager.instance.LoadSuppressed(saveData.suppressedTutorialHints, saveData.usedTutorialHints);
			CampaignTurnManager.instance.SetSaved();

			// Version 0 saves stored no difficulty, so they get the defaults of 2 and 1; both
			// branches then read the economy modifier using the campaign difficulty as an index.
			if (saveData.version >= 1) {
				CampaignPlayerManager.instance.aiDifficulty = saveData.aiDifficulty;
				CampaignPlayerManager.instance.aiCampaignDifficulty = saveData.aiCampaignDifficulty;
				CampaignPlayerManager.instance.difficultyEconomyModifier = CampaignAiConfig.instance.aiDifficultyEconomyMod[CampaignPlayerManager.instance.aiCampaignDifficulty];
			} else {
				CampaignPlayerManager.instance.aiDifficulty = 2;
				CampaignPlayerManager.instance.aiCampaignDifficulty = 1;
				CampaignPlayerManager.instance.difficultyEconomyModifier = CampaignAiConfig.instance.aiDifficultyEconomyMod[CampaignPlayerManager.instance.aiCampaignDifficulty];
			}

			mapNodes = saveData.GetMapNodes();
			StoreMapNodeDict();
			yield return null;
			LoadRaces(saveData);
			yield return null;
			mapHandler.DisplayNodes(mapNodes);
			yield return null;

			CampaignTurnManager.instance.turn = (Race.Type)saveData.turn;
			CampaignTurnManager.instance.turnNumber = saveData.turnNumber;
			// Saving is allowed only from this point on, once the loaded state has been fully
			// applied.
			startedGame = true;
		} else {
			// Have player choose race
			CampaignUIManager.instance.raceChoicePanel.gameObject.SetActive(true);
			// The new-game branch stays in this loop, one frame at a time, until the race choice
			// panel reports a choice.
			while (!CampaignUIManager.instance.raceChoicePanel.finishedChoice) {
				yield return null;
			}

			CampaignPlayerManager.instance.difficultyEconomyModifier = CampaignAiConfig.instance.aiDifficultyEconomyMod[CampaignPlayerManager.instance.aiCampaignDifficulty];
			CampaignTurnManager.instance.turn = CampaignPlayerManager.instance.playerRace;
			
			// Loop to find a grid we can be sure works without re-loading the scene first
			int attempts = 0;
			bool valid = false;
			// Whole maps are regenerated until CheckPaths passes; a failed map is discarded and
			// the loop waits a frame before trying again, so the id dictionary is only built from
			// the map that passed.
			while (!valid) {
				Debug.Log("generating nodes, attempt: " + attempts);
				attempts++;
				GenerateNodes();
				valid = CheckPaths();
				if (!valid) {
					mapNodes = new List<MapNode>();
					yield return null;
				}
			}
		
			StoreMapNodeDict();
			yield return null;
			// Races are created, which also picks their homeworlds, before node types, scoring and
			// display are worked out on the finished node list.
			CreateRaces();
			yield return null;
			DetermineMapNodeTypes();
			yield return null;
			DetermineScoringNodes();
			mapHandler.DisplayNodes(mapNodes);
			yield return null;
			SetupStartingMap();
			startedGame = true;
		}
		yield return null;
		// Runs for both loaded and new maps, before node visuals update and the first turn starts.
		OnFinishMapSetup();
		yield return null;
		UpdateVisuals();
		yield return null;
		CampaignTurnManager.instance.StartGame();
		yield return null;
	}

	private void GenerateNodes() {
		// Always add in corner nodes and a middle one to ensure none are too far away
		AddNode(new Vector3(bounds.min.x + (bounds.size.x * 0.2f) + UnityEngine.Random.Range(-4f, 4f), bounds.min.y + (bounds.size.y * 0.2f) + UnityEngine.Random.Range(-4f, 4f)), 0);
		AddNode(new Vector3(bounds.min.x + (bounds.size.x * 0.8f) + UnityEngine.Random.Range(-4f, 4f), bounds.min.y + (bounds.size.y * 0.8f) + UnityEngine.Random.Range(-4f, 4f)), 1);
		AddNode(new Vector3(bounds.min.x + (bounds.size.x * 0.8f) + UnityEngine.Random.Range(-4f, 4f), bounds.min.y + (bounds.size.y * 0.2f) + UnityEngine.Random.Range(-4f, 4f)), 2);
		AddNode(new Vector3(bounds.min.x + (bounds.size.x * 0.2f) + UnityEngine.Random.Range(-4f, 4f), bounds.min.y + (bounds.size.y * 0.8f) + UnityEngine.Random.Range(-4f, 4f)), 3);
		AddNode(new Vector3(bounds.min.x + (bounds.size.x * 0.5f) + UnityEngine.Random.Range(-4f, 4f), bounds.min.y + (bounds.size.y * 0.5f) + UnityEngine.Random.Range(-4f, 4f)), 4);
		// The fixed nodes take indices 0 to 4, so random nodes begin at 5 and run up to numSystems
		// minus one.
		for (int i = 5; i < CampaignConfig.instance.numSystems; i++) {
			GenerateNode(i);
		}
	}

	private void GenerateNode(int index) {
		// Loop until a valid position (not too close to the others, but within reach of at least one) has been found
		bool valid = false;
		Vector3 newPosition = new Vector3();
		// Random points are tried until one is no closer than minNodeDistance to every existing
		// node and within maxNodeDistance of at least one, so each new node can be reached from
		// the nodes before it.
		while(!valid) {
			valid = true;
			bool withinReach = false;
			newPosition = new Vector3(UnityEngine.Random.Range(bounds.min.x, bounds.max.x), UnityEngine.Random.Range(bounds.min.y, bounds.max.y));
			for (int i = 0; i < mapNodes.Count; i++) {
				if (Vector3.Distance(mapNodes[i].position, newPosition) < CampaignConfig.instance.minNodeDistance) {
					valid = false;
					break;
				} else if (Vector3.Distance(mapNodes[i].position, newPosition) <= CampaignConfig.instance.maxNodeDistance) {
					withinReach = true;
				}
			}
			if (!withinReach) {
				valid = false;
			}
		}
		AddNode(newPosition, index);
	}

	private void AddNode(Vector3 position, int index) {
		MapNode newNode = new MapNode(index, position);
		mapNodes.Add(newNode);
	}

	/// <summary>
	/// Checks the centre against each corner node, plus four corner-to-corner pairs, so every fixed
	/// starting area can reach the others within the step limit.
	/// </summary>
	private bool CheckPaths() {
		if (!CheckNodePath(mapNodes[0], mapNodes[1])) { return false; }
		if (!CheckNodePath(mapNodes[0], mapNodes[4])) { return false; }
		if (!CheckNodePath(mapNodes[1], mapNodes[2])) { return false; }
		if (!CheckNodePath(mapNodes[1], mapNodes[4])) { return false; }
		if (!CheckNodePath(mapNodes[2], mapNodes[3])) { return false; }
		if (!CheckNodePath(mapNodes[2], mapNodes[4])) { return false; }
		if (!CheckNodePath(mapNodes[3], mapNodes[0])) { return false; }
		if (!CheckNodePath(mapNodes[3], mapNodes[4])) { return false; }
		return true;
	}

	private bool CheckNodePath(MapNode node1, MapNode node2) {
		// Pathfinds between the nodes, fails if there is no path or it takes too many steps
		List<MapNode> path = CampaignPathfinding.FindPath(node1, node2, CampaignConfig.instance.maxNodeDistance);
		// An empty path means no route exists; a path longer than maxStepsBetweenSpawns also fails
		// the map.
		return path.Count > 0 && path.Count <= maxStepsBetweenSpawns;
	}

	public CampaignRace GetCampaignRace(Race.Type type) {
		for (int i = 0; i < races.Count; i++) {
			if (type == races[i].type) { return races[i]; }
		}
		return null;
	}
	
	// Links nodes to dictionary (to get by id quickly later)
	private void StoreMapNodeDict() {
		for (int i = 0; i < mapNodes.Count; i++) {
			// Dictionary.Add throws on a repeated id, so node ids must be unique.
			mapNodeDict.Add(mapNodes[i].id, mapNodes[i]);
		}
	}

	// Creates the races/spawns second homeworlds
	private void CreateRaces() {
		CreateRace(Race.Type.Commonwealth);
		CreateRace(Race.Type.Deism);
		CreateRace(Race.Type.Drudge);
		CreateRace(Race.Type.Insurgency);
	}

	private void LoadRaces(CampaignSaveData saveData) {
		CreateRace(saveData.GetRace(Race.Type.Commonwealth));
		CreateRace(saveData.GetRace(Race.Type.Deism));
		CreateRace(saveData.GetRace(Race.Type.Drudge));
		CreateRace(saveData.GetRace(Race.Type.Insurgency));
	}

	private void CreateRace(Race.Type type) {
		// Example: a start fraction of (0.2, 0.8) in bounds with min (-50, -30) and size (100, 60)
		// gives a world position of (-30, 18), and SetupHomeworld is given that position along
		// with the nodes.
		Vector2 startPosition = startPositions[UnityEngine.Random.Range(0, startPositions.Count)];
		Vector3 worldPosition = new Vector3(bounds.min.x + (bounds.size.x * startPosition.x), bounds.min.y + (bounds.size.y * startPosition.y));
		CampaignRace newRace = new CampaignRace(type);
		races.Add(newRace);
		newRace.SetupHomeworld(mapNodes, worldPosition);
		homeworlds.Add(newRace.homeworld);
		// Removing the chosen entry means later races pick only from positions that are still
		// left.
		startPositions.Remove(startPosition);
		OnCreateRace(newRace);
	}

	private void CreateRace(CampaignRaceSaveData raceSaveData) {
		// Intentionally not handling any of the map node stuff here, this should be handled in the incoming data
		if (raceSaveData == null) {
			Debug.LogError("Something went horribly wrong loading race data");
			return;
		}

		// The fleets are loaded last, after subscribers to OnCreateRace have seen the new race.
		CampaignRace newRace = new CampaignRace(raceSaveData);
		races.Add(newRace);
		homeworlds.Add(newRace.homeworld);
		OnCreateRace(newRace);
		newRace.LoadFleet(raceSaveData.savedFleets);
	}

	private void DetermineMapNodeTypes() {
		for (int i = 0; i < mapNodes.Count; i++) {
			mapNodes[i].DetermineStartingType();
		}
	}

	// Sorts the nodes for easier handling, should be done every time owners update
	public void LoadRaceNodes() {
		// The dictionary is rebuilt from scratch each time, so only owners that currently hold
		// nodes appear as keys, and callers must check whether a key exists.
		raceNodes = new Dictionary<Race.Type, List<MapNode>>();
		for (int i = 0; i < mapNodes.Count; i++) {
			if (!raceNodes.ContainsKey(mapNodes[i].owner)) {
				raceNodes.Add(mapNodes[i].owner, new List<MapNode>());
			}
			raceNodes[mapNodes[i].owner].Add(mapNodes[i]);
		}
	}

	public void HandleFleetLogic() {
		for (int i = 0; i < races.Count; i++) {
			races[i].raceAi.HandleTurn();
		}
	}

	private void SetupStartingMap() {
		LoadRaceNodes();
		for (int i = 0; i < mapNodes.Count; i++) {
			mapNodes[i].defensiveStrength = mapNodes[i].maxDefensiveStrength;
		}
	}

	private void DetermineScoringNodes() {
		scoringNodes = 0;
		for (int i = 0; i < mapNodes.Count; i++) {
			// Example: 30 nodes with 8 of them on Empty terrain gives 22 scoring nodes.
			if (mapNodes[i].terrain != MapNode.TerrainType.Empty) {
				scoringNodes++;
			}
		}
	}

	public void UpdateFinances() {
		for (int i = 0; i < races.Count; i++) {
			races[i].raceEconomy.UpdateIncome();
		}
	}

	private void UpdateVisuals() {
		for (int i = 0; i < mapNodes.Count; i++) {
			mapNodes[i].UpdateAppearance();
		}
	}

	public List<MapNode> GetHomeworlds() {
		return homeworlds;
	}

	/// <summary>
	/// Static, so it can be called safely whether or not a map manager currently exists.
	/// </summary>
	public static bool ReadyToSave() {
		return instance != null && instance.startedGame;
	}
}
