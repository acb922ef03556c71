/*
 * Holds one faction's view of which ships it can see, keyed by each ship's GameObject instance ID.
 * AddTarget records or updates an entry, and Flush drops entries whose ship is gone or that were
 * not refreshed within timeToLive seconds. UpdateValues sorts the remaining entries into cloaked,
 * radar and seen lists. GetShips returns those lists as they were at the last UpdateValues call,
 * so reports made after it are not visible until the next rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactionSightController
{
    public Dictionary<int, SightInfo> sightInfo = new Dictionary<int, SightInfo>();
    List<GameObject> radarShips = new List<GameObject>();
    List<GameObject> seenShips = new List<GameObject>();
    List<GameObject> cloakedShips = new List<GameObject>();
    /// <summary>
    /// Seconds since an entry's last accepted update after which Flush removes it.
    /// </summary>
    float timeToLive;

    public FactionSightController(float timeToLive)
    {
        this.timeToLive = timeToLive;
    }

    public void AddTarget(Ship target, SightInfo.State state)
    {
        if (target == null) return;
        // The key is the GameObject's instance ID, so callers of GetStateForInstance must pass
        // that same ID.
        var id = target.gameObject.GetInstanceID();
        if (sightInfo.ContainsKey(id))
        {
            // An existing entry goes through SightInfo's rate limit instead of being overwritten.
            sightInfo[id].AttemptUpdateState(state);
        }
        else
        {
            sightInfo.Add(id, new SightInfo(target, state));
        }
    }

    public void Flush()
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        List<int> removeKeys = new List<int>();
        foreach (var entry in sightInfo)
        {
            // Example: with timeToLive 2 and lastUpdate 10.0, the entry survives at time 12.0 and
            // is removed at 12.1.
            if (entry.Value.target == null || Time.time - entry.Value.lastUpdate > timeToLive)
            {
                removeKeys.Add(entry.Key);
            }
        }
        for (int i = 0; i < removeKeys.Count; i++)
        {
            sightInfo.Remove(removeKeys[i]);
        }
    }

    public void UpdateValues()
    {
        // New lists are built each call, so a list returned earlier by GetShips is not changed by
        // later rebuilds.
        radarShips = new List<GameObject>();
        seenShips = new List<GameObject>();
        cloakedShips = new List<GameObject>();
        foreach (var info in sightInfo.Values)
        {
            if (info.target == null) continue;

            if (info.state == SightInfo.State.Cloaked)
            {
                cloakedShips.Add(info.target.gameObject);
            }
            else if (info.state == SightInfo.State.InRadar)
            {
                radarShips.Add(info.target.gameObject);
            }
            else
            {
                // InSight, Stealthed and OutOfRange entries all land here.
                seenShips.Add(info.target.gameObject);
            }
        }
    }


    public List<GameObject> GetShips(SightInfo.State state)
    {
        if (state == SightInfo.State.Cloaked)
        {
            return cloakedShips;
        }
        else if (state == SightInfo.State.InRadar)
        {
            return radarShips;
        }
        else
        {
            // Every state other than Cloaked or InRadar, including OutOfRange and Stealthed, gets
            // the seen list.
            return seenShips;
        }
    }

    public SightInfo.State GetStateForInstance(int instanceId)
    {
        if (sightInfo.ContainsKey(instanceId) && sightInfo[instanceId].target != null)
        {
            return sightInfo[instanceId].state;
        }
        else
        {
            // Unknown IDs and entries whose ship was destroyed both report OutOfRange.
            return SightInfo.State.OutOfRange;
        }
    }
}
