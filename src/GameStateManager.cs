/*
 * Runs the match lifecycle for a networked battle, driven from the server. On start the server
 * runs a coroutine that picks tutorial, skirmish or campaign setup, waits on player readiness and
 * map generation, spawns players, and then ticks the game mode each frame until its end condition
 * holds. Results go out through SyncVars and client RPCs. The coroutine then waits an after-game
 * interval and resets the level. Other code follows each phase through the static Action hooks.
 * Order matters: the mode and factions are assigned before map generation, and
 * settingUpPlayerChoices covers only the window in which players make their setup choices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rand = System.Random;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Analytics;

[NetworkSettings(channel = 0, sendInterval = 0.2f)]
public class GameStateManager : NetworkBehaviour
{
    //signleton insatnce
    public static GameStateManager instance;

    /// <summary>
    /// Each hook starts as a no-op lambda so it can be invoked without a null check; assigning null
    /// directly would make the invocation throw.
    /// </summary>
    public static System.Action OnStartGameChoice = () => {};
    public static System.Action OnSetupServerTerrain = () => {};
    public static System.Action OnShowGameObjectives = () => {};
    public static System.Action OnCleanupGameObjectives = () => {};
    public static System.Action OnGameStart = () => {};
    public static System.Action OnGameStartSetup = () => {};
    public static System.Action OnCampaignStartSetup = () => {};
    public static System.Action OnGameStartServer = () => {};
    public static System.Action OnGameEnd = () => {};
    public static System.Action OnGameClientEnd = () => {};
    public static System.Action<bool> OnShowGameOver = (bool a) => {};
    public static System.Action OnRestartGame = () => {};

    /// <summary>
    /// SyncVars are written on the server and replicated to clients at the sendInterval from
    /// NetworkSettings (0.2s).
    /// </summary>
    [SyncVar]
    public bool gameInProgress = false; 

    [SyncVar]
    public bool settingUpPlayerChoices = false;

    [SyncVar]
    public bool gameFinished = false;

    /// <summary>
    /// Taken from the first entry of winningFactions once the match ends; if that list is empty it
    /// keeps its previous value.
    /// </summary>
    [SyncVar]
    public int winningFaction;

    /// <summary>
    /// Holds the game mode's type enum as an int so it can be synced.
    /// </summary>
    [SyncVar]
    public int gameModeType;

    [SyncVar]
    public int attackerFaction;

    [SyncVar]
    public int defenderFaction;

    [SyncVar]
    public int winType;
    
    /// <summary>
    /// Assigned only in the setup coroutines, which run only on the server; clients keep the null
    /// set in Awake.
    /// </summary>
    private GameMode _gameMode;
    public GameMode gameMode
    {
        get { return _gameMode; }
        private set { _gameMode = value; }
    }

    /// <summary>
    /// Null until the server finishes its first match, then ordered with the winner first.
    /// </summary>
    public List<int> winningFactions { get; private set; }

    public GameObject loadingScreen;
    public GameObject opponentDisconnectedPanel;
    /// <summary>
    /// Seconds the server waits in a non-local game for clients to get ready, in place of polling
    /// AllPlayersSetup.
    /// </summary>
    public float showGameObjectivesDelay;
    
    void Awake()
    {
        instance = this;
        gameMode = null;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        // The loading screen is shown on every peer, but only the server starts the match flow.
        loadingScreen.SetActive(true);
        if(isServer)
        {
            StartCoroutine(PlayGame());
        }
    }


    [ClientRpc]
    public void RpcRestartGame()
    {
        // On a host this RPC also runs server-side, so it passes false to RestartGame to keep
        // OnRestartGame from firing twice there.
        OnRestartGame();
        if(isServer)
        {
            RestartGame(false);
        }
    }

    //only called up on the server
    public void RestartGame(bool callRestart = true)
    {
        if(callRestart)
        {
            OnRestartGame();
        }
        GameSetupData.instance.dataLoaded = true;

        if(isServer)
        {
            StartCoroutine(PlayGame());
        }
    }

    //server called coroutine
    IEnumerator PlayGame()
    {
        SoundConfig.instance.SetInMenu();
        RpcGameInit();
        // The campaign branch runs only when SceneData exists with setupForBattle true;
        // HandleCampaignSetup clears that flag, so a later restart takes the tutorial or skirmish
        // branch.
        if(SceneData.Instance == null || !SceneData.Instance.setupForBattle)
        {
            if(GameSetupData.instance.isTutorial)
            {
                yield return StartCoroutine(HandleTutorialSetup());
            }
            else
            {
                yield return StartCoroutine(HandleSkirmishSetup());
            }
        }
        else
        {
            yield return StartCoroutine(HandleCampaignSetup());
        }
        OnSetupServerTerrain();

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;

        // Local games poll AllPlayersSetup each frame; networked games wait the fixed
        // showGameObjectivesDelay.
        if(GameNetworkManager.instance.isLocalGame)
        {
            yield return new WaitUntil(() => PlayerManager.instance.AllPlayersSetup());
        }
        else
        {
            //wait for the client to get the game ready to play
            yield return new WaitForSeconds(showGameObjectivesDelay);
        }
        // Tutorial matches skip spawning and the readiness wait here, since HandleTutorialSetup
        // has already set up AI players and marked the controlling player finished.
        if(!GameSetupData.instance.isTutorial)
        {
            PlayerManager.instance.SpawnPlayers();
            RpcCleanupObjectives();
            yield return new WaitUntil(() => PlayerManager.instance.PlayersReady());
            // Decrements a stored counter that defaults to 3, so the first match ever stores 2.
            PlayerPrefs.SetInt("id_number_of_games", PlayerPrefs.GetInt("id_number_of_games", 3) - 1);
        }

        yield return null;
        TimeManager.instance.SetTime(1f);
        StartCoroutine(WatchForEndGame());
    }

    IEnumerator HandleSkirmishSetup()
    {

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;

        // If setup choices are not finished, OnStartGameChoice fires and the server waits for
        // finishedSetup; both branches then add the same fade.
        if(!GameSetupData.instance.finishedSetup)
        {
            OnStartGameChoice();

            //wait till the data is setup
            yield return new WaitUntil(() => GameSetupData.instance.finishedSetup);
            // AddComponent adds a new FadeGraphicEffect on every call, so each fade adds another
            // component to loadingScreen.
            loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 1f, 0.000001f);
        }
        else
        {
            loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 1f, 0.000001f);
        }

        //setup skirmish environment
        gameMode = GameSetupData.instance.GetGameMode();

        // Mode type and factions are copied into SyncVars so clients can read them, since gameMode
        // itself stays null on clients.
        gameModeType = (int)gameMode.gameModeData.type;

        attackerFaction = gameMode.attackingFaction;
        defenderFaction = gameMode.defendingFaction;

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;
        Debug.Log("waiting for player initialization");
        //wait for all players to move onto this state
        yield return new WaitUntil(() => PlayerManager.instance.ReadyToStart());

        // The map comes from mapParameters at mapTypeIndex, sized by conflictSize; the server
        // waits until generating turns false.
        MapManager.instance.GenerateNewMap(MapConfig.instance.mapParameters[GameSetupData.instance.mapTypeIndex], GameSetupData.instance.conflictSize);

        //wait for the terrain to be setup
        yield return new WaitUntil(() => MapManager.instance.generating == false);

        // True from the end of map generation until all players finish setup plus two frames.
        settingUpPlayerChoices = true;

        // On a host the RPC also runs AI player setup server-side before OnGameStartSetup fires.
        RpcStartPlayerSetup();

        //wait for all players to recieve their opponenents chosen fleets
        //wait until all players recieve this
        yield return new WaitUntil(() => PlayerManager.instance.AllPlayersSetup());

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;
        yield return null;
        settingUpPlayerChoices = false;

        var analytic = "battle_started";
        var analyticData = new Dictionary<string, object>();
        analyticData.Add("type", "skirmish");
        analyticData.Add("game_mode", gameMode.ToString());
        // player_is_attacker compares the controlling player's faction with attackerFaction; the
        // enemy race comes from GetOpposingPlayer.
        analyticData.Add("player_is_attacker", PlayerManager.instance.controllingPlayer.faction == attackerFaction);

        analyticData.Add("player_race", RaceConfig.instance.races[PlayerManager.instance.controllingPlayer.fleet.raceId].raceName);
        analyticData.Add("enemy_race", RaceConfig.instance.races[PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.raceId].raceName);
        
        Analytics.CustomEvent(analytic, analyticData);
    }

    IEnumerator HandleCampaignSetup()
    {

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;

        // Clearing setupForBattle here means this campaign branch runs once per campaign hand-off.
        SceneData.Instance.waitingForBattle = true;
        SceneData.Instance.setupForBattle = false;

        loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 1f, 0.000001f);

        // The campaign battle is applied to GameSetupData before GetGameMode, so the mode built
        // next reflects the campaign scene.
        GameSetupData.instance.SetCampaignBattle(SceneData.Instance);

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;


        gameMode = GameSetupData.instance.GetGameMode();

        gameModeType = (int)gameMode.gameModeData.type;        

        attackerFaction = gameMode.attackingFaction;
        defenderFaction = gameMode.defendingFaction;

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;

        //wait for all players to move onto this state
        yield return new WaitUntil(() => PlayerManager.instance.ReadyToStart());

        MapManager.instance.GenerateNewMap(MapConfig.instance.mapParameters[GameSetupData.instance.mapTypeIndex], GameSetupData.instance.conflictSize);

        //wait for the terrain to be setup
        yield return new WaitUntil(() => MapManager.instance.generating == false);

        settingUpPlayerChoices = true;

        // Fleets, races and damage mods come straight from SceneData, and players 0 and 1 are
        // marked finished here instead of through player choices as in skirmish.
        SetupFleetsForCampaign();

        // Invoked directly on the server only, not through an RPC.
        OnShowGameObjectives();

        //wait until all players recieve this
        yield return new WaitUntil(() => PlayerManager.instance.AllPlayersSetup());

        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;
        yield return null;
        settingUpPlayerChoices = false;

        var analytic = "battle_started";
        var analyticData = new Dictionary<string, object>();
        analyticData.Add("type", "campaign");
        analyticData.Add("game_mode", gameMode.ToString());
        analyticData.Add("player_is_attacker", PlayerManager.instance.controllingPlayer.faction == attackerFaction);

        analyticData.Add("player_race", RaceConfig.instance.races[PlayerManager.instance.controllingPlayer.fleet.raceId].raceName);
        analyticData.Add("enemy_race", RaceConfig.instance.races[PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.raceId].raceName);
        
        Analytics.CustomEvent(analytic, analyticData);
    }

    IEnumerator HandleTutorialSetup()
    {
        //need to wait to make sure all necessary server side setup have had time to propagate through the system
        yield return null;

        TutorialManager.instance.SetupObjects();

        // The tutorial builds its mode directly and fixes faction 0 as attacker and 1 as defender.
        gameMode = new TutorialMode(GameConfig.instance.GetGameModeData(GameMode.Type.Tutorial));

        gameModeType = (int)gameMode.gameModeData.type;

        attackerFaction = 0;
        defenderFaction = 1;

        Debug.Log("waiting for player initialization");
        //wait for all players to move onto this state
        yield return new WaitUntil(() => PlayerManager.instance.ReadyToStart());

        // The tutorial always uses mapParameters entry 3 rather than mapTypeIndex.
        MapManager.instance.GenerateNewMap(MapConfig.instance.mapParameters[3], GameSetupData.instance.conflictSize);

        //wait for the terrain to be setup
        yield return new WaitUntil(() => MapManager.instance.generating == false);

        PlayerManager.instance.SetupAiPlayers();

        // The controlling player is marked finished here so the AllPlayersSetup wait can pass
        // without a choice screen.
        PlayerManager.instance.controllingPlayer.finishedSetup = true;
        yield return new WaitUntil(() => PlayerManager.instance.AllPlayersSetup());
        settingUpPlayerChoices = false;
        
        // Uses the same fade arguments as RpcStartPlayerSetup and SetupFleetsForCampaign.
        loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 0f, 1f);

        TutorialManager.instance.StartTutorial();

        var analytic = "battle_started";
        var analyticData = new Dictionary<string, object>();
        analyticData.Add("type", "tutorial");
        analyticData.Add("game_mode", gameMode.ToString());
        analyticData.Add("player_is_attacker", PlayerManager.instance.controllingPlayer.faction == attackerFaction);

        analyticData.Add("player_race", RaceConfig.instance.races[PlayerManager.instance.controllingPlayer.fleet.raceId].raceName);
        analyticData.Add("enemy_race", RaceConfig.instance.races[PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.raceId].raceName);
        
        Analytics.CustomEvent(analytic, analyticData);
    }

    /// <summary>
    /// Hands control to the mode loop: each frame it ticks and runs mode logic, then re-evaluates
    /// the end condition. It then records results, shows game over, waits afterGameTime and resets
    /// the level.
    /// </summary>
    IEnumerator WatchForEndGame()
    {
        //disable ai processing
        foreach(Player player in PlayerManager.instance.players)
        {
            if(!player.isAi)
            {
                player.AssignControlToAi();
            }
        }

        OnGameStartServer();

        //tell the client to start the game
        RpcStartGameType();

        // Every fleet is reset before the first tick.
        foreach(Player p in PlayerManager.instance.players)
        {
            p.fleet.Reset();
        }

        yield return null;
        
        gameInProgress = true;
        SoundConfig.instance.SetInBattle();
        // CheckGameFinished runs after that frame's logic, so the frame that meets the end
        // condition still ticks fully; the loop exits after the following yield.
        while(!gameFinished)
        {
            gameMode.TickTime(Time.deltaTime);
            gameMode.HandleLogic(Time.deltaTime);
            CheckGameFinished();
            yield return null;
        }
        
        // Index 0 of the descending list is the winner; an empty list leaves winningFaction at its
        // previous value.
        winningFactions = gameMode.GetWinningDescending();
        winType = gameMode.GetWinningType();
        if(winningFactions.Count > 0)
        {
            winningFaction = winningFactions[0];
        }

        var analytic = "battle_finished";
        var analyticData = new Dictionary<string, object>();
        analyticData.Add("game_mode", gameMode.ToString());
        analyticData.Add("player_is_attacker", PlayerManager.instance.controllingPlayer.faction == attackerFaction);
        analyticData.Add("player_won", winningFaction == PlayerManager.instance.controllingPlayer.faction);

        analyticData.Add("player_race", RaceConfig.instance.races[PlayerManager.instance.controllingPlayer.fleet.raceId].raceName);
        analyticData.Add("enemy_race", RaceConfig.instance.races[PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.raceId].raceName);
        
        Analytics.CustomEvent(analytic, analyticData);

        gameInProgress = false;

        float timePassed = 0f;

        RpcShowGameOver (winningFaction);

        // Uses unscaled time so the wait advances whatever the time scale; with afterGameTime 3
        // the loop exits once the accumulated time exceeds 3.
        while(timePassed <= GameConfig.instance.afterGameTime)
        {
            timePassed += Time.unscaledDeltaTime;
            yield return null;
        }

        // The reset finishes before clients get RpcOnClientGameEnd and before OnGameEnd fires.
        yield return StartCoroutine(ResetLevel());

        RpcOnClientGameEnd();

        OnGameEnd();

        //reset to in menu mode
        SoundConfig.instance.SetInMenu();
    }
    
    [ClientRpc]
    void RpcStartGameType()
    {
        OnGameStart();
    }

    [ClientRpc]
    void RpcShowObjectives()
    {
        OnShowGameObjectives();
    }

    [ClientRpc]
    void RpcGameInit() 
    {
        loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 1f, 0.000001f);
    }

    /// <summary>
    /// Clears gameFinished and cleans up the mode, resets players, destroys projectiles and clears
    /// the pool. It then polls CheckReset each frame until every player reports reset.
    /// </summary>
    private IEnumerator ResetLevel()
    {
        gameFinished = false;

        if(gameMode != null)
        {
            gameMode.Cleanup();
        }

        yield return null;
        Debug.Log("reseting players");
        foreach(Player p in PlayerManager.instance.players)
        {
            p.Reset();
		}

		Debug.Log("destroying projectiles");
		foreach(ProjectileController pc in FindObjectsOfType<ProjectileController>()) {
			Destroy(pc.gameObject);
		}
        PoolManager.instance.CleanPool();

        while(!CheckReset())
        {
            yield return null;
        }
    }

    void CheckGameFinished()
    {
        gameFinished = gameMode.CheckEndCondition();
    }

    /// <summary>
    /// Returns true for an empty player list, so ResetLevel does not wait then.
    /// </summary>
    bool CheckReset()
    {
        foreach(Player p in PlayerManager.instance.players)
        {
            if(!p.reset) 
            {
                return false;
            }
        }
        return true;
    }

    [ClientRpc]
    void RpcStartPlayerSetup()
    {
        if(isServer)
        {
            PlayerManager.instance.SetupAiPlayers();
        }
        OnGameStartSetup();
        
        // Runs on every client after OnGameStartSetup.
        loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 0f, 1f);
    }

    /// <summary>
    /// Assigns races and fleet choices to players 0 and 1 by index. Player 0 gets the attacking
    /// fleet only when it is the controlling player and SceneData says the player attacks;
    /// otherwise player 0 gets the defending fleet and player 1 the attacking one.
    /// </summary>
    void SetupFleetsForCampaign()
    {

        OnCampaignStartSetup();

        loadingScreen.AddComponent<FadeGraphicEffect>().Init(1f, 0f, 1f);

        // Damage mods are matched to the controlling and opposing players rather than to player
        // indices.
        PlayerManager.instance.controllingPlayer.SetDamageMod(SceneData.Instance.playerDamageMods);
        PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).SetDamageMod(SceneData.Instance.aiDamageMods);

        if(PlayerManager.instance.GetPlayer(0) == PlayerManager.instance.controllingPlayer && SceneData.Instance.playerIsAttacker)
        {
            PlayerManager.instance.GetPlayer(0).fleet.raceId = SceneData.Instance.attackingFleet.raceId;
            PlayerManager.instance.GetPlayer(1).fleet.raceId = SceneData.Instance.defendingFleet.raceId;
            
            PlayerManager.instance.GetPlayer(0).fleet.SetFleetChoices(SceneData.Instance.attackingFleet);
            PlayerManager.instance.GetPlayer(1).fleet.SetFleetChoices(SceneData.Instance.defendingFleet);
        }
        else
        {
            PlayerManager.instance.GetPlayer(0).fleet.raceId = SceneData.Instance.defendingFleet.raceId;
            PlayerManager.instance.GetPlayer(1).fleet.raceId = SceneData.Instance.attackingFleet.raceId;
            
            PlayerManager.instance.GetPlayer(0).fleet.SetFleetChoices(SceneData.Instance.defendingFleet);
            PlayerManager.instance.GetPlayer(1).fleet.SetFleetChoices(SceneData.Instance.attackingFleet);
        } 
        PlayerManager.instance.GetPlayer(0).finishedSetup = true;
        PlayerManager.instance.GetPlayer(1).finishedSetup = true;
    }

    public void ReturnToCampaign()
    {
        // Looks up the winning player from the synced winningFaction and tells SceneData whether
        // that is the controlling player before loading the campaign.
        Player winningPlayer = PlayerManager.instance.GetPlayerFromFaction(winningFaction);
        SceneData.Instance.SetPlayerWinner(winningPlayer == PlayerManager.instance.controllingPlayer);
        SceneStateManager.instance.LoadCampaign(true);
    }

    [ClientRpc]
    public void RpcOnClientGameEnd()
    {
        //used for cleanup and ui unloading collections of resources
        OnGameClientEnd();
    }

    [ClientRpc]
    private void RpcCleanupObjectives()
    {
        OnCleanupGameObjectives();
    }

    [ClientRpc]
    private void RpcShowGameOver(int winningFaction)
    {
        // Each peer gets true only if the synced winning faction equals its own controlling
        // player's faction.
        OnShowGameOver(winningFaction == PlayerManager.instance.controllingPlayer.faction);
    }
}
