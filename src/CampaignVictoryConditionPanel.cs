/*
 * Fills in the campaign victory-condition panel each time it is enabled, comparing the player's
 * progress with the win thresholds held by the victory manager. It counts the map nodes the player
 * race owns whose terrain is not Empty, and the homeworlds among them. It then shows homeworlds
 * owned against homeworlds needed, and the owned share of scoring nodes against the required
 * share, both as rounded percentages.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignVictoryConditionPanel : MonoBehaviour 
{
    public Text homeworldOwnedText;
    public Text homeworldNeededText;

    public Text systemOwnedText;
    public Text systemNeededText;

    private void OnEnable()
    {
        // Kept as a float so the division below gives a fraction rather than an integer quotient;
        // for example, 6 of 24 scoring nodes gives 6/24*100 = 25%.
        float totalScoringSystems = 0;
        int totalHomeworldsControlled = 0;
        for (int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
        {
            if (CampaignMapManager.instance.mapNodes[i].owner == CampaignPlayerManager.instance.playerRace)
            {
                if (CampaignMapManager.instance.mapNodes[i].terrain != MapNode.TerrainType.Empty)
                {
                    totalScoringSystems++;
                    if (CampaignMapManager.instance.mapNodes[i].type == MapNode.Type.Homeworld)
                    {
                        totalHomeworldsControlled++;
                    }
                }
            }
        }

        homeworldOwnedText.text = totalHomeworldsControlled.ToString();
        homeworldNeededText.text = CampaignVictoryManager.instance.numHomeworldsControlledToWin.ToString();

        systemOwnedText.text = (Mathf.Round(totalScoringSystems/CampaignMapManager.instance.scoringNodes * 100)).ToString() + "%";
        // percentMapControlled is read as a 0 to 1 fraction, so 0.6 shows as 60%.
        systemNeededText.text = (Mathf.Round(CampaignVictoryManager.instance.percentMapControlled * 100)).ToString() + "%";
    }

}
