/*
 * Server-side owner of a ship's timed status effects, mirrored to clients. AddStatus either
 * refreshes an active status or creates it. Creating one applies its modifiers to the
 * PowerHandler, appends its type to the synced currentStatuses list and triggers client visuals
 * through an RPC. On the server, FixedUpdate ticks every status, applies health changes when a
 * tick fires, then removes finished ones and reverses their modifiers. Full Status objects exist
 * only in the local dictionary while clients see the synced integers, which is why HasStatus
 * branches on isServer. Init must run before any status is added or ticked.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Synced state uses network channel 1 with a send interval of 0.2 seconds.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = .2f)]
public class StatusHandler : NetworkBehaviour
{
    /// <summary>
    /// Status types stored as ints and synced to clients; RemoveStatus and the FixedUpdate loops
    /// index into this list.
    /// </summary>
    public SyncListInt currentStatuses = new SyncListInt();

    /// <summary>
    /// One Status per active type, filled only where AddStatus runs and kept in step with
    /// currentStatuses.
    /// </summary>
    Dictionary<Status.Type, Status> statuses = new Dictionary<Status.Type, Status>();
    /// <summary>
    /// Starts as an empty lambda so it can be invoked without a null check; subscribers attach with
    /// +=.
    /// </summary>
    public System.Action<Status.Type, bool> OnStatusUpdateVisual = (Status.Type s, bool b) => { };
    Ship ship;
    PowerHandler powerHandler;

    public void Init(Ship ship, PowerHandler powerHandler)
    {
        this.ship = ship;
        this.powerHandler = powerHandler;
    }

    void FixedUpdate()
    {
        if (isServer)
        {
            // Every status is ticked first; removal waits for the next loop so indices stay valid
            // here.
            for (int i = 0; i < currentStatuses.Count; i++)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
                if (statuses[(Status.Type)currentStatuses[i]].CheckStatus(Time.deltaTime))
                {
                    ProcStatus(statuses[(Status.Type)currentStatuses[i]]);
                }
            }
            // Walks backwards so RemoveAt does not shift entries still to be visited. For example,
            // with finished statuses at 1 and 3, removing 3 first leaves index 1 in place.
            for (int i = currentStatuses.Count - 1; i >= 0; i--)
            {
                if (statuses[(Status.Type)currentStatuses[i]].finished)
                {
                    RemoveStatus(i);
                }
            }
        }
    }

    public void AddStatus(Status.Type type, bool shieldUp)
    {
        StatusData statusData = StatusConfig.instance.GetStatusData(type);
        // A status that does not pass shields is dropped while shields are up, before the immunity
        // check.
        if (!statusData.appliesThroughShields && shieldUp) return;
        if (statusData.CheckImmunity(ship)) return;
        // A repeated type refreshes the existing status instead of stacking, so its modifiers are
        // applied only once per type.
        if (statuses.ContainsKey(type))
        {
            statuses[type].RefreshStatus();
        }
        else
        {
            AddStatus(StatusConfig.instance.GetStatusData(type));
        }
    }

    /// <summary>
    /// Assumes the type is not yet present, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    void AddStatus(StatusData statusData)
    {
        statuses.Add(statusData.type, new Status(statusData));
        // Modifiers take effect before the type is synced and before clients are told.
        ApplyStatus(statusData, true);
        currentStatuses.Add((int)statusData.type);
        RpcHandleVisual((int)statusData.type, true);
    }

    void RemoveStatus(int index)
    {
        // The type must be read before RemoveAt shifts the later entries.
        Status.Type type = (Status.Type)currentStatuses[index];
        // Reverses the modifiers using the same StatusData that applied them, while the dictionary
        // entry still exists.
        ApplyStatus(statuses[type].statusData, false);
        currentStatuses.RemoveAt(index);
        statuses.Remove(type);
        RpcHandleVisual((int)type, false);
    }

    void ApplyStatus(StatusData status, bool applying)
    {
        // +1 applies the modifiers and −1 takes the same amounts back. For example, a speedMod of
        // 0.5 raises moveRate by 0.5 on apply and lowers it by 0.5 on removal.
        float applyingValue = applying ? 1 : -1;
        if (status.speedMod != 0)
        {
            powerHandler.moveRate += status.speedMod * applyingValue;
        }
        if (status.blinds)
        {
            // blinded is a flag, not a sum: applying sets it true and any removal sets it false.
            powerHandler.blinded = applying;
        }
        if (status.weaponRechargeRateMod != 0)
        {
            powerHandler.weaponCooldownRate += status.weaponRechargeRateMod * applyingValue;
        }
        if (status.shieldRechargeRateMod != 0)
        {
            powerHandler.shieldRechargeRate += status.shieldRechargeRateMod * applyingValue;
        }
        if (status.damageReductionMod != 0)
        {
            powerHandler.damageReduction += status.damageReductionMod * applyingValue;
        }
        // Pushes the changed values through to movement, weapons, shields and sight after every
        // apply or removal.
        powerHandler.ChangeMoveRate();
        powerHandler.UpdateWeapons();
        powerHandler.UpdateShields();
        powerHandler.UpdateSight();
    }

    void ProcStatus(Status status)
    {
        if (status.statusData.healthPercentChanged != 0 && ship != null)
        {
            // The change is scaled by the ship's current health. For example, healthPercentChanged
            // 0.1 with health 200 passes 20 as the hull change.
            ship.ChangeHealthFromStatus(status.statusData.healthPercentChanged * ship.health, 0, status.type);
        }
    }

    [ClientRpc]
    void RpcHandleVisual(int statusType, bool applying)
    {
        // Listeners hear both applications and removals; the spawned effects below are only for
        // applications.
        OnStatusUpdateVisual((Status.Type)statusType, applying);
        StatusData statusData = StatusConfig.instance.GetStatusData((Status.Type)statusType);
        // The popup and the buff or debuff effect appear only while the ship's sightState is
        // InSight. At InRadar only debuffs show the negative effect, and other states show
        // nothing.
        if (applying && ship.sightState == SightInfo.State.InSight)
        {
            GameObject popup = PoolManager.instance.SpawnPrefab(GameConfig.instance.statusPopup, transform.position, Quaternion.identity);
            popup.GetComponent<OrderIndicator>().Init(ship, Color.white, StatusConfig.instance.GetStatusSprite((int)statusType), statusData.statusName);
            GameObject effect;
            if (statusData.isBuff)
            {
                effect = PoolManager.instance.SpawnPrefab(ShipConfig.instance.positiveStatusPrefab, ship.transform.position, ShipConfig.instance.positiveStatusPrefab.transform.rotation);
            }
            else
            {
                effect = PoolManager.instance.SpawnPrefab(ShipConfig.instance.negativeStatusPrefab, ship.transform.position, ShipConfig.instance.negativeStatusPrefab.transform.rotation);
            }
            // The pooled effect spawns at the ship and then follows its transform.
            effect.GetComponent<FollowTransform>().Init(ship.transform);
        }
        else if (applying && ship.sightState == SightInfo.State.InRadar && !statusData.isBuff)
        {
            GameObject effect = PoolManager.instance.SpawnPrefab(ShipConfig.instance.negativeStatusPrefab, ship.transform.position, ShipConfig.instance.negativeStatusPrefab.transform.rotation);
            effect.GetComponent<FollowTransform>().Init(ship.transform);
        }
    }

    public bool HasStatus(Status.Type type)
    {
        // The server answers from its dictionary; clients only have the synced list.
        if (isServer)
        {
            return statuses.ContainsKey(type);
        }
        else
        {
            return currentStatuses.Contains((int)type);
        }
    }

    public void CheckDeathEffects()
    {
        // Looks up each synced type in statuses, which holds entries only where AddStatus has run.
        for (int i = 0; i < currentStatuses.Count; i++)
        {
            if (statuses[(Status.Type)currentStatuses[i]].statusData.specialInteractionOnDeath)
            {
                statuses[(Status.Type)currentStatuses[i]].UseDeathEffect(ship);
            }
        }
    }
}
