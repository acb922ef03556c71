/*
 * Lets the player step the campaign AI difficulty and the battle AI difficulty up or down. Both
 * values are stored on CampaignPlayerManager, and each is clamped to between 0 and its option
 * count minus one. The labels refresh after every change. ConfirmChanges writes the whole current
 * campaign state to the active save slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CampaignAiPanel : MonoBehaviour {

    public Text campaignDifficultyText;
    public Text battleDifficultyText;
    public int numCampaignOptions;
    public int numBattleOptions;

    void Start() {
        UpdateAppearance();
    }

    void UpdateAppearance() {
        // The stored campaign level is used directly as an index into aiDifficultyName.
        campaignDifficultyText.text = CampaignAiConfig.instance.aiDifficultyName[CampaignPlayerManager.instance.aiCampaignDifficulty];
        battleDifficultyText.text = AiDifficulty.GetGameDifficultyText(CampaignPlayerManager.instance.aiDifficulty);
    }

    public void ChangeCampaignDifficulty(int direction) {
        // The value is clamped after the step. With numCampaignOptions 4 and a current value of 3,
        // a step of +1 gives 4, which is clamped back to 3.
        CampaignPlayerManager.instance.aiCampaignDifficulty += direction;
        if (CampaignPlayerManager.instance.aiCampaignDifficulty < 0) {
            CampaignPlayerManager.instance.aiCampaignDifficulty = 0;
        } else if (CampaignPlayerManager.instance.aiCampaignDifficulty >= numCampaignOptions) {
            CampaignPlayerManager.instance.aiCampaignDifficulty = numCampaignOptions - 1;
        }
        UpdateAppearance();
    }

    public void ChangeBattle(int direction) {
        CampaignPlayerManager.instance.aiDifficulty += direction;
        if (CampaignPlayerManager.instance.aiDifficulty < 0) {
            CampaignPlayerManager.instance.aiDifficulty = 0;
        } else if (CampaignPlayerManager.instance.aiDifficulty >= numBattleOptions) {
            CampaignPlayerManager.instance.aiDifficulty = numBattleOptions - 1;
        }
        UpdateAppearance();
    }

    public void ConfirmChanges() {
        CampaignSaveHandler.Save(new CampaignSaveData(CampaignMapManager.instance), CampaignMapManager.instance.saveSlot);
    }
}
