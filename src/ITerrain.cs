/*
 * Contract for terrain: radius, random rotation and handling its destruction.
 */
using UnityEngine;

public interface ITerrain
{
    float GetRadius();
    float GetRandomRotation();
    void HandleDestruction();
}
