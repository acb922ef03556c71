/*
 * Drives the power buttons for the local player. Clicking a button selects it, highlights the
 * fleet ships whose traits allow it and shows its description; applying it to a ship validates the
 * choice, sends the power through that ship's PowerHandler and clears the selection. The power
 * list and the two static events let other UI refresh when powers change or are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerManager : MonoBehaviour
{
    public static PowerManager instance;
    /// <summary>
    /// Both events start as empty delegates so Invoke works before anything subscribes.
    /// </summary>
    public static System.Action OnUpdatePowers = () =>
    {
        return;
    };
    public static System.Action<Power, Vector3> OnUsePower = (Power a, Vector3 b) =>
    {
        return;
    };

    public PowerButton current;
    public List<Power> currentPowers;
    public GameObject overlay;
    public Text explainationText;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        OnUpdatePowers.Invoke();
    }

    private void Update()
    {
        // Keeps the description visible while a button is selected or the mouse button is held, so
        // text shown by ShowPower stays up during a click.
        if(current == null && !Input.GetMouseButton(0))
        {
            explainationText.gameObject.SetActive(false);
        }
        else if(current != null)
        {
            explainationText.gameObject.SetActive(true);
            explainationText.text = current.power.description;
        }
    }

    public void ShowPower(Power power)
    {
        if (power != null)
        {
            explainationText.gameObject.SetActive(true);
            explainationText.text = power.description;
        }
    }

    public void UsePower(PowerButton powerButton)
    {
        // Clicking the selected button a second time cancels the selection.
        if (powerButton == current)
        {
            HandleDuplicate(powerButton);
            return;
        }

        HandleSelection(powerButton);
    }

    private void HandleDuplicate(PowerButton powerButton)
    {
        if (powerButton == null) { return; }

        current.Deselect();
        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
        current = null;
        overlay.SetActive(false);
    }

    public void ClosePanel()
    {
        if (current != null)
        {
            current.Deselect();
            current = null;
            overlay.SetActive(false);
        }
    }

    private void HandleSelection(PowerButton powerButton)
    {
        if (current != null)
        {
            current.Deselect();
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
        }
        current = powerButton;
        // A power the local player cannot use is cancelled at once and leaves nothing selected.
        if (current != null && CanUsePower(current.power))
        {
            current.Select();
            overlay.SetActive(true);
            StartCoroutine(ShowPossible(current));
            return;
        }
        else
        {
            current = null;
            overlay.SetActive(false);
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
        }
    }

    public void ApplyPower(PowerHandler powerHandler)
    {
        if(current != null && powerHandler != null && powerHandler.inControl && CanUsePower(current.power) && powerHandler.ValidInput(current.power))
        {
            OnUsePower.Invoke(current.power, powerHandler.transform.position);
            // The server receives the power's index in PowerConfig rather than the object itself.
            powerHandler.CmdUsePower(PowerConfig.instance.GetIndex(current.power));
            VocalManager.instance.PlayVocals(current.power.vocalLine);
        }
        else
        {
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
        }

        // The selection is cleared whether the power was sent or refused.
        if(current != null)
        {
            current.Deselect();
        }
        current = null;
        overlay.SetActive(false);
    }

    public void ApplyPower(PowerHandler handler, Vector3 targetPos)
    {
        // Sets the target on the server and locally, so ValidInput here and in CmdUsePower both
        // see it.
        handler.CmdSetInput(targetPos);
        handler.SetInput(targetPos);
        ApplyPower(handler);
    }

    private bool CanUsePower(Power power)
    {
        return PlayerManager.instance.controllingPlayer.CheckCanUsePower(power);
    }

    public void AddPower(Power power)
    {
        if (power == null) { return; }
        // Duplicates are ignored, and listeners are notified only when the list actually changes.
        if (!currentPowers.Contains(power))
        {
            currentPowers.Add(power);
            OnUpdatePowers.Invoke();
        }
    }

    public void RemovePower(Power power)
    {
        if (power == null) { return; }
        if (currentPowers.Contains(power))
        {
            currentPowers.Remove(power);
            OnUpdatePowers.Invoke();
        }
    }

    private IEnumerator ShowPossible(PowerButton currentSelection)
    {
        List<SelectionHandler> handlers = new List<SelectionHandler>();
        foreach (Ship ship in PlayerManager.instance.controllingPlayer.fleet.ships)
        {
            if (ship.GetComponent<SelectionHandler>() != null)
            {
                handlers.Add(ship.GetComponent<SelectionHandler>());
            }
        }
        foreach (SelectionHandler handler in handlers)
        {
            handler.SetShowPowerSelect(handler.GetComponent<PowerHandler>().CanUse(current.power));
        }
        // Waits until another button is selected or the selection is cleared; highlights are
        // removed only when nothing is selected, since a newly selected button's own coroutine
        // sets them. Null checks cover ships destroyed while waiting.
        while(currentSelection != null && currentSelection == current)
        {
            yield return null;
        }
        if (current == null || currentSelection == current)
        {
            foreach (SelectionHandler handler in handlers)
            {
                if (handler != null)
                {
                    handler.SetShowPowerSelect(false);
                }
            }
        }
    }

    internal void ClearPowers()
    {
        currentPowers.Clear();
        OnUpdatePowers.Invoke();
    }
}
