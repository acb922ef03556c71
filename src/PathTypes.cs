/*
 * Enumerates the three path kinds: OneWay, Return and Loop.
 */
using UnityEngine;

public enum PathTypes
{
    OneWay,
    Return,
    Loop
}
