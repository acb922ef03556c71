/*
 * Holds one ship's last reported sight state for a faction. A new state is accepted at once when
 * it is at or before the current one in enum order; any other state is accepted only after
 * UPDATE_TIME seconds. Each accepted update also resets the time Flush measures from.
 */
using UnityEngine;

public class SightInfo
{
    public enum State
    {
        InSight,
        Cloaked,
        Stealthed,
        InRadar,
        OutOfRange
    }

    const float UPDATE_TIME = .2f;

    public Ship target;
    public State state;
    public float lastUpdate;

    public SightInfo(Ship target, State state)
    {
        this.target = target;
        this.state = state;
        lastUpdate = Time.time;
    }

    public void AttemptUpdateState(State newState)
    {
        // Example: with state InRadar and lastUpdate 5.0, Cloaked arriving at 5.1 is accepted
        // because it comes earlier in the enum. OutOfRange arriving at 5.1 is ignored; it is
        // accepted only after 5.2.
        if (Time.time - lastUpdate > UPDATE_TIME || newState <= state)
        {
            state = newState;
            lastUpdate = Time.time;
        }
    }
}
