/*
 * The respawn display for the controlling player. It shows the ship currently respawning with its
 * progress, the zone spawn-rate multiplier, and a grid of ships queued behind it. Update polls the
 * respawn state every frame. The grid icons are driven by the fleet's add and finish events, which
 * are subscribed at game start and removed at game end. Both points clear any leftover icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FleetRespawnPanel : MonoBehaviour
{
    public Image shipIcon;

    public Image shipProgressBar;

    public Text spawnPercentMultiplier;

    public GameObject shipRespawnPrefab;

    public GameObject gridObject;

    public GameObject shipPanel;

    public int maxEntries;

    float spawnPercent;

    /// <summary>
    /// Queued icons in order. Index 0 is the next ship after the one currently respawning.
    /// </summary>
    List<GameObject> addedRespawn = new List<GameObject>();
    
    void Awake()
    {
        GameStateManager.OnGameStart += GameStart;

        GameStateManager.OnGameEnd += GameEnd;

        // With no icons the grid gets zero height and is hidden.
        ResizeGrid();
    }

    void OnDestroy()
    {
        GameStateManager.OnGameStart -= GameStart;

        GameStateManager.OnGameEnd -= GameEnd;
    }

    void Update()
    {
        // The panel shows only while the respawn queue is non-empty.
        if (PlayerManager.instance.controllingPlayer != null && PlayerManager.instance.controllingPlayer.fleet.respawnOrder.Count > 0)
        {
            shipPanel.SetActive(true);

            HandleRespawnGraphics();
        }
        else
        {
            shipIcon.enabled = false;

            shipProgressBar.fillAmount = 0;

            shipPanel.SetActive(false);
        }

        if (PlayerManager.instance.controllingPlayer != null)
        {
            HandleSpawnPercent();
        }
    }

    void HandleRespawnGraphics()
    {
        shipIcon.sprite = PlayerManager.instance.controllingPlayer.fleet.GetRespawningShip().shipGraphics.avatar;

        shipProgressBar.fillAmount = PlayerManager.instance.controllingPlayer.fleet.GetRespawnPercent();

        shipIcon.enabled = true;
    }

    void HandleSpawnPercent()
    {
        float newPercent = PlayerManager.instance.controllingPlayer.fleet.GetZoneSpawnPercentage();

        if (newPercent != spawnPercent)
        {
            spawnPercent = newPercent;

            // The multiplier is floored to two decimals, so 1.257 shows as "1.25x Spawn Rate".
            spawnPercentMultiplier.text = (Mathf.Floor(spawnPercent * 100) / 100).ToString() + "x Spawn Rate";

            spawnPercentMultiplier.gameObject.SetActive(false);

            spawnPercentMultiplier.gameObject.SetActive(true);
        }
    }

    void GameStart()
    {
        // Icons left over from a previous game are destroyed before the new game's events are
        // attached.
        for (int i = 0; i < addedRespawn.Count; i++)
        {
            Destroy(addedRespawn[i]);
        }

        addedRespawn.Clear();

        ResizeGrid();

        // controllingPlayer must already exist when the game starts, because its fleet events are
        // subscribed here.
        PlayerManager.instance.controllingPlayer.fleet.OnAddToRespawn += AddSpawn;

        PlayerManager.instance.controllingPlayer.fleet.OnFinishRespawn += FinishRespawn;
    }

    void GameEnd()
    {
        PlayerManager.instance.controllingPlayer.fleet.OnAddToRespawn -= AddSpawn;

        PlayerManager.instance.controllingPlayer.fleet.OnFinishRespawn -= FinishRespawn;

        for (int i = 0; i < addedRespawn.Count; i++)
        {
            Destroy(addedRespawn[i]);
        }

        addedRespawn.Clear();

        ResizeGrid();
    }

    void AddSpawn(int shipIndex)
    {
        // When the queue holds only one ship, that ship is the one respawning and the main icon
        // shows it. Only further ships get a grid icon, so with two queued, the second appears in
        // the grid.
        if (PlayerManager.instance.controllingPlayer.fleet.respawnOrder.Count > 1)
        {
            GameObject newSpawn = Instantiate(shipRespawnPrefab);

            newSpawn.GetComponent<Image>().sprite = PlayerManager.instance.controllingPlayer.fleet.fleet.GetShipFromIndex(shipIndex).shipGraphics.avatar;

            newSpawn.transform.SetParent(gridObject.transform, false);

            addedRespawn.Add(newSpawn);

            ResizeGrid();
        }
    }

    void FinishRespawn(int shipIndex)
    {
        if (addedRespawn.Count > 0)
        {
            // A finished respawn removes the front grid icon, and that ship becomes the one shown
            // in the main icon.
            Destroy(addedRespawn[0]);

            addedRespawn.RemoveAt(0);

            ResizeGrid();
        }
    }

    void ResizeGrid()
    {
        Vector2 temp = gridObject.GetComponent<RectTransform>().sizeDelta;

        // The height is min(count, maxEntries) times the prefab's min height. For example, 7 icons
        // with maxEntries 5 and a min height of 40 give 200.
        temp.y = Mathf.Min(addedRespawn.Count, maxEntries) * shipRespawnPrefab.GetComponent<LayoutElement>().minHeight;

        gridObject.GetComponent<RectTransform>().sizeDelta = temp;

        gridObject.SetActive(addedRespawn.Count != 0);

        for (int i = 0; i < addedRespawn.Count; i++)
        {
            // Icons past maxEntries are kept but hidden, and they appear as earlier ones are
            // removed.
            addedRespawn[i].GetComponent<Image>().enabled = i < maxEntries;
        }
    }        
}
