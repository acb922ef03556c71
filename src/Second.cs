/*
 * Serializable ScriptableObject holding three integer fields: x, y and z.
 */
using UnityEngine;
using System;

[Serializable()]
public class Second : ScriptableObject
{
    public int x;
    public int y;
    public int z;
}
