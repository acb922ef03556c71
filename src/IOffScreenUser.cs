/*
 * Contract supplying the sprite, position and show flag for off-screen indicators.
 */
using UnityEngine;

public interface IOffScreenUser
{
    Sprite GetSprite();
    bool ShowIndicator();
    Vector3 GetTargetPosition();
    GameObject GetGameObject();
}
