/*
 * Drives a sprite energy bar from the parent capture zone's progress and tints it with the
 * capturing faction's colour.
 */
using UnityEngine;

public class CaptureZoneUI : MonoBehaviour
{
    CaptureZone zone;
    _2dxFX_EnergyBar energyBar;
    float lastPercent;
    private void OnEnable()
    {
        zone = GetComponentInParent<CaptureZone>();
        energyBar = GetComponent<_2dxFX_EnergyBar>();
        SetValues(true);
    }

    private void Update()
    {
        SetValues();
    }

    void SetValues(bool forceUpdate = false)
    {
        float percent = zone.currentControl / zone.amountToCapture;
        // Skips redraws unless progress moved more than 0.01 (one percent of the bar); the refresh
        // on enable is forced.
        if (Mathf.Abs(percent - lastPercent) > 0.01f || forceUpdate)
        {
            lastPercent = percent;
            energyBar.BarProgress = percent;
            GetComponent<SpriteRenderer>().color = FactionManager.instance.GetFactionColor(zone.capturingFaction);
        }
    }
}
