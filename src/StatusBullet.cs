/*
 * On touching an enemy IDamageable, applies statusesToApply without calling the base collision
 * handling, then cleans up; fired blocks any repeat hit.
 */
using UnityEngine;

public class StatusBullet : Bullet {

    public Status.Type[] statusesToApply;

	protected override void HandleCollision(Collider2D col)
    {
        if (fired || exploded)
        {
            return;
        }
        IDamageable target = col.GetComponentInChildren<IDamageable>();
        if (target != null && target.GetFaction() != faction)
        {
            target.ApplyStatuses(statusesToApply);
            Cleanup();
            fired = true;
        }
    }
}
