/*
 * Shows a node's special property at two levels of detail. MapNodeSpecialPopup displays an icon
 * and name, or hides itself when the property is empty. It remembers the property so that
 * ShowPanel can open MapNodeSpecialPanel with the full descriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapNodeSpecialPanel : MonoBehaviour
{
    public Text specialTitle;
    public Text description;
    public Text effectDescription;

    public void ShowSpecial(MapNodeSpecialProperty special)
    {
        gameObject.SetActive(true);
        specialTitle.text = special.displayName;
        description.text = special.description;
        effectDescription.text = special.effectDescription;
        effectDescription.color = special.displayColor;
    }
}

public class MapNodeSpecialPopup : MonoBehaviour
{
    public Image icon;
    public Text descriptionText;

    public MapNodeSpecialPanel panel;

    MapNodeSpecialProperty special;

    public void UpdateInfo(MapNode mapNode)
    {
        special = mapNode.specialProperty;

        if (special.empty)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            icon.sprite = special.displayIcon;
            icon.color = special.displayColor;
            descriptionText.text = special.displayName;
        }
    }

    /// <summary>
    /// Uses whatever UpdateInfo stored last, so it should be called after at least one refresh.
    /// </summary>
    public void ShowPanel()
    {
        panel.ShowSpecial(special);
    }
}
