/*
 * Applies the powers a ship can use and the stat modifiers they leave behind. PowerManager sends a
 * power index through CmdUsePower, which checks traits, target input and order cost on the server
 * and then broadcasts RpcUsePower so every instance runs the same activation. Instant powers
 * resolve at once through ResolveInstantEffect, where isServer checks keep gameplay changes on the
 * server while effect prefabs spawn everywhere. Lasting powers become a PowerInstance that adds to
 * the modifier fields, pushes them to weapons, shields, movement and cloak, and is reversed by
 * Update when its duration runs out. Init must run first, since ship stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(sendInterval = 0.2f)]
public class PowerHandler : NetworkBehaviour
{
    #region modifier values
    /// <summary>
    /// Modifier fields start at neutral values (rates at 1, reductions at 0) and are shifted by
    /// PowerInstance, which adds each effect value when a power starts and subtracts it when the
    /// power finishes.
    /// </summary>
    public float weaponCooldownRate = 1.0f;
    public float weaponSpeedRate = 1.0f;
    public float weaponDamageValue = 1.0f;
    public float moveRate = 1.0f;
    public float damageReduction = 0.0f;  // legacy, works as shield strength
    public float shieldRechargeRate = 1.0f;
    /// <summary>
    /// StratMove and StealthGenerator effects set overrideCombat and isCloaked to true on start and
    /// false on finish instead of adding to them.
    /// </summary>
    public bool overrideCombat = false;
    public bool isCloaked = false;
    public bool blinded = false;
    public float shieldDamageReduction = 0.0f;
    #endregion

    /// <summary>
    /// Copied from the controlling player's canControl in Init; PowerManager.ApplyPower refuses to
    /// use a power on a handler where this is false.
    /// </summary>
    public bool inControl { get; private set; }
    public PowerInstance activePower { get; private set; }
    /// <summary>
    /// World point chosen by the player, read by Teleport and by the sabotage checks.
    /// </summary>
    public Vector3 specialInput;

    private Ship ship;
    private ActivePowerDisplay powerDisplay;

    /// <summary>
    /// Update returns early and the effect methods dereference ship, so this must run before the
    /// handler is used.
    /// </summary>
    public void Init(Ship ship)
    {
        this.ship = ship;
        this.activePower = null;
        this.inControl = ship.controllingPlayer.canControl;
    }

    private void Update()
    {
        if (ship == null) { return; }
        if (activePower != null)
        {
            // Tick subtracts the frame time and returns true once the remaining duration reaches
            // zero; FinishPower then subtracts the power's modifiers, and clearing activePower
            // keeps them from being subtracted twice.
            if (activePower.Tick(Time.deltaTime))
            {
                activePower.FinishPower();
                activePower = null;
            }
        }

        if (powerDisplay != null)
        {
            powerDisplay.UpdatePowerDisplay(activePower);
        }
    }

    #region update methods
    public void ChangeMoveRate()
    {
        // The pathfinder takes the change from normal speed (0 is neutral), while moveRate is neutral at 1.
        ship.pathfinder.SetVehicleModValue(moveRate - 1);

    }

    public void UpdateSight()
    {
        var sight = ship.GetComponent<SightHandler>();
        sight.RpcSetSightModifier(ship.stealthed, blinded);
    }

    public void UpdateWeapons()
    {
        // Weapons are looked up on every call, so child weapons present when a power starts or
        // ends all receive the current rates.
        var weapons = GetComponentsInChildren<WeaponComponent>();
        foreach (var weapon in weapons)
        {
            weapon.SetFireParameters(weaponCooldownRate, weaponSpeedRate, weaponDamageValue);
        }
    }

    public void UpdateShields()
    {
        var shields = GetComponentsInChildren<ShieldComponent>();
        foreach (var shield in shields)
        {
            // Shield strength is the base damageReduction plus the bonus from shield effects, e.g.
            // 0.2 + 0.3 gives 0.5.
            shield.SetShieldModifiers(damageReduction + shieldDamageReduction, shieldRechargeRate);
        }
    }

    public void UpdateStates()
    {
        ship.RpcSetCloaked();
    }
    #endregion

    #region power methods
    public PowerInstance GetActivePowerInstance()
    {
        return activePower;
    }

    /// <summary>
    /// A power with no required traits is open to every ship; otherwise holding any one of the
    /// listed traits is enough, not all of them.
    /// </summary>
    public bool CanUse(Power power)
    {
        if (power.requiredTraits.Count == 0) { return true; }

        for (int i = 0; i < power.requiredTraits.Count; i++)
        {
            if (ship.traits.Contains(power.requiredTraits[i])) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Server entry point: rejects negative or unknown indices, ships lacking a required trait, an
    /// invalid target point and too small an order pool. ValidInput reads the specialInput last set
    /// on the server, which ApplyPower sends through CmdSetInput before this command.
    /// </summary>
    [Command]
    public void CmdUsePower(int powerIndex)
    {
        if (powerIndex < 0) { return; }
        Power power = PowerConfig.instance.GetPower(powerIndex);
        if (power == null) { return; }
        if (!CanUse(power) || !ValidInput(power)) { return; }
        if (ship.controllingPlayer.orderPool < power.orderCost) { return; }
        RpcUsePower(powerIndex);
    }

    [Command]
    public void CmdSetInput(Vector3 input)
    {
        SetInput(input);
    }

    /// <summary>
    /// Z is zeroed so distances in Teleport and the sabotage checks are measured in the 2D play
    /// plane.
    /// </summary>
    public void SetInput(Vector3 input)
    {
        this.specialInput = input;
        specialInput.z = 0.0f;
    }

    /// <summary>
    /// Runs on every client and on a host, each deducting the cost from its own view of the order
    /// pool, which is why the pool is checked again here.
    /// </summary>
    [ClientRpc]
    public void RpcUsePower(int powerIndex)
    {
        Power power = PowerConfig.instance.GetPower(powerIndex);
        if (ship.controllingPlayer.orderPool < power.orderCost) { return; }

        if (activePower != null)
        {
            // Using the power already running only restarts its timer and charges the cost; its
            // modifiers are not added again, so they cannot stack.
            if (power.id == activePower.power.id)
            {
                activePower.RefreshDuration();
                ship.controllingPlayer.orderPool -= power.orderCost;
                return;
            }
            else
            {
                // A different power first ends the current one so its modifiers are subtracted
                // before new ones are added; this happens even when the new power is instant.
                activePower.FinishPower();
                activePower = null;
            }
        }

        if (power.instantEffect)
        {
            for (int i = 0; i < power.effects.Length; i++)
            {
                ResolveInstantEffect(power.effects[i]);
            }
        }
        else
        {
            // InitPower adds the modifiers and pushes them to the ship's components before the
            // display is refreshed.
            activePower = new PowerInstance(power, this);
            activePower.InitPower();
            powerDisplay.UpdatePowerDisplay(activePower);
        }

        ship.controllingPlayer.orderPool -= power.orderCost;
    }

    public void SetPowerDisplay(ActivePowerDisplay powerDisplay)
    {
        this.powerDisplay = powerDisplay;
    }
    #endregion

    #region effects
    /// <summary>
    /// Maps each instant effect type to its method; any other type, such as the modifier effects
    /// handled by PowerInstance, does nothing here.
    /// </summary>
    private void ResolveInstantEffect(PowerEffect effect)
    {
        if (effect.type == Power.Type.Teleport)
        {
            Teleport();
        }
        else if (effect.type == Power.Type.LayMine)
        {
            LayMines();
        }
        else if (effect.type == Power.Type.OffensiveTeleport)
        {
            OffensiveTeleport();
        }
        else if (effect.type == Power.Type.EMPPulse)
        {
            EmpPulse();
        }
        else if (effect.type == Power.Type.CrystalWeb)
        {
            Spiderweb();
        }
        else if (effect.type == Power.Type.Mitosis)
        {
            Mitosis();
        }
        else if (effect.type == Power.Type.AdrenalGlands)
        {
            AdrenalGlands();
        }
        else if (effect.type == Power.Type.HackingAttack)
        {
            HackingAttack();
        }
        else if (effect.type == Power.Type.SabotageTerrain)
        {
            SabotageTerrain();
        }
        else if (effect.type == Power.Type.CreateDustcloud)
        {
            CreateDustcloud();
        }
    }

    /// <summary>
    /// Moves the ship through the friendly warpgate nearest the chosen point, excluding the ship
    /// itself; only the server performs the jump.
    /// </summary>
    private void Teleport()
    {
        if (!isServer) { return; }
        // first go to neareast warpgate
        Ship targetGate = null;
        float lastDist = float.MaxValue;
        for (int i = 0; i < ship.controllingPlayer.fleet.ships.Count; i++)
        {
            if (ship.controllingPlayer.fleet.ships[i] == ship) { continue; }

            if (ship.controllingPlayer.fleet.ships[i].traits.Contains(Ship.Trait.Warpgate))
            {
                float dist = Vector3.Distance(specialInput, ship.controllingPlayer.fleet.ships[i].transform.position);
                if (dist < lastDist)
                {
                    targetGate = ship.controllingPlayer.fleet.ships[i];
                    lastDist = dist;
                }
            }
        }

        if (targetGate != null)
        {
            Vector3 direct = specialInput - targetGate.transform.position;
            direct.z = 0.0f;
            direct = direct.normalized;
            // Travel is capped by the warpgate range. Example: gate at (0,0), point (10,0), range
            // 6 lands the ship at (6,0); a point at (3,0) lands it exactly there.
            float travelDist = Mathf.Min(PowerConfig.instance.warpgateRange, lastDist);
            ship.CmdTeleport(targetGate.transform.position + direct * travelDist);
            ship.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderNone(ship));
        }
    }

    /// <summary>
    /// Targets the enemy ship closest to this ship, with no range limit.
    /// </summary>
    private void OffensiveTeleport()
    {
        if (!isServer) { return; }
        Ship target = null;
        float lastDist = float.MaxValue;

        var enemyShips = PlayerManager.instance.GetOpposingPlayer(ship.controllingPlayer).fleet.ships;
        for (int i = 0; i < enemyShips.Count; i++)
        {
            float dist = Vector3.Distance(ship.transform.position, enemyShips[i].transform.position);
            if (dist < lastDist)
            {
                target = enemyShips[i];
                lastDist = dist;
            }
        }

        if (target != null)
        {
            Vector3 direct = (target.transform.position - ship.transform.position).normalized;
            // Lands past the target on the side away from the ship, offset by the larger side of
            // this ship's collider bounds. Example: ship at (0,0), target at (10,0), bounds 2 by 1
            // gives (12,0).
            Vector3 bump = direct * Mathf.Max(ship.GetComponent<Collider2D>().bounds.size.x, ship.GetComponent<Collider2D>().bounds.size.y);
            ship.CmdTeleport(target.transform.position + bump);
            ship.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderNone(ship));
        }
    }

    private void LayMines()
    {
        if (!isServer) { return; }

        // Four mines are placed 1.5 units above, left, right and below the ship, belonging to its
        // faction.
        LayMine(ship.transform.position + Vector3.up * 1.5f);
        LayMine(ship.transform.position + Vector3.left * 1.5f);
        LayMine(ship.transform.position + Vector3.right * 1.5f);
        LayMine(ship.transform.position + Vector3.down * 1.5f);
    }

    private void LayMine(Vector3 position)
    {
        PoolManager.instance.SpawnProjectile(
            ShipConfig.instance.minePrefab,
            position,
            ShipConfig.instance.minePrefab.transform.rotation,
            ship.faction,
            null
        );
    }

    private void EmpPulse()
    {
        // Only the server affects shields; the pulse prefab below spawns on every instance because
        // this runs from RpcUsePower.
        if (isServer)
        {
            List<Ship> ships = ShipHelper.GetShipsInRange(ship.transform.position, PowerConfig.instance.empRange);
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].faction != ship.faction)
                {
                    ships[i].shield.SufferEmp();
                }
            }
        }

        PoolManager.instance.SpawnPrefab(PowerConfig.instance.empPulsePrefab, ship.transform.position, PowerConfig.instance.empPulsePrefab.transform.rotation);
    }

    private void Spiderweb()
    {
        if (isServer)
        {
            List<Ship> ships = ShipHelper.GetShipsInRange(ship.transform.position, PowerConfig.instance.spiderwebRange);
            // Enemy ships in range are slowed, and enemy strikecraft in range are destroyed
            // outright.
            Status.Type[] spiderweb = new Status.Type[] { Status.Type.Slow };
            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].faction != ship.faction)
                {
                    ships[i].ApplyStatuses(spiderweb);
                }
            }
            List<Strikecraft> strikecraft = ShipHelper.GetStrikecraftInRange(ship.transform.position, PowerConfig.instance.spiderwebRange);
            for (int i = 0; i < strikecraft.Count; i++)
            {
                if (strikecraft[i].faction != ship.faction)
                {
                    strikecraft[i].Die();
                }
            }
        }

        PoolManager.instance.SpawnPrefab(PowerConfig.instance.spiderPulsePrefab, ship.transform.position, PowerConfig.instance.spiderPulsePrefab.transform.rotation);
    }

    private void Mitosis()
    {
        if (isServer)
        {
            // One drone spawns at a random offset of 1 to 2 units on both axes, either up-right or
            // down-left with equal chance.
            Vector3 spawnPosition = ship.transform.position + new Vector3(Random.Range(1f, 2f), Random.Range(1f, 2f), 0.0f);
            Vector3 spawnPosition2 = ship.transform.position + new Vector3(Random.Range(-2f, -1f), Random.Range(-2f, -1f), 0.0f);
            ship.controllingPlayer.fleet.SpawnDrone(Random.value < 0.5f ? spawnPosition : spawnPosition2);
        }
    }

    private void AdrenalGlands()
    {
        if (isServer)
        {
            // Hastes every ship in the player's own fleet whose faction matches, with no range
            // limit.
            var allyShips = PlayerManager.instance.GetPlayer(ship.controllingPlayer.playerNum).fleet.ships;
            Status.Type[] adrenal = new Status.Type[] { Status.Type.Hasted };
            for (int i = 0; i < allyShips.Count; i++)
            {
                if (allyShips[i].faction == ship.faction)
                {
                    allyShips[i].ApplyStatuses(adrenal);
                }
            }
        }
    }

    private void HackingAttack()
    {
        if (isServer)
        {
            // Every enemy fleet ship is disrupted and blinded regardless of distance, while only
            // strikecraft within hackingRange are destroyed.
            var enemyShips = PlayerManager.instance.GetOpposingPlayer(ship.controllingPlayer).fleet.ships;
            Status.Type[] hack = new Status.Type[] { Status.Type.Disrupted, Status.Type.Blind };
            for (int i = 0; i < enemyShips.Count; i++)
            {
                enemyShips[i].ApplyStatuses(hack);
            }
            List<Strikecraft> strikecraft = ShipHelper.GetStrikecraftInRange(ship.transform.position, PowerConfig.instance.hackingRange);
            for (int i = 0; i < strikecraft.Count; i++)
            {
                if (strikecraft[i].faction != ship.faction)
                {
                    strikecraft[i].Die();
                }
            }
        }

        PoolManager.instance.SpawnPrefab(PowerConfig.instance.hackingAttackPrefab, ship.transform.position, PowerConfig.instance.hackingAttackPrefab.transform.rotation);

        // The warning event appears only on instances whose local player is not the one using the
        // power.
        if (PlayerManager.instance.controllingPlayer != ship.controllingPlayer)
        {
            GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(GameEvent.Type.Hacked, ship.transform.position, "Being Hacked...", null, null));
        }
    }

    private void SabotageTerrain()
    {
        if (isServer)
        {
            // Repeats the ValidInput checks on the server: the map object whose center is nearest
            // the chosen point must have bounds within sabotageForgiveness of that point and
            // within sabotageRange of the ship.
            List<GameObject> mapObjects = MapManager.instance.GetMapObjects();
            GameObject target = null;
            float lastDist = float.MaxValue;
            for (int i = 0; i < mapObjects.Count; i++)
            {
                if (mapObjects[i] != null)
                {
                    float dist = Vector3.Distance(mapObjects[i].transform.position, specialInput);
                    if (dist < lastDist)
                    {
                        target = mapObjects[i];
                        lastDist = dist;
                    }
                }
            }
            if (target == null) { return; }
            float distToTargetEdge = Vector3.Distance(ship.transform.position, target.GetComponentInChildren<Collider2D>().bounds.ClosestPoint(ship.transform.position));
            bool clickedOnTarget = Vector3.Distance(target.GetComponentInChildren<Collider2D>().bounds.ClosestPoint(specialInput), specialInput) < PowerConfig.instance.sabotageForgiveness;
            if (clickedOnTarget && distToTargetEdge < PowerConfig.instance.sabotageRange)
            {
                var bounds = target.GetComponentInChildren<Collider2D>().bounds;
                // The explosion covers the object's larger half-extent plus sabotageRadius;
                // extents of 3 by 2 with a radius of 1 give 4.
                float maxExtent = Mathf.Max(bounds.extents.x, bounds.extents.y);
                RpcSpawnSabotageExplosion(target.transform.position, maxExtent + PowerConfig.instance.sabotageRadius);
                MapManager.instance.DestroyTerrain(target);
            }
        }
    }

    private void CreateDustcloud()
    {
        if (isServer)
        {
            RpcSpawnDustcloud(ship.transform.position);
        }
    }

    [ClientRpc]
    private void RpcSpawnSabotageExplosion(Vector3 position, float radius)
    {
        // The explosion prefab spawns on every instance, but only the server initializes its
        // damage.
        GameObject explosion = PoolManager.instance.SpawnPrefab(ShipConfig.instance.hugeExplosionPrefab, position, Quaternion.identity);
        if (isServer)
        {
            explosion.GetComponent<Explosion>().Init(ship.faction, radius, PowerConfig.instance.sabotageDamage, PowerConfig.instance.sabotageDamage, position, true);
        }
    }

    [ClientRpc]
    private void RpcSpawnDustcloud(Vector3 position)
    {
        // Each instance creates its own cloud from the first dust terrain entry, made temporary
        // for dustCloudLength.
        GameObject dustCloud = GameObject.Instantiate(MapConfig.instance.terrainEntries[TerrainInfo.Type.Dust].entries[0], position, Quaternion.identity);
        dustCloud.GetComponent<DustCloud>().SetTemporary(PowerConfig.instance.dustCloudLength);
    }
    #endregion

    #region validation methods

    /// <summary>
    /// Checks certain inputs are valid on the client side
    /// </summary>
    public bool ValidInput(Power power)
    {
        // Only the sabotage power has a target rule; every other power accepts any input. Called
        // by PowerManager before sending the command and again by CmdUsePower on the server.
        if (power.id == "sabotage")
        {
            List<GameObject> mapObjects = MapManager.instance.GetMapObjects();
            GameObject target = null;
            float lastDist = float.MaxValue;
            for (int i = 0; i < mapObjects.Count; i++)
            {
                if (mapObjects[i] != null)
                {
                    float dist = Vector3.Distance(mapObjects[i].transform.position, specialInput);
                    if (dist < lastDist)
                    {
                        target = mapObjects[i];
                        lastDist = dist;
                    }
                }
            }
            if (target == null) { return false; }
            float distToTargetEdge = Vector3.Distance(ship.transform.position, target.GetComponentInChildren<Collider2D>().bounds.ClosestPoint(ship.transform.position));
            bool clickedOnTarget = Vector3.Distance(target.GetComponentInChildren<Collider2D>().bounds.ClosestPoint(specialInput), specialInput) < PowerConfig.instance.sabotageForgiveness;
            if (clickedOnTarget && distToTargetEdge < PowerConfig.instance.sabotageRange)
            {
                return true;
            }
            return false;
        }
        return true;
    }
    #endregion
}
