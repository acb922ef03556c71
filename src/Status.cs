/*
 * Tracks one status effect's remaining duration and a one-second tick timer, both advanced by
 * CheckStatus with the elapsed time. CheckStatus sets finished once the duration runs out and
 * returns true when a tick is due; RefreshStatus restarts the duration without touching the tick
 * timer.
 */
using UnityEngine;

public class Status {
	public enum Type {
        Fire, Infected, Blind, Slow, Boarded, Marked, Disrupted, Hasted, Repairing, Focused, SuperFire
    }

    const float TICK_TIME = 1.0f;
	public Type type;
	public StatusData statusData;
	public float timeLeft;
	public float timeBeforeTick;
	public bool finished;

	public Status(StatusData statusData) {
		this.statusData = statusData;
		type = statusData.type;
		timeLeft = statusData.duration;
		timeBeforeTick = TICK_TIME;
	}

	public bool CheckStatus(float timePassed) {
		timeLeft -= timePassed;
		timeBeforeTick -= timePassed;
		if (timeLeft <= 0.0f) {
			finished = true;
		}
		if (timeBeforeTick <= 0.0f) {
			// Keeps the overshoot, so a timer at -0.2 leaves 0.8 until the next tick.
			timeBeforeTick = TICK_TIME + timeBeforeTick;
			return true;
		} else {
			return false;
		}
	}

	public void RefreshStatus() {
		timeLeft = statusData.duration;
	}

    public void UseDeathEffect(Ship ship) {
        if (statusData.type == Type.Infected) {
            Player player = PlayerManager.instance.GetOpposingPlayer(ship.controllingPlayer);
            player.fleet.SpawnDrone(ship.transform.position);
        }
    }
}
