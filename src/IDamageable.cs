/*
 * Contract for objects that take hull and shield damage, heal, receive statuses and forced
 * movement, and report faction and size class.
 */
using UnityEngine;

public interface IDamageable
{
    void TakeDamage(float hullDamage, float shieldDamage, GameObject source, Vector3 location, bool extraEffective = false);
    void ChangeHealthFromStatus(float hullChange, float shieldChange, Status.Type type);
    void HealDamage(float health);
    int GetFaction();
    Weapon.SizeClass GetSizeClass();
    void ApplyStatuses(Status.Type[] statuses);
    void ApplyMovement(Vector3 relativePoint, float distance);
}
