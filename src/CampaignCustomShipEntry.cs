/*
 * Draws one ship tile. The icon is the ship's map sprite tinted with the race colour. The tile
 * shows either the destroyed marker with a destroyed experience bar, or the experience bar,
 * animated as a gain when an amount is passed. Clicking the tile opens the ship in the ship
 * display panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class CampaignCustomShipEntry : MonoBehaviour, IPointerClickHandler {
    public Image shipIcon;
    public ExperienceBar experienceBar;
    public GameObject destroyedIcon;

    CustomShip customShip;

    public void Init(CustomShip customShip, Race.Type race, bool destroyed, int experienceAddedToShow = -1) {
        this.customShip = customShip;
        shipIcon.sprite = customShip.GetShip().shipGraphics.mapObject.GetComponent<SpriteRenderer>().sprite;
        shipIcon.color = RaceConfig.instance.GetRaceColor(race);

        destroyedIcon.SetActive(destroyed);
        // For Drudge ships, the destroyed marker is set to plain white instead of its prefab
        // colour.
        if (race == Race.Type.Drudge) {
            destroyedIcon.GetComponent<Image>().color = Color.white;
        }

        if (!destroyed) {
            ShowExperience(experienceAddedToShow);
        } else {
            experienceBar.ShowDestroyed(customShip.experience);
        }
    }

    void ShowExperience(int experienceAddedToShow) {
        // -1 is the marker for "no gain to show", so the bar shows only the current experience.
        if (experienceAddedToShow == -1) {
            experienceBar.ShowExperience(customShip.experience, true);
        } else {
            experienceBar.ShowGainedExperience(customShip.experience, experienceAddedToShow);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        CampaignUIManager.instance.shipDisplayPanel.SetupShip(customShip);
    }
}
