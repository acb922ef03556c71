using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for showing the fire arc display above a target's health bar.
/// </summary>
public class FireArcAndRangeDisplay : MonoBehaviour
{
    public float maxRange;
    public Image fireArcImage;
    public Text degreeText;
    public Sprite[] fireArcSprites;

    public void Init(WeaponComponent weapon, Color color)
    {
        // Arcs are shown in buckets, for example 50 degrees uses sprite 3, the one for up to 60.
        fireArcImage.sprite = fireArcSprites[ChooseFireArc(weapon.fireArc)];
        degreeText.text = weapon.fireArc.ToString() + " degrees";
        fireArcImage.color = color;
    }

    public void Init(CarrierBayHandler bay, Color color)
    {
        // Carrier bays are drawn with a full circle: 360 is above every bucket, so it gets the
        // last, widest sprite.
        fireArcImage.sprite = fireArcSprites[ChooseFireArc(360f)];
        degreeText.text = "360 degrees";
        fireArcImage.color = color;
    }

    private int ChooseFireArc(float fireArc)
    {
        if (fireArc <= 15f)
            return 0;
        if (fireArc <= 30f)
            return 1;
        if (fireArc <= 45f)
            return 2;
        if (fireArc <= 60f)
            return 3;
        if (fireArc <= 90f)
            return 4;
        if (fireArc <= 180f)
            return 5;

        //fallback
        return fireArcSprites.Length - 1;
    }
}
