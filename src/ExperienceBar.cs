using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ship's experience: its rank and the progress toward the next rank, with any gain shown on a
/// second bar, or greyed out for a destroyed ship.
/// </summary>
public class ExperienceBar : MonoBehaviour
{
	public Image experienceFill;
	public Image gainedFill;
	public Text rankText;
	public Color normalColor = Color.white;
	public Color destroyedColor = Color.grey;

	public void ShowExperience(int experience, bool showRank)
	{
		experienceFill.color = normalColor;
		experienceFill.fillAmount = GetProgress(experience);
		if (gainedFill != null)
			gainedFill.fillAmount = 0f;
		ShowRank(experience, showRank);
	}

	/// <summary>
	/// The gain is not applied yet: the main bar shows the experience, the gained bar and the rank
	/// what it becomes. A gain that reaches a new rank fills the gained bar.
	/// </summary>
	public void ShowGainedExperience(int experience, int gained)
	{
		experienceFill.color = normalColor;
		experienceFill.fillAmount = GetProgress(experience);
		int total = experience + gained;
		if (gainedFill != null)
		{
			bool rankedUp = RaceConfig.instance.DetermineRank(total) > RaceConfig.instance.DetermineRank(experience);
			gainedFill.fillAmount = rankedUp ? 1f : GetProgress(total);
		}
		ShowRank(total, true);
	}

	public void ShowDestroyed(int experience)
	{
		experienceFill.color = destroyedColor;
		experienceFill.fillAmount = GetProgress(experience);
		if (gainedFill != null)
			gainedFill.fillAmount = 0f;
		ShowRank(experience, true);
	}

	void ShowRank(int experience, bool showRank)
	{
		if (rankText == null)
			return;
		rankText.gameObject.SetActive(showRank);
		rankText.text = RaceConfig.instance.DetermineRank(experience).ToString();
	}

	/// <summary>
	/// Fraction of the way from the current rank's threshold to the next; full at the top rank.
	/// </summary>
	float GetProgress(int experience)
	{
		int[] thresholds = RaceConfig.instance.rankExperience;
		int rank = RaceConfig.instance.DetermineRank(experience);
		if (thresholds == null || rank >= thresholds.Length)
			return 1f;
		int lower = rank == 0 ? 0 : thresholds[rank - 1];
		int upper = thresholds[rank];
		if (upper <= lower)
			return 1f;
		return Mathf.Clamp01((float)(experience - lower) / (upper - lower));
	}
}
