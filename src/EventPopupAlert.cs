/*
 * One alert entry in the campaign's side list of event popups. Init stores the popup, its integer
 * values and two callbacks from the owning panel, sets up swipe-to-dismiss unless the popup must
 * remain until interaction, and builds the text. A click without a drag plays a sound, runs the
 * select callback and may mark the popup suppressed. RemoveAlert runs the remove callback, then
 * animates out: the visual is reparented to fade on its own while this object's layout height
 * shrinks to zero before it is destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class EventPopupAlert : MonoBehaviour, IPointerClickHandler
{
    public CampaignEventPopup popup;
    public Text popupText;
    public Text extraText;
    public Image popupIcon;
    public GameObject visualComponent;

    private System.Action<EventPopupAlert> selectCallback;
    private System.Action<EventPopupAlert> removeCallback;

    /// <summary>
    /// The meaning of each entry depends on the popup type: for ResearchFinished, [0] is a research
    /// index and [1] a ResearchPath.Type; for SystemLost only the count of entries is shown.
    /// </summary>
    public int[] values { get; private set; }

    public float timeToDisappear = 0.2f;

    private void OnEnable()
    {
        // Fades the alert in from 0.2 to 1 over 0.4 seconds each time it is enabled; expects a
        // TweenUiContinousOnEnable child to exist.
        GetComponentInChildren<TweenUiContinousOnEnable>().gameObject.AddComponent<FadeGraphicEffect>().Init(0.2f, 1f, 0.4f);
    }

    public void UpdateAlert()
    {
        
    }

    public void Init(CampaignEventPopup popup, int[] values, System.Action<EventPopupAlert> selectCallback, System.Action<EventPopupAlert> removeCallback)
    {
        this.selectCallback = selectCallback;
        this.removeCallback = removeCallback;
        this.values = values;
        this.popup = popup;

        // Popups that must remain until interaction get no swipe-to-dismiss.
        if (!popup.remainsUntilInteraction)
        {
            GetComponentInChildren<UiFollowMouse>().Init(RemoveAlertWithAudio);
        }
        

        UpdateAppearance();
    }

    private void UpdateAppearance()
    {
        popupText.text = popup.sidePopupText;
        popupIcon.sprite = popup.icon;

        DetermineExtraText();
    }

    private void DetermineExtraText()
    {
        switch (popup.type)
        {
            case CampaignEventPopup.Type.ResearchFinished:
                extraText.text = CampaignPlayerManager.instance.GetPlayerRace().research.GetEntry((ResearchPath.Type)values[1]).researchPath.researchNames[values[0]];
                break;
            case CampaignEventPopup.Type.BuildingsAvailable: 
                // The count is pluralised only above one, so 1 gives "1 System" and 3 gives "3
                // Systems".
                extraText.text = values[0] + (values[0] > 1 ? " Systems" : " System");
                break;
            case CampaignEventPopup.Type.BuildStructureUpgrade:
                extraText.text = values[0] + (values[0] > 1 ? " Systems" : " System");
                break;
            case CampaignEventPopup.Type.IncomeEarned:
                extraText.text = values[0] + " Credits";
                break;
            case CampaignEventPopup.Type.SystemLost:
                // Here the number of values, not their contents, is what gets shown.
                extraText.text = values.Length + (values.Length > 1 ? " Systems" : " System");
                break;
            case CampaignEventPopup.Type.EnemySpotted:
                if (values.Length == 0)
                {
                    extraText.text = string.Empty;
                }
                else
                {
                    extraText.text = values.Length + (values.Length > 1 ? " Systems" : " System");
                }
                
                break;
            default:
                extraText.text = string.Empty;
                break;
        }

        // Hides the extra line whenever no text was produced.
        extraText.gameObject.SetActive(extraText.text != string.Empty);
    }

    public void SelectAlert()
    {
        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderSelect);
        selectCallback(this);
        // Auto-suppressing popups are marked suppressed once acted on, so the panel's AddAlert
        // ignores them afterwards.
        if(popup.autoSuppressing)
        {
            popup.suppressed = true;
        }
    }

    public void RemoveAlert()
    {
        removeCallback(this);
        StartCoroutine(DetachAndShrink());
        if (popup.autoSuppressing)
        {
            popup.suppressed = true;
        }
    }

    public void RemoveAlertWithAudio()
    {
        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
        RemoveAlert();
    }

    private IEnumerator DetachAndShrink()
    {
        float timePassed = 0f;
        float startHeight = GetComponent<LayoutElement>().preferredHeight;
        Destroy(visualComponent.GetComponent<UiFollowMouse>());
        //move the visual to the main area so it doesn't shift around with layout organization
        visualComponent.transform.SetParent(GetComponentInParent<EventPopupAlertPanel>().transform, true);
        visualComponent.AddComponent<FadeGraphicEffect>().Init(1f, 0f, timeToDisappear);
        visualComponent.AddComponent<DestroyAfterDelay>().timeToLive = timeToDisappear;
        // Unscaled time keeps the shrink running while game time is paused or slowed; with 0.2
        // seconds, a height of 60 is about 30 after 0.1 seconds.
        while (timePassed < timeToDisappear)
        {
            timePassed += Time.unscaledDeltaTime;
           GetComponent<LayoutElement>().preferredHeight = Mathf.Lerp(startHeight, 0f, timePassed / timeToDisappear);
            yield return null;
        }

        Destroy(this.gameObject);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that ends a drag is ignored, so a swipe does not also select the alert.
        if(!eventData.dragging)
        {
            SelectAlert();
        }
    }
}
