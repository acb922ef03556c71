/*
 * Scene singleton holding the power list, ranges, tuning values and effect prefabs. Awake
 * publishes the instance and maps each power to its array index both ways, and GetIndex and
 * GetPower use those maps to turn powers into ints and back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerConfig : MonoBehaviour
{
    public static PowerConfig instance;

    public Power[] powers;

    public float empRange;

    public float spiderwebRange;

    public float adrenalGlandRange;

    public float salvageRange;
    public float salvageRatio;

    public float hackingRange;

    public float sabotageForgiveness;
    public float sabotageRadius;
    public float sabotageDamage;

    public float dustCloudLength;

    public float droneFleetAmount;

    public float warpgateRange;
    public float sabotageRange;

    Dictionary<Power, int> powerDict = new Dictionary<Power, int>();
    Dictionary<int, Power> powerIndDict = new Dictionary<int, Power>();

    public GameObject teleportEffectPrefab;
    public GameObject empPulsePrefab;
    public GameObject spiderPulsePrefab;
    public GameObject hackingAttackPrefab;

    private void Awake()
    {
        instance = this;

        // Dictionary.Add throws if the same Power asset appears twice in powers.
        for(int i = 0; i < powers.Length;i++)
        {
            powerDict.Add(powers[i], i);
            powerIndDict.Add(i, powers[i]);
        }
    }

    /// <summary>
    /// Returns -1 for a power not in the list, for example one created after Awake.
    /// </summary>
    public int GetIndex(Power power)
    {
        if (powerDict.ContainsKey(power))
            return powerDict[power];

        return -1;
    }

    public Power GetPower(int index)
    {
        if (powerIndDict.ContainsKey(index))
            return powerIndDict[index];

        return null;
    }

    /// <summary>
    /// The int overload of Random.Range excludes the upper bound, so any index from 0 to
    /// powers.Length - 1 can be chosen.
    /// </summary>
    public Power GetRandomPower()
    {
        return powers[Random.Range(0, powers.Length)];
    }
}
