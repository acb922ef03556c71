/*
 * Confirmation popup that names the save slot about to be deleted and forwards the confirmed
 * delete to that slot's button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignConfirmDeletePanel : MonoBehaviour
{
    public Text deleteText;

    public LoadCampaignButton currentSlot;

    public void Init(LoadCampaignButton saveSlot)
    {
        gameObject.SetActive(true);
        currentSlot = saveSlot;
        // Slot indices are shown one-based, so index 0 reads "Delete Slot 1?".
        deleteText.text = "Delete Slot " + (currentSlot.saveSlot + 1) + "?";
    }

    public void Delete()
    {
        currentSlot.DeleteSave();
    }
}
