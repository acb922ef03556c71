/*
 * Shows per-ship info buttons while the game is paused. Awake subscribes SetupEnemyInfoButtons to
 * TimeManager.OnChangeTime. A change to speed 0 creates a button for each in-sight target of the
 * controlling player's faction and starts a coroutine that shows the buttons only while nothing is
 * selected. Any positive speed destroys them. Clicking a button passes its ship to DisplayShip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelpAndInfoManager : MonoBehaviour {

    public static HelpAndInfoManager instance;
    public ShipEditPanel shipDisplayPanel;
    private List<GameObject> infoButtons = new List<GameObject>();
    /// <summary>
    /// Last speed seen; comparing against it stops a repeated 0 from creating a second set of
    /// buttons.
    /// </summary>
    private float currentTime = 1;

	// Use this for initialization
	void Awake () {
        instance = this;
        TimeManager.OnChangeTime += SetupEnemyInfoButtons;
	}

    void Start() {
        currentTime = TimeManager.gameSpeed;
    }

    private void OnDestroy() {
        // The event is static, so without this it would keep calling a destroyed manager.
        TimeManager.OnChangeTime -= SetupEnemyInfoButtons;
    }

    public void DisplayShip(Ship ship) {
        shipDisplayPanel.SetupInGameShip(ship, PlayerManager.instance.GetOpposingPlayer(PlayerManager.instance.controllingPlayer).GetDamageMod());
    }

    void SetupEnemyInfoButtons(float newTime) {

        if(PlayerManager.instance.controllingPlayer == null) {
            return;
        }

        if(newTime == 0 && newTime != currentTime) {
            List<GameObject> targets = SightBlackboard.instance.GetFactionTargets(PlayerManager.instance.controllingPlayer.faction, SightInfo.State.InSight);
            for(int i = 0; i < targets.Count; i++) {
                AddInfoButton(targets[i].GetComponent<Ship>());
            }

            StartCoroutine(WatchForEmptySelection());
        }
        else if(newTime > 0) {
            for(int i = 0; i < infoButtons.Count; i++) {
                Destroy(infoButtons[i]);
            }
            infoButtons.Clear();
        }

        currentTime = newTime;
    }

    void AddInfoButton(Ship ship) {
        if(ship == null) {
            return;
        }
        GameObject button = Instantiate(UIConfig.instance.enemyShipInfoPrefab);
        button.GetComponent<EnemyShipInfoButton>().Init(ship, DisplayShip);
        infoButtons.Add(button);
    }

    IEnumerator WatchForEmptySelection() {
        // Ends by itself once the speed leaves 0; buttons are hidden whenever anything is
        // selected.
        while(TimeManager.gameSpeed == 0) {
            for(int i = 0; i < infoButtons.Count; i++) {
                infoButtons[i].SetActive(SelectionManager.instance.selected.Count == 0);
            }
            yield return null;
        }
    }
}
