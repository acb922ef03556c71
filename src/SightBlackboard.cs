/*
 * Scene singleton that owns one FactionSightController per faction and creates each one the first
 * time it is requested. Every frame it rebuilds each controller's ship lists. While a game is in
 * progress, it plays the enemy-contact line if the controlling player's faction sees any ship. A
 * coroutine started in Awake flushes stale entries every flushFrequency seconds for the life of
 * the component. Out-of-range queries are answered by scanning the other factions' ships.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SightBlackboard : MonoBehaviour
{
    public static SightBlackboard instance;

    Dictionary<int, FactionSightController> sightControllers = new Dictionary<int, FactionSightController>();
    /// <summary>
    /// Holds the same controllers as the dictionary, as a list for the index loops in Update and
    /// the flush coroutine.
    /// </summary>
    List<FactionSightController> sightContList = new List<FactionSightController>();

    public float flushFrequency;
    /// <summary>
    /// Passed as timeToLive to each controller when it is created.
    /// </summary>
    public float flushTimeout;

    void Awake()
    {
        // A later instance's Awake replaces this reference.
        instance = this;
        StartCoroutine(FlushAfterDelay());
    }

    void Update()
    {
        for (int i = 0; i < sightContList.Count; i++)
        {
            sightContList[i].UpdateValues();
        }
        if (GameStateManager.instance.gameInProgress)
        {
            // This check runs on lists rebuilt just above in the same Update, and it calls
            // PlayVocals on every frame that contact lasts.
            if (GetController(PlayerManager.instance.controllingPlayer.faction).GetShips(SightInfo.State.InSight).Count > 0)
                VocalManager.instance.PlayVocals(VocalEntry.LineName.EnemyContact);
        }
    }

    public FactionSightController GetController(int faction)
    {
        if (sightControllers.ContainsKey(faction))
        {
            return sightControllers[faction];
        }
        else
        {
            // flushTimeout is read only here, so changing it later does not affect controllers
            // that already exist.
            sightControllers.Add(faction, new FactionSightController(flushTimeout));
            sightContList.Add(sightControllers[faction]);
            return sightControllers[faction];
        }
    }

    public SightInfo.State GetStateFromFaction(int instanceId, int faction)
    {
        return GetController(faction).GetStateForInstance(instanceId);
    }

    IEnumerator FlushAfterDelay()
    {
        while (true)
        {
            for (int i = 0; i < sightContList.Count; i++)
            {
                sightContList[i].Flush();
            }
            // Each loop flushes first and then waits, so the first flush runs as soon as Awake
            // starts the coroutine.
            yield return new WaitForSeconds(flushFrequency);
        }
    }

    public List<GameObject> GetFactionTargets(int faction, SightInfo.State state)
    {
        // Out of range has no list of its own: the other factions' ships this faction holds no sight of.
        if (state == SightInfo.State.OutOfRange)
            return FactionManager.instance.shipDict.Where(p => p.Key != faction).SelectMany(p => p.Value).Where(s => s != null && GetStateFromFaction(s.GetInstanceID(), faction) == state).ToList();
        // Other states return the controller's lists from its last UpdateValues call.
        return GetController(faction).GetShips(state);
    }
}
