/*
 * Contract for anything reporting the faction number it belongs to.
 */
using UnityEngine;

public interface IFactionMember
{
    int GetFaction();
}
