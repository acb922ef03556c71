/*
 * A save-slot button on the load screen. On enable it records the panel's resting position. If the
 * slot has a save, it shows the faction, turn and map control and arms swipe-to-delete; an empty
 * slot shows the open state with swiping removed. A click on a used slot (not during a drag) sets
 * the current slot and calls LoadCampaign with true; an empty slot calls it with false. A swipe
 * hands this button to the confirm panel, and DeleteSave clears the slot and resets the panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoadCampaignButton : MonoBehaviour, IPointerClickHandler 
{
    public int saveSlot;
    public Image factionIcon;
    public Text factionText;
    public Text turnText;
    public Text controlText;
    public GameObject usedPanel;
    public GameObject openPanel;
    public GameObject panel;
    public CampaignConfirmDeletePanel deletePanel;
    private Vector2 startPos;

    private void OnEnable()
    {
        // Stored so DeleteSave can put a swiped-aside panel back.
        startPos = panel.GetComponent<RectTransform>().anchoredPosition;

        if (CampaignSaveHandler.HasSave(saveSlot))
        {
            LoadSave();
            usedPanel.SetActive(true);
            openPanel.SetActive(false);
            GetComponentInChildren<UiFollowMouse>().Init(AttemptDeleteSave);
        }
        else
        {
            usedPanel.SetActive(false);
            openPanel.SetActive(true);

            Destroy(GetComponentInChildren<UiFollowMouse>());
        }
    }

    public void DeleteSave()
    {
        // The save is removed from disk first, so the enable logic rerun below finds the slot empty.
        CampaignSaveHandler.DeleteSave(saveSlot);

        usedPanel.SetActive(false);
        openPanel.SetActive(true);
        // Moves the panel from its swiped position back to where it rested when enabled.
        panel.GetComponent<RectTransform>().anchoredPosition = startPos;

        Destroy(GetComponentInChildren<UiFollowMouse>());
        panel.SetActive(false);
        panel.SetActive(true);

        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
    }

    public void AttemptDeleteSave()
    {
        deletePanel.Init(this);
    }

    private void LoadSave()
    {
        CampaignSaveData save = CampaignSaveHandler.Load(saveSlot);

        // raceId is used directly as an index into the races list.
        Race race = RaceConfig.instance.races[save.raceId];

        factionIcon.sprite = race.icon;
        factionIcon.color = race.color;

        turnText.text = save.turnNumber.ToString();
        // Rounded up, so 12.1% control shows as 13%.
        controlText.text = Mathf.CeilToInt(save.GetPercentMapControlled() * 100f).ToString() + "%";
        factionText.text = race.raceName;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(usedPanel.activeInHierarchy)
        {
            if(!eventData.dragging)
            {
                SceneStateManager.currentSaveSlot = saveSlot;
                SoundConfig.instance.PlayUiSound(SoundConfig.Type.SwitchPanels);
                SceneStateManager.instance.LoadCampaign(true);
            }
        }
        else
        {
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.SwitchPanels);
            SceneStateManager.currentSaveSlot = saveSlot;
            SceneStateManager.instance.LoadCampaign(false);
        }
    }
}
