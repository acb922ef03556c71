/*
 * Runs the fleet-level AI for one player. Init stores the player, builds a FleetAiBlackboard and
 * subscribes to the game start and end events. When the server's game starts, and the player is AI
 * or AI-controlled, two coroutines begin. Think updates the blackboard, evaluates objectives,
 * redistributes ships among task forces, places the mothership and, for AI players, may spend
 * orders on powers. ManageShips runs each ship's ShipAi logic in turn with pauses between them.
 * Both loops run while the thinking flag holds, and for an AI player they read the difficulty, so
 * AssignDifficulty or GetDifficulty must have run before the game starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FleetAiHandler : MonoBehaviour
{
    /// <summary>
    /// These flags are passed to the blackboard's heatmap evaluation calls.
    /// </summary>
    public bool showThreatDebug;
    public bool showFriendlyThreatDebug;
    public bool showObjectiveDebug;

    /// <summary>
    /// Think sets this when it starts, and StartCoroutine runs Think up to its first yield at once,
    /// so the flag is already true when StartThinking returns; a second start is then ignored.
    /// </summary>
    private bool thinking;
    /// <summary>
    /// This is the last point the mothership was ordered to. It is reset to the spawn point on
    /// start and is the baseline that new candidate locations must beat.
    /// </summary>
    private Vector3 currentMothershipMoveLocation;
    /// <summary>
    /// Passed to Power.CalculateUtility so that scoring can take the previously used power into
    /// account.
    /// </summary>
    private Power lastPowerUsed;
    /// <summary>
    /// Each cycle evaluates this list in place, and the blackboard and ForceAllocationCalculator
    /// read it through this handler.
    /// </summary>
    public List<Objective> objectives = new List<Objective>();

    public FleetAiBlackboard blackboard { get; private set; }
    public Player player { get; private set; }
    public AiDifficulty difficulty { get; private set; }

    /// <summary>
    /// Must run before the game starts, because the blackboard and StartThinking both depend on the
    /// player set here.
    /// </summary>
    public void Init(Player player)
    {
        this.player = player;
        blackboard = new FleetAiBlackboard(player.faction, this);

        GameStateManager.OnGameStartServer += StartThinking;
        GameStateManager.OnGameEnd += EndThinking;
    }

    private void OnDestroy()
    {
        // The GameStateManager events are static, so the handler unsubscribes here; otherwise a
        // destroyed handler would still receive the callbacks.
        GameStateManager.OnGameStartServer -= StartThinking;
        GameStateManager.OnGameEnd -= EndThinking;
    }
    

    private void StartThinking()
    {
        // A human player with autoplay off gets no fleet AI.
        if(player == null || (!player.isAi && !player.aiControlled))
        {
            return;
        }
        if (!thinking && !TutorialManager.instance.inTutorial)
        {
            // The heatmaps are rebuilt before the first UpdateBoard, which needs them.
            blackboard.SetupHeatmap();
            // The mode's objectives join the Defend-mothership objective that Spawn added; those of
            // an earlier match are dropped.
            List<Objective> modeObjectives = GameStateManager.instance.gameMode.GetObjectives(this);
            modeObjectives.AddRange(objectives.FindAll(o => o.potentialTarget != null && o.potentialTarget == player.fleet.mothership));
            objectives = modeObjectives;
            StartCoroutine(Think());
            StartCoroutine(ManageShips());
            // The mothership's move baseline starts at this player's spawn point.
            currentMothershipMoveLocation = MapManager.instance.map.GetSpawnPoint(player.playerNum).transform.position;
        }
    }

    private void EndThinking()
    {
        thinking = false;
        // The loops stop now, so an autoplay switched off gives no more orders, and one switched on
        // again does not leave them running twice.
        StopAllCoroutines();
    }

    /// <summary>
    /// An AI player first waits difficulty.startGameDelay, shortened for small fleets. For example,
    /// a 10 s delay with maxFleetSize 6 becomes 6.6 s.
    /// </summary>
    private IEnumerator Think()
    {
        thinking = true;
        if (player.isAi)
        {
            float timeToWait = difficulty.startGameDelay;
            if (player.fleet.maxFleetSize <= 6)
            {
                timeToWait *= 0.66f;
            }
            while (timeToWait > 0f)
            {
                timeToWait -= Time.deltaTime;
                yield return null;
            }
        }
        // A frame passes between steps. The board is refreshed before objectives are evaluated,
        // and task-force assignment then filters the objectives by their score.
        while (thinking)
        {
            // With no mothership the cycle skips all work but still waits out the think rate.
            if (player.fleet.mothership != null)
            {
                blackboard.UpdateBoard();
                yield return null;
                EvaluateObjectives();
                yield return null;
                AssignTaskForces();
                yield return null;
                HandleMothershipAi();
                yield return null;
                if (player.isAi && !TutorialManager.instance.inTutorial)
                {
                    CheckSpendOrders();
                }
            }

            // GetThinkRate is read on every frame of the wait, so a difficulty assigned meanwhile
            // shortens or lengthens the current pause.
            float timePassed = 0f;
            while (timePassed < GetThinkRate())
            {
                timePassed += Time.deltaTime;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Uses the same startup delay as Think, so ship logic and fleet planning begin together.
    /// </summary>
    private IEnumerator ManageShips()
    {
        float timePassed = 0f;
        if (player.isAi)
        {
            float timeToWait = difficulty.startGameDelay;
            if (player.fleet.maxFleetSize <= 6)
            {
                timeToWait *= 0.66f;
            }
            while (timeToWait > 0f)
            {
                timeToWait -= Time.deltaTime;
                yield return null;
            }
        }
        while (thinking)
        {
            // ToArray takes a snapshot, so ships added or removed during the yields below do not
            // disturb the loop; destroyed entries are caught by the null check.
            Ship[] ships = player.fleet.ships.ToArray();
            for (int i = 0; i < ships.Length; i++)
            {
                if (ships[i] != null && ships[i].GetComponent<ShipAi>() != null)
                {
                    ships[i].GetComponent<ShipAi>().HandleLogic();
                }
                // The pause follows every entry, null ones included, so a full pass takes about
                // (ships + 1) × playerAiShipManageRate. For example, 8 ships at 0.5 s take about
                // 4.5 s.
                timePassed = 0f;
                while (timePassed < AiConfig.instance.playerAiShipManageRate)
                {
                    timePassed += Time.deltaTime;
                    yield return null;
                }
            }
            timePassed = 0f;
            while (timePassed < AiConfig.instance.playerAiShipManageRate)
            {
                timePassed += Time.deltaTime;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Recomputes the difficulty on each call, so it also reflects a changed setup.
    /// </summary>
    public AiDifficulty GetDifficulty()
    {
        AssignDifficulty();
        return difficulty;
    }

    private void EvaluateObjectives()
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            objectives[i].Evaluate();
        }
    }

    private void AssignTaskForces()
    {
        ForceAllocationCalculator.AssignTaskForce(this);
    }

    public Vector3 GetCenterOfOperations()
    {
        // Returns Vector3.zero when there is no player or mothership.
        if (player != null && player.fleet.mothership != null)
        {
            return player.fleet.mothership.transform.position;
        }
        return Vector3.zero;
    }

    private void HandleMothershipAi()
    {
        if(player.fleet.mothership == null)
        {
            return;
        }
        if (GameStateManager.instance.gameMode.gameModeData.type == GameMode.Type.Ambush && player.faction == GameStateManager.instance.attackerFaction)
        {
            //if were in the ambush gamemode we need to drive to the exit point
            Vector3 exitPoint = ((AmbushMode)GameStateManager.instance.gameMode).exitPoint.transform.position;

            // The order is reissued only when the current order's target lies more than 2 units
            // from the exit, so repeated cycles do not keep resending the same move.
            if (Vector3.Distance(player.fleet.mothership.GetComponent<ShipBehaviourHandler>().currentOrder.targetPos, exitPoint) > 2f)
            {
                player.fleet.mothership.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(player.fleet.mothership.GetComponent<Ship>(), exitPoint));
            }
            return;
        }

        // Candidates must have combat strength and a score above the average score times the
        // threshold; a null result leaves the mothership where it is.
        Objective bestObjective = blackboard.FindClosestObjective(player.fleet.mothership.transform.position, AiConfig.instance.mothershipObjectiveScoreThreshold);
        if(bestObjective != null)
        {
            //determine if current position is better than best position
            Ship mothership = player.fleet.mothership.GetComponent<Ship>();
            float enemyThreatWeight = AiConfig.instance.enemyThreatMothershipWeight;
            float allyThreatWeight = AiConfig.instance.friendlyThreatMothershipWeight;
            float moveRange = AiConfig.instance.mothershipObjectiveRange;

            float currentScore = LocationFinder.EvaluateMothershipLocation(mothership, currentMothershipMoveLocation, bestObjective.GetTargetPoint(), moveRange, blackboard, enemyThreatWeight, allyThreatWeight);
            // The new location is searched around the task force's target but scored against the
            // objective's own target point, the same way as the current location.
            Vector3 bestLocation = LocationFinder.FindBestMothershipLocation(bestObjective.taskForce.GetTarget(), mothership, blackboard, enemyThreatWeight, allyThreatWeight, moveRange);
            float newScore = LocationFinder.EvaluateMothershipLocation(mothership, bestLocation, bestObjective.GetTargetPoint(), moveRange, blackboard, enemyThreatWeight, allyThreatWeight);

            // A move needs both a better score and a distance above minMoveRangeToMove, so small
            // gains do not make the mothership twitch between nearby points.
            if (LocationFinder.NewLocationBetter(currentScore, newScore, 0f) && Vector3.Distance(currentMothershipMoveLocation, bestLocation) > AiConfig.instance.minMoveRangeToMove)
            {
                currentMothershipMoveLocation = bestLocation;
                player.fleet.mothership.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(player.fleet.mothership.GetComponent<Ship>(), bestLocation));
            }
        }
    }

    /// <summary>
    /// Sends idle ships, other than turrets and the mothership, to capture the zone nearest the
    /// mothership among the zones this faction does not control.
    /// </summary>
    private void CheckShipOrders()
    {
        List<CaptureZone> allZones = new List<CaptureZone>();
        foreach (var zone in ZoneManager.instance.GetCaptureZones())
        {
            if (zone.controllingFaction != player.faction)
            {
                allZones.Add(zone);
            }
        }

        if (allZones.Count == 0) return;

        float distanceToClosestZone = float.MaxValue;
        CaptureZone closestZone = null;
        foreach (var zone in allZones)
        {
            if (Vector3.Distance(zone.transform.position, player.fleet.mothership.transform.position) < distanceToClosestZone)
            {
                // When the roll fails, the zone is still chosen but its distance is not recorded.
                // A later zone that is closer than the last recorded distance can then replace it,
                // even if that zone is farther than this one.
                if (Random.value > AiConfig.instance.ignoreClosestCapturePercent)
                {
                    distanceToClosestZone = Vector3.Distance(zone.transform.position, player.fleet.mothership.transform.position);
                }
                
                closestZone = zone;
            }
        }

        if(closestZone == null)
        {
            closestZone = allZones[0];
        }

        foreach (Ship ship in player.fleet.ships)
        {
            if (ship.shipClass != Ship.Class.Turret && ship.shipClass != Ship.Class.Mothership)
            {
                // Only ships whose current order is None are given a capture order.
                if (ship.GetComponent<ShipBehaviourHandler>().currentOrder.GetOrderType() == Order.Type.None)
                {
                    ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.Capture, null, closestZone.gameObject);
                }
            }
        }
    }

    public void AssignDifficulty()
    {
        difficulty = DetermineDifficulty();
    }

    public void SetupStartingFleet()
    {
        // The integer Random.Range excludes its upper bound, so the race comes from indices 0 to
        // 3, and its type value is stored as raceId.
        player.fleet.raceId = (int)RaceConfig.instance.races[UnityEngine.Random.Range(0, 4)].type;
        List<Ship> list = ConstructRandomFleet(RaceConfig.instance.races[player.fleet.raceId], player.fleet.maxFleetSize, true, true);
        // Passes one ship index per chosen ship, together with two zero-filled arrays of the same
        // length.
        player.fleet.CmdSetFleetChoices(player.fleet.GetShipIndexes(list), new int[list.Count], new int[list.Count]);
        player.finishedSetup = true;
    }

    /// <summary>
    /// Builds 15 random candidate fleets and lets AiHelper.DetermineBestFleet choose among them.
    /// Each candidate draws ships at random and adds a draw only if it fits the remaining points
    /// and its class is allowed, until the points reach zero. For example, with 10 points: a cost-4
    /// ship leaves 6, a cost-7 draw is skipped, and a cost-6 ship ends the candidate.
    /// </summary>
    public static List<Ship> ConstructRandomFleet(Race race, int points, bool canUseCruisers = true, bool canUseCapital = true)
    {
        int remainingPoints;
        List<Ship> fleet = new List<Ship>();
        List<List<Ship>> candidateFleets = new List<List<Ship>>();
        int candidateCount = 0;
        while (candidateCount < 15)
        {
            candidateCount++;
            remainingPoints = points;
            fleet = new List<Ship>();
            while (remainingPoints > 0)
            {
                Ship ship = race.availableShips[UnityEngine.Random.Range(0, race.availableShips.Length)].GetComponent<Ship>();
                if (ship.fleetCost <= remainingPoints && CustomFleet.CanUseShipClass(ship.shipClass, canUseCruisers, canUseCapital))
                {
                    remainingPoints -= ship.fleetCost;
                    fleet.Add(ship);
                }
            }
            candidateFleets.Add(fleet);
        }
        return AiHelper.DetermineBestFleet(candidateFleets, race.type);
    }

    /// <summary>
    /// Switching on first attaches this handler to any ShipAi not yet initialised, then starts
    /// thinking only if a game is running; otherwise the start event will do it.
    /// </summary>
    public void SetOn(bool toggleOn)
    {
        if (toggleOn)
        {
            for (int i = 0; i < player.fleet.ships.Count; i++)
            {
                if (player.fleet.ships[i].GetComponent<ShipAi>() != null && !player.fleet.ships[i].GetComponent<ShipAi>().initialized)
                {
                    player.fleet.ships[i].GetComponent<ShipAi>().AttachMind(this);
                }
            }
            if (GameStateManager.instance.gameInProgress)
            {
                StartThinking();
            }
        }
        else
        {
            EndThinking();
        }
    }

    /// <summary>
    /// Each eligible in-combat ship passes a 50% roll, so earlier ships in the list are favoured
    /// and null can come back even when ships are fighting.
    /// </summary>
    private Ship FindInCombatShip()
    {
        for (int i = 0; i < player.fleet.ships.Count; i++)
        {
            if (player.fleet.ships[i].shipClass != Ship.Class.Turret && player.fleet.ships[i].shipClass != Ship.Class.Mothership && !player.fleet.ships[i].pathfinder.outOfCombat && Random.value > 0.5f)
            {
                return player.fleet.ships[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Power spending needs more than 1 in the order pool and a roll at or below
    /// abilityUsageChance. Every non-turret ship is then paired with every available power, and the
    /// pair with the highest utility is used.
    /// </summary>
    private void CheckSpendOrders()
    {
        if (player.orderPool <= 1f)
        {
            return;
        }

        if (Random.value > difficulty.abilityUsageChance)
        {
            return;
        }

        Power powerToUse = null;
        Ship shipToUse = null;
        // Starting at 0 with a strict comparison means a power whose utility is zero or negative
        // is never used.
        float bestScore = 0f;

        List<Power> powers = GetPowers();

        for (int i = 0; i < player.fleet.ships.Count; i++)
        {
            if(player.fleet.ships[i].shipClass == Ship.Class.Turret)
            {
                continue;
            }

            for (int j = 0; j < powers.Count; j++)
            {
                float utility = Power.CalculateUtility(powers[j], player.fleet.ships[i], lastPowerUsed);
                if(utility > bestScore)
                {
                    bestScore = utility;
                    powerToUse = powers[j];
                    shipToUse = player.fleet.ships[i];
                }      
            }
        }

        if(powerToUse != null && shipToUse != null)
        {
            lastPowerUsed = powerToUse;
            Debug.Log("used power: " + powerToUse.powerName + " on " + shipToUse.gameObject.name);
            // For powers that need a target, the input position is sent before the use command.
            if (powerToUse.requiresSpecialInput)
            {
                shipToUse.GetComponent<PowerHandler>().CmdSetInput(Power.CalculateTargetPosition(powerToUse, shipToUse));
            }
            shipToUse.GetComponent<PowerHandler>().CmdUsePower(PowerConfig.instance.GetIndex(powerToUse));
        }
    }

    public void AddObjective(Objective objective)
    {
        objectives.Add(objective);
    }

    /// <summary>
    /// Gathers each ship's power once, then adds the race's racial powers that are not already in
    /// the list.
    /// </summary>
    public List<Power> GetPowers()
    {
        List<Power> powers = new List<Power>();
        for (int i = 0; i < player.fleet.ships.Count; i++)
        {
            if(player.fleet.ships[i].power != null)
            {
                if (!powers.Contains(player.fleet.ships[i].power))
                {
                    powers.Add(player.fleet.ships[i].power);
                }
            }
        }
        Race race = RaceConfig.instance.GetRace((Race.Type)player.fleet.raceId);
        for (int j = 0; j < race.racialPowers.Length; j++)
        {
            if (!powers.Contains(race.racialPowers[j]))
            {
                powers.Add(race.racialPowers[j]);
            }
        }
        return powers;
    }

    private AiDifficulty DetermineDifficulty()
    {
        if (player.isAi)
        {
            // An AI player uses the difficulty from game setup, while an autoplaying human is
            // fixed at index 2.
            return AiConfig.instance.aiDifficulty[GameSetupData.instance.difficulty];
        }
        return AiConfig.instance.aiDifficulty[2];
    }

    private float GetThinkRate()
    {
        // Falls back to 6 s between think cycles when no difficulty is assigned.
        return difficulty != null ? difficulty.thinkRate : 6f;
    }
}
