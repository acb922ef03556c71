/*
 * Runs the scripted tutorial as a chain of coroutines. StartTutorial spawns fixed terrain and
 * starts HandleTutorial, which runs seven lessons one after another. Each lesson shows text
 * entries, places beacons and hint objects, spawns ships through the fleets, and polls positions,
 * selection, health or orders every frame until the player completes its task. StartEntry and
 * InputRead share the inputRead flag and the time scale with the lessons, pausing play for entries
 * that need acknowledgement. RespawnTutorialShip replaces startingShip, which several lessons wait
 * on after it dies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Holds the last instance to run Awake; other scripts reach the tutorial through it.
    /// </summary>
    public static TutorialManager instance;
    /// <summary>
    /// Set true by SetupObjects; readable everywhere but only writable inside this class.
    /// </summary>
    public bool inTutorial { get; private set; }

    public Text descriptionText;
    public Text taskText;
    public GameObject taskPopup;
    public GameObject pausePopup;
    public GameObject commandUi;
    public GameObject commandUiButton;
    public GameObject commandUiGrid;
    public GameObject commandUiOverlay;
    public GameObject mainMenuUi;
    public GameObject multiSelectButton;
    public GameObject multiSelectPanel;
    public GameObject respawnPanel;
    public GameObject[] objectsToDisableAtStart;
    public GameObject[] objectsToEnableAtStart;

    /// <summary>
    /// Most camera targets are moved down by this many units via Vector3.down * cameraUpAmount.
    /// </summary>
    public float cameraUpAmount;

    /// <summary>
    /// Cleared by StartEntry and set by InputRead; MoveTutorial polls it to wait for the first
    /// entry to be acknowledged.
    /// </summary>
    bool inputRead;
    TutorialEntry currentEntry;
    /// <summary>
    /// The player's tutorial ship. It compares equal to null once destroyed, and lessons wait for
    /// RespawnTutorialShip to assign a new one.
    /// </summary>
    GameObject startingShip;
    private void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Disables its list before enabling the other, so an object listed in both ends up active.
    /// </summary>
    public void SetupObjects()
    {
        inTutorial = true;
        for (int i = 0; i < objectsToDisableAtStart.Length; i++)
            objectsToDisableAtStart[i].SetActive(false);
        for (int i = 0; i < objectsToEnableAtStart.Length; i++)
            objectsToEnableAtStart[i].SetActive(true);
    }

    public void SpawnTerrain()
    {
        // Places one asteroid and one dust cloud at configured spots, then signals that map
        // generation is finished; the dust cloud position is later the first combat destination.
        MapManager.instance.RpcSpawnTerrain((int)TerrainInfo.Type.Asteroid, 0, TutorialConfig.instance.firstAsteroidPos, 0);
        MapManager.instance.RpcSpawnTerrain((int)TerrainInfo.Type.Dust, 0, TutorialConfig.instance.firstDustCloudPos, 0);
        MapManager.instance.RpcFinishGeneration();
    }

    public void StartTutorial()
    {
        // The multi-select button stays invisible until MultiMoveTutorial re-enables its image.
        multiSelectButton.GetComponent<Image>().enabled = false;
        SpawnTerrain();
        StartCoroutine(HandleTutorial());
    }

    /// <summary>
    /// Each yield on StartCoroutine waits for that lesson to finish, so lessons never overlap and
    /// each inherits startingShip from the one before.
    /// </summary>
    IEnumerator HandleTutorial()
    {
        yield return StartCoroutine(MoveTutorial());
        yield return StartCoroutine(CaptureTutorial());
        yield return StartCoroutine(FirstCombatTutorial());
        yield return StartCoroutine(StatusAndConstructionTutorial());
        yield return StartCoroutine(SecondCombatTutorial());
        yield return StartCoroutine(MultiMoveTutorial());
        yield return StartCoroutine(CarrierCombatTutorial());
    }

    IEnumerator MoveTutorial()
    {
        // StartEntry clears inputRead, so this loop waits for InputRead to be called.
        StartEntry("first_move_entry");
        while (!inputRead)
            yield return null;
        // One further frame passes after acknowledgement before the camera moves and the ship
        // spawns.
        yield return null;

        // Frames the midpoint of spawn and move target, moved down by cameraUpAmount and up 2. For
        // example, spawn (0,0), target (10,0) and cameraUpAmount 3 give (5,-1,0).
        CameraRig.instance.SetTarget((TutorialConfig.instance.initialSpawnPos + TutorialConfig.instance.moveTutorialTarget) / 2f + Vector3.down * cameraUpAmount + Vector3.up * 2f);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);

        //spawn ship
        startingShip = PlayerManager.instance.controllingPlayer.fleet.SpawnShipAtLocation(TutorialConfig.instance.initialSpawnPos, TutorialConfig.instance.firstShipPrefab);

        //make target point beacon
        GameObject beacon = GameObject.Instantiate(TutorialConfig.instance.beaconPrefab, TutorialConfig.instance.moveTutorialTarget, Quaternion.identity);
        beacon.GetComponent<MoveBeacon>().Init(true);

        //spawn drag hint
        GameObject dragHint = GameObject.Instantiate(TutorialConfig.instance.dragHintPrefab, startingShip.transform.position, Quaternion.identity);
        dragHint.AddComponent<FollowTransform>().Init(startingShip.transform);

        StartEntry("second_move_entry");
        // Polls until the ship is within 2 units of the target; the drag hint is shown only while
        // the ship's pathfinder is not moving.
        while (Vector3.Distance(startingShip.transform.position, TutorialConfig.instance.moveTutorialTarget) > 2f)
        {
            dragHint.SetActive(!startingShip.GetComponent<Ship>().pathfinder.moving);
            yield return null;
        }
        Destroy(dragHint);
        Destroy(beacon);
    }

    IEnumerator CaptureTutorial()
    {
        CameraRig.instance.SetTarget(TutorialConfig.instance.captureTutorialCameraPos + Vector3.down * cameraUpAmount);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);

        //make capture zone
        GameObject zone = GameObject.Instantiate(MapConfig.instance.capturePointPrefab, TutorialConfig.instance.captureZoneTarget, Quaternion.identity);
        // Registers the zone with the network server before setting its capture amount to 2.
        NetworkServer.Spawn(zone);
        zone.GetComponent<CaptureZone>().amountToCapture = 2;

        StartEntry("first_capture_entry");

        //spawn taphints
        GameObject tapHintPlayer = GameObject.Instantiate(TutorialConfig.instance.tapHintPrefab, startingShip.transform.position, Quaternion.identity);
        tapHintPlayer.AddComponent<FollowTransform>().Init(startingShip.transform);
        GameObject tapHintZone = GameObject.Instantiate(TutorialConfig.instance.tapHintPrefab, TutorialConfig.instance.captureZoneTarget, Quaternion.identity);

        yield return null;
        // Loops until faction 0 controls the zone. Hints are chosen each frame: none while
        // capturing, the ship hint when the ship is idle and unselected, the zone hint when it is
        // idle and selected, and none while it moves.
        while (zone.GetComponent<CaptureZone>().controllingFaction != 0)
        {
            if (zone.GetComponent<CaptureZone>().capturing)
            {
                //hide hints
                tapHintPlayer.SetActive(false);
                tapHintZone.SetActive(false);
            }
            else if (!startingShip.GetComponent<Ship>().pathfinder.moving && !startingShip.GetComponent<SelectionHandler>().selected)
            {
                //show player button
                tapHintPlayer.SetActive(true);
                tapHintZone.SetActive(false);
            }
            else if (!startingShip.GetComponent<Ship>().pathfinder.moving)
            {
                //show zone button
                tapHintPlayer.SetActive(false);
                tapHintZone.SetActive(true);
            }
            else
            {
                //hide hints
                tapHintPlayer.SetActive(false);
                tapHintZone.SetActive(false);
            }
            yield return null;
        }

        //destroy taphints
        Destroy(tapHintPlayer);
        Destroy(tapHintZone);

        StartEntry("second_capture_entry");
        // The lesson holds for two seconds after the success entry before the next lesson starts.
        yield return new WaitForSeconds(2);
    }

    IEnumerator FirstCombatTutorial()
    {
        StartEntry("first_first_combat_entry");
        //make dust cloud beacon
        CameraRig.instance.SetTarget((TutorialConfig.instance.firstDustCloudPos + TutorialConfig.instance.captureZoneTarget) / 2f + Vector3.up * 0.5f);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);
        GameObject beacon = GameObject.Instantiate(TutorialConfig.instance.beaconPrefab, TutorialConfig.instance.firstDustCloudPos, Quaternion.identity);
        beacon.GetComponent<MoveBeacon>().Init(false, true);

        // Waits for the ship to come within 1.5 units of the dust cloud; the enemy only appears
        // after that.
        while (Vector3.Distance(startingShip.transform.position, TutorialConfig.instance.firstDustCloudPos) > 1.5f)
            yield return null;
        Destroy(beacon);

        // The enemy is spawned through the opposing player's fleet, then weakened: shield recharge
        // is cut to a fifth (e.g. 10 becomes 2) and ShipAi is removed.
        GameObject enemy = PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.SpawnShipAtLocation(TutorialConfig.instance.firstEnemyTarget, TutorialConfig.instance.firstEnemyShipPrefab);
        //lower the recharge rate
        enemy.GetComponent<ShieldComponent>().shieldRechargeRate *= 0.2f;
        //disable shooting
        Destroy(enemy.GetComponent<ShipAi>());
        CameraRig.instance.SetTarget((TutorialConfig.instance.firstDustCloudPos + TutorialConfig.instance.firstEnemyTarget) / 2f + Vector3.down * cameraUpAmount);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);

        yield return new WaitForSeconds(2);
        Destroy(enemy.GetComponent<ShipAi>());
        StartEntry("second_first_combat_entry");
        // Waits until the enemy's shield is offline, then the next loop waits until the enemy
        // object has been destroyed.
        while (enemy.GetComponent<ShieldComponent>().shieldOnline)
            yield return null;
        
        StartEntry("enemy_shield_down_entry");
        while (enemy != null)
            yield return null;
        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator StatusAndConstructionTutorial()
    {
        StartEntry("move_status_entry");
        //make beacon
        Vector3 target = TutorialConfig.instance.firstEnemyTarget + Vector3.left;
        GameObject beacon = GameObject.Instantiate(TutorialConfig.instance.beaconPrefab, target, Quaternion.identity);
        beacon.GetComponent<MoveBeacon>().Init(true);
        //spawn drag hint
        GameObject dragHint = GameObject.Instantiate(TutorialConfig.instance.dragHintPrefab, startingShip.transform.position, Quaternion.identity);
        dragHint.AddComponent<FollowTransform>().Init(startingShip.transform);
        while (Vector3.Distance(startingShip.transform.position, target) > 2f)
        {
            dragHint.SetActive(!startingShip.GetComponent<Ship>().pathfinder.moving);
            yield return null;
        }
        Destroy(dragHint);
        Destroy(beacon);
        //apply status
        Status.Type[] statuses = new[] { Status.Type.SuperFire };
        startingShip.GetComponent<Ship>().ApplyStatuses(statuses);
        // Waits on the health ratio; with health 100 the loop ends once currentHealth is 80 or
        // less, after the SuperFire status has taken effect.
        while (startingShip.GetComponent<Ship>().currentHealth / startingShip.GetComponent<Ship>().health > 0.8f)
            yield return null;
        StartEntry("first_status_entry");
        CameraRig.instance.SetTarget(startingShip.transform.position + Vector3.down * cameraUpAmount);
        //wait for ship to die
        while (startingShip != null)
            yield return null;
        // Reached once startingShip has been destroyed; the respawn-panel hint stays until
        // RespawnTutorialShip assigns a new ship.
        StartEntry("second_status_entry");
        //spawn hint
        GameObject uiHint = GameObject.Instantiate(TutorialConfig.instance.uiTapHintPrefab);
        uiHint.GetComponent <AttachToUiElement>().Init(respawnPanel, false, false, true);
        //wait for new ship to spawn then delete hint
        while (startingShip == null)
            yield return null;

        Destroy(uiHint);

        CameraRig.instance.SetTarget(startingShip.transform.position + Vector3.down * cameraUpAmount);
        // Zooms out 4 beyond the lesson zoom, a level the next lesson also uses.
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom + 4);
        yield return new WaitForSeconds(0.5f);
        StartEntry("third_status_entry");
        yield return new WaitForSeconds(2);
    }

    IEnumerator SecondCombatTutorial()
    {
        //show camera
        CameraRig.instance.SetTarget((TutorialConfig.instance.secondEnemyTarget + TutorialConfig.instance.thirdEnemyTarget + TutorialConfig.instance.initialSpawnPos) / 3f + Vector3.down * cameraUpAmount + Vector3.up * 1f);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom + 4);
        StartEntry("first_second_combat_entry");
        // Meeting point halfway between the two enemy positions.
        Vector3 target = (TutorialConfig.instance.secondEnemyTarget + TutorialConfig.instance.thirdEnemyTarget) / 2f;
        //make beacon
        GameObject beacon = GameObject.Instantiate(TutorialConfig.instance.beaconPrefab, target, Quaternion.identity);
        beacon.GetComponent<MoveBeacon>().Init(true);
        //spawn drag hint
        GameObject dragHint = GameObject.Instantiate(TutorialConfig.instance.dragHintPrefab, startingShip.transform.position, Quaternion.identity);
        dragHint.AddComponent<FollowTransform>().Init(startingShip.transform);
        //wait for move
        while (Vector3.Distance(startingShip.transform.position, target) > 2f)
        {
            dragHint.SetActive(!startingShip.GetComponent<Ship>().pathfinder.moving);
            yield return null;
        }

        Destroy(beacon);
        Destroy(dragHint);

        // Both enemies appear only after the player arrives; both use the first enemy prefab, with
        // the same recharge cut and ShipAi removal as the first combat.
        GameObject enemy1 = PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.SpawnShipAtLocation(TutorialConfig.instance.secondEnemyTarget, TutorialConfig.instance.firstEnemyShipPrefab);
        //lower the recharge rate
        enemy1.GetComponent<ShieldComponent>().shieldRechargeRate *= 0.2f;
        //disable shooting
        Destroy(enemy1.GetComponent<ShipAi>());
        GameObject enemy2 = PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.SpawnShipAtLocation(TutorialConfig.instance.thirdEnemyTarget, TutorialConfig.instance.firstEnemyShipPrefab);
        //lower the recharge rate
        enemy2.GetComponent<ShieldComponent>().shieldRechargeRate *= 0.2f;
        //disable shooting
        Destroy(enemy2.GetComponent<ShipAi>());
        yield return new WaitForSeconds(2);

        // Keeps waiting only while both enemies exist and both shields are up, so the first enemy
        // to lose its shield or be destroyed moves the lesson on.
        while (enemy1 != null && enemy2 != null && enemy1.GetComponent<ShieldComponent>().shieldOnline && enemy2.GetComponent<ShieldComponent>().shieldOnline)
            yield return null;

        StartEntry("second_second_combat_entry");

        //show ui
        commandUi.SetActive(true);
        // Grants the configured attack power and sets the controlling player's order pool to 4
        // before the command UI is explained.
        PowerManager.instance.AddPower(TutorialConfig.instance.attackPower);
        PlayerManager.instance.controllingPlayer.orderPool = 4;

        // The first Button found under the grid is the command the hint points at.
        GameObject commandButton = commandUiGrid.GetComponentInChildren<Button>().gameObject;
        GameObject openCommandHint = GameObject.Instantiate(TutorialConfig.instance.uiTapHintPrefab);
        openCommandHint.GetComponent<AttachToUiElement>().Init(commandUiButton, true, false, false);
        GameObject useCommandHint = GameObject.Instantiate(TutorialConfig.instance.uiTapHintPrefab);
        useCommandHint.GetComponent<AttachToUiElement>().Init(commandButton, true, false, false);

        GameObject selectShipHint = null;
        // Loops until a living startingShip has an active power. Time is set to 0 on every pass,
        // so the game stays frozen while the player works through the command UI, and it is
        // restored to 1 after the loop.
        while (startingShip == null || startingShip.GetComponent<PowerHandler>().activePower == null)
        {
            //create select ship hint
            if (selectShipHint == null && startingShip != null)
            {
                // Created lazily, because startingShip may be null here if the ship was destroyed
                // and not yet respawned.
                selectShipHint = GameObject.Instantiate(TutorialConfig.instance.tapHintPrefab, startingShip.transform.position, Quaternion.identity);
                selectShipHint.AddComponent<FollowTransform>().Init(startingShip.transform);
            }

            //show and hide hints
            if (selectShipHint != null)
                selectShipHint.SetActive(commandUiOverlay.activeInHierarchy);
            // The open-command hint shows while the command button is hidden, and the use-command
            // hint while the button is visible and the overlay is not; the ship hint shows only
            // while the overlay is active.
            openCommandHint.SetActive(!commandButton.activeInHierarchy);
            useCommandHint.SetActive(commandButton.activeInHierarchy && !commandUiOverlay.activeInHierarchy);
            //freeze time
            TimeManager.instance.SetTime(0);
            yield return null;
        }

        //destroy hints
        Destroy(openCommandHint);
        Destroy(useCommandHint);
        Destroy(selectShipHint);
        //unfreeze time
        TimeManager.instance.SetTime(1);
        // Continues only after both enemies have been destroyed.
        while (enemy1 != null || enemy2 != null)
            yield return null;

        yield return new WaitForSeconds(0.5f);
        StartEntry("third_second_combat_entry");
        yield return new WaitForSeconds(4);
    }

    IEnumerator MultiMoveTutorial()
    {
        // Waits for a respawned ship in case the previous one was destroyed.
        while (startingShip == null)
            yield return null;

        CameraRig.instance.SetTarget(startingShip.transform.position + Vector3.down * cameraUpAmount);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);
        //spawn ally heal ship
        GameObject repairShip = PlayerManager.instance.controllingPlayer.fleet.SpawnShipAtLocation(startingShip.transform.position + Vector3.up * 4, TutorialConfig.instance.repairShipPrefab);
        // The repair ship was spawned 4 units above the player's ship.
        StartEntry("first_repair_ship_entry");
        //create taphints
        GameObject tapHintStart = GameObject.Instantiate(TutorialConfig.instance.tapHintPrefab, startingShip.transform.position, Quaternion.identity);
        // One tap hint follows the player's ship and one follows the repair ship.
        tapHintStart.AddComponent<FollowTransform>().Init(startingShip.transform);
        GameObject tapHintRepair = GameObject.Instantiate(TutorialConfig.instance.tapHintPrefab, repairShip.transform.position, Quaternion.identity);
        tapHintRepair.AddComponent<FollowTransform>().Init(repairShip.transform);
        //wait for repair
        while (repairShip.GetComponent<ShipBehaviourHandler>().currentOrder.GetOrderType() != Order.Type.Heal)
        {
            // Marks the repair ship until it is selected, then marks the player's ship instead.
            // The loop ends once the repair ship's current order is Heal.
            tapHintRepair.SetActive(!repairShip.GetComponent<SelectionHandler>().selected);
            tapHintStart.SetActive(repairShip.GetComponent<SelectionHandler>().selected);
            yield return null;
        }
        //delete taphints
        Destroy(tapHintStart);
        Destroy(tapHintRepair);
        yield return new WaitForSeconds(2);

        StartEntry("second_repair_ship_entry");

        yield return new WaitForSeconds(1);
        //spawn laser ship
        GameObject laserShip = PlayerManager.instance.controllingPlayer.fleet.SpawnShipAtLocation(startingShip.transform.position + Vector3.down * cameraUpAmount * 3, TutorialConfig.instance.laserShipPrefab);
        // The laser ship was spawned 3 × cameraUpAmount below the player's ship.
        yield return new WaitForSeconds(2);

        StartEntry("first_multi_move_entry");
        //spawn multimove ui hint
        GameObject uiHint = GameObject.Instantiate(TutorialConfig.instance.uiTapHintPrefab);
        // Re-shows the multi-select button that StartTutorial hid.
        multiSelectButton.GetComponent<Image>().enabled = true;
        uiHint.GetComponent<AttachToUiElement>().Init(multiSelectButton, false, true, false);

        GameObject beacon = GameObject.Instantiate(TutorialConfig.instance.beaconPrefab, TutorialConfig.instance.multiMoveTutorialTarget, Quaternion.identity);
        beacon.GetComponent<MoveBeacon>().Init(true);

        // Frames the midpoint between the player's ship and the multi-move target.
        CameraRig.instance.SetTarget((startingShip.transform.position + TutorialConfig.instance.multiMoveTutorialTarget) / 2f + Vector3.down * cameraUpAmount);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);

        //wait for move
        while (Vector3.Distance(startingShip.transform.position, TutorialConfig.instance.multiMoveTutorialTarget) > 5 || Vector3.Distance(laserShip.transform.position, TutorialConfig.instance.multiMoveTutorialTarget) > 5 || Vector3.Distance(repairShip.transform.position, TutorialConfig.instance.multiMoveTutorialTarget) > 5)
        {
            //hint to select more ships when only selected 1 ship
            if (SelectionManager.instance.selected.Count < 2 && !startingShip.GetComponent<Ship>().pathfinder.moving && !laserShip.GetComponent<Ship>().pathfinder.moving && !repairShip.GetComponent<Ship>().pathfinder.moving && !multiSelectPanel.activeInHierarchy)
                uiHint.SetActive(true);
            else uiHint.SetActive(false);
            // The loop ends only when all three ships are within 5 units of the target. Meanwhile,
            // the multi-select hint shows when fewer than two ships are selected, none is moving
            // and the panel is closed.
            yield return null;
        }

        Destroy(uiHint);
        Destroy(beacon);
    }

    IEnumerator CarrierCombatTutorial()
    {
        // Final lesson: two enemies, then a carrier for the player, then a pointer to the main
        // menu.
        StartEntry("first_carrier_combat_entry");
        //spawn enemy
        GameObject enemy1 = PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.SpawnShipAtLocation(TutorialConfig.instance.fourthEnemyTarget, TutorialConfig.instance.secondEnemyShipPrefab);
        // Each enemy loses ShipAi right after spawning; unlike earlier lessons, their shield
        // recharge is left unchanged.
        Destroy(enemy1.GetComponent<ShipAi>());
        GameObject enemy2 = PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).fleet.SpawnShipAtLocation(TutorialConfig.instance.fifthEnemyTarget, TutorialConfig.instance.thirdEnemyShipPrefab);
        Destroy(enemy2.GetComponent<ShipAi>());

        // Centres on the average of both enemy spots and the player's ship, moved down by
        // cameraUpAmount.
        CameraRig.instance.SetTarget((TutorialConfig.instance.fourthEnemyTarget + TutorialConfig.instance.fifthEnemyTarget + startingShip.transform.position) / 3f + Vector3.down * cameraUpAmount);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);

        //show beacon between them
        GameObject beacon = GameObject.Instantiate(TutorialConfig.instance.beaconPrefab, (TutorialConfig.instance.fourthEnemyTarget + TutorialConfig.instance.fifthEnemyTarget) / 2f, Quaternion.identity);
        beacon.GetComponent<MoveBeacon>().Init(false, false, true);

        // Holds four seconds before the carrier appears.
        yield return new WaitForSeconds(4);

        //spawn carrier
        GameObject carrier = PlayerManager.instance.controllingPlayer.fleet.SpawnShipAtLocation(startingShip.transform.position + Vector3.left * 6 + Vector3.up * 2, TutorialConfig.instance.carrierShipPrefab);
        // The carrier spawned 6 units left of and 2 units above the player's ship; the camera
        // follows it for two seconds before the next entry.
        CameraRig.instance.SetTarget(carrier.transform.position + Vector3.down * cameraUpAmount);
        CameraRig.instance.SetZoomTarget(TutorialConfig.instance.captureTutorialCameraZoom);
        yield return new WaitForSeconds(2);

        StartEntry("second_carrier_combat_entry");

        //wait for enemies to die
        while (enemy1 != null || enemy2 != null)
            yield return null;

        // The beacon between the enemies stays until both enemies have been destroyed.
        Destroy(beacon);
        yield return new WaitForSeconds(1);

        StartEntry("third_carrier_combat_entry");

        //spawn ui hint
        GameObject uiHint = GameObject.Instantiate(TutorialConfig.instance.uiTapHintPrefab);
        // Points the last hint at the main menu UI; the coroutine ends here and does not destroy
        // this hint.
        uiHint.GetComponent<AttachToUiElement>().Init(mainMenuUi, false, true, false);
    }

    /// <summary>
    /// Acknowledges the current entry: hides the pause popup, sets the flag MoveTutorial waits on,
    /// and sets time to 1 even if the entry did not pause.
    /// </summary>
    public void InputRead()
    {
        pausePopup.SetActive(false);
        inputRead = true;
        TimeManager.instance.SetTime(1);
    }

    public void StartEntry(string id)
    {
        // An unknown id is logged, and text, popups, inputRead and time are left as they were.
        TutorialEntry entry = TutorialConfig.instance.GetEntry(id);
        if (entry != null)
        {
            currentEntry = entry;
            descriptionText.text = currentEntry.descriptionText;
            taskText.text = currentEntry.taskText;
            taskPopup.SetActive(true);
            // Cleared for every entry shown, so a wait on inputRead always needs a new InputRead
            // call.
            inputRead = false;
            // Pausing entries set time to 0 and show the pause popup; InputRead undoes both.
            if (currentEntry.pauseAction)
            {
                pausePopup.SetActive(true);
                TimeManager.instance.SetTime(0);
            }
        }
        else
            Debug.LogError("entry not found: " + id);

    }

    /// <summary>
    /// Spawns the given prefab at the initial spawn point and makes it the new startingShip, ending
    /// any lesson's wait on a null ship.
    /// </summary>
    public void RespawnTutorialShip(GameObject ship)
    {
        startingShip = PlayerManager.instance.controllingPlayer.fleet.SpawnShipAtLocation(TutorialConfig.instance.initialSpawnPos, ship);
    }
}
