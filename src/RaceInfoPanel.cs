/*
 * Fills a race info panel with the race's icon tinted in its color, its two descriptions, and the
 * name, icon and text of its first two racial powers.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceInfoPanel : MonoBehaviour {

	public Text descriptionText;
	public Text playDescriptionText;
	public Image ability1Image;
    public Image ability2Image;
    public Text ability1Text;
    public Text ability2Text;
    public Text ability1Title;
    public Text ability2Title;
	public Image raceIcon;

	public void UpdateRace(Race race)
	{
		raceIcon.sprite = race.icon;
		raceIcon.color = race.color;
        descriptionText.text = race.description;
        playDescriptionText.text = race.playDescription;
		// The race needs at least two racial powers; any beyond the second are not shown.
		ApplyPowerInfo(race.racialPowers[0], ability1Image, ability1Text, ability1Title);
		ApplyPowerInfo(race.racialPowers[1], ability2Image, ability2Text, ability2Title);
	}

	private void ApplyPowerInfo(Power power, Image image, Text description, Text title)
	{
		image.sprite = power.icon;
		description.text = power.description;
        title.text = power.powerName;
	}
}
