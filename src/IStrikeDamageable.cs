/*
 * Contract for faction-owned objects that take one plain damage amount.
 */
using UnityEngine;

public interface IStrikeDamageable
{
    int GetFaction();
    void TakeDamage(float damage);
}
