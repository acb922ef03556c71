/*
 * Shows one stat as a number and a fill bar, scaled by rank and an extra modifier, and marks
 * boosted values in green.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Just a simple entry showing a stat value.
/// </summary>
public class StatEntry : MonoBehaviour
{
    public Text statNameText;
    public Text statValueText;
    public Image stateValueBar;

    public void Init(float statValue, float maxValue, string statName, bool reverseStatFill = false, bool roundToInt = true, int rank = 0, float addModifier = 0f)
    {
        gameObject.SetActive(true);
        statNameText.text = statName;
        // The value is scaled by the rank bonus and by one plus the modifier: 100 with a bonus of
        // 1.1 and a modifier of 0.2 gives 100 * 1.1 * 1.2 = 132.
        var statVal = statValue * RaceConfig.instance.GetBonusFromRank(rank) * (1f + addModifier);
        if (roundToInt)
        {
            statValueText.text = Mathf.RoundToInt(statVal).ToString();
        }
        else
        {
            statValueText.text = statVal.ToString();
        }
        if (reverseStatFill)
        {
            // A reversed bar fills more as the value falls: 132 against a max of 200 fills 0.66
            // normally and 0.34 reversed, both clamped to 0..1.
            stateValueBar.fillAmount = Mathf.Clamp(1f - statVal / maxValue, 0f, 1f);
        }
        else
        {
            stateValueBar.fillAmount = Mathf.Clamp(statVal / maxValue, 0f, 1f);
        }
        // Green marks any rank above zero or any positive modifier; otherwise the value shows
        // white.
        if (rank > 0 || addModifier > 0f)
        {
            statValueText.color = Color.green;
        }
        else
        {
            statValueText.color = Color.white;
        }
    }
}
