/*
 * Tracks one lasting power: the constructor starts the timer at the power's duration, InitPower
 * adds each effect value to the handler's modifier fields and FinishPower subtracts the same
 * values, each followed by pushing the fields to the ship's components.
 */
using UnityEngine;

public class PowerInstance
{
    public Power power { get; private set; }

    private float currentDuration;
    private PowerHandler handler;

    public PowerInstance (Power power, PowerHandler handler)
    {
        this.power = power;
        this.handler = handler;
        currentDuration = power.duration;
    }

    /// <summary>
    /// Returns true once the remaining time is zero or below, e.g. a 5 second power after 5 seconds
    /// of frames.
    /// </summary>
    public bool Tick (float tickAmount)
    {
        currentDuration -= tickAmount;
        return currentDuration <= 0.0f;
    }

    public void InitPower()
    {
        foreach (PowerEffect effect in power.effects)
        {
            UpdateValue(effect);
        }

        UpdatePowerHandler();
    }

    public void FinishPower()
    {
        foreach (PowerEffect effect in power.effects)
        {
            UpdateValue(effect, -1.0f);
        }

        UpdatePowerHandler();
    }

    public void RefreshDuration()
    {
        this.currentDuration = power.duration;
    }

    private void UpdatePowerHandler()
    {
        handler.UpdateStates();
        handler.UpdateWeapons();
        handler.ChangeMoveRate();
        handler.UpdateShields();
    }

    /// <summary>
    /// Direction 1 applies and -1 reverses, so moveRate 1.0 with a 0.5 effect becomes 1.5 and later
    /// returns to 1.0; the two booleans are set rather than added, and other effect types leave the
    /// handler unchanged.
    /// </summary>
    private void UpdateValue (PowerEffect effect, float direction = 1.0f)
    {
        switch (effect.type)
        {
            case Power.Type.MoveSpeed:
                handler.moveRate += effect.value * direction;
                break;
            case Power.Type.WeaponCooldown:
                handler.weaponCooldownRate += effect.value * direction;
                break;
            case Power.Type.WeaponDamage:
                handler.weaponDamageValue += effect.value * direction;
                break;
            case Power.Type.WeaponSpeed:
                handler.weaponSpeedRate += effect.value * direction;
                break;
            case Power.Type.ShieldDamageReduction:
                handler.shieldDamageReduction += effect.value * direction;
                break;
            case Power.Type.ShieldRechargeRate:
                handler.shieldRechargeRate += effect.value * direction;
                break;
            case Power.Type.StratMove:
                handler.overrideCombat = (direction == 1.0f);
                break;
            case Power.Type.StealthGenerator:
                handler.isCloaked = (direction == 1.0f);
                break;
            default:
                break;
        }
    }
}
