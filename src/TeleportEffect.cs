/*
 * Adds a _2dxFX_Teleportation component to every child SpriteRenderer on Init and ramps their
 * Teleportation value from 1 down toward 0 over two seconds. Once the time is up, it removes them,
 * sets each renderer's material to ShipConfig.instance.spriteMaterial and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeleportEffect : MonoBehaviour
{
    private const float effectTime = 2f;

    private float timePassed;

    private List<_2dxFX_Teleportation> teleportEffects = new List<_2dxFX_Teleportation>();

    public void Init()
    {
        var childRenderers = this.GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in childRenderers)
        {
            var teleEffect = renderer.gameObject.AddComponent<_2dxFX_Teleportation>();
            teleEffect.Teleportation = 1f;

            teleportEffects.Add(teleEffect);
        }
    }

    void Update()
    {
        timePassed += Time.deltaTime;

        // Without Init the list is empty, and the component still removes itself after two
        // seconds.
        if (timePassed > effectTime)
        {
            foreach(var effect in teleportEffects)
            {
                GameObject.Destroy(effect);
                effect.gameObject.GetComponent<SpriteRenderer>().material = ShipConfig.instance.spriteMaterial;
            }

            GameObject.Destroy(this);
        }
        else
        {
            // Example: at 0.5 s progress is 0.25, so Teleportation is 0.75.
            float progress = (timePassed/effectTime);
            float teleportation = 1f - (1 * progress);

            foreach (var effect in teleportEffects)
            {
                effect.Teleportation = teleportation;
            }

        }
    }

}
