/*
 * Shows a range indicator on each of a player's ships that has the Warpgate trait. Init plays a UI
 * sound and starts a coroutine that, once per second, rebuilds the list of such ships and matches
 * indicators to it by index. It creates or destroys indicators so the counts agree and points each
 * one at its ship through FollowTransform. All indicators are destroyed with this component.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ShowWarpGateTargets : MonoBehaviour {

    Player player;

    List<Ship> ships = new List<Ship>();

    List<GameObject> indicators = new List<GameObject>();

   
    public void Init(Player player)
    {
        this.player = player;
        SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderSelect);
        StartCoroutine(ShowAvailable());
    }
   
    void OnDestroy()
    {
        for (int i = 0; i < indicators.Count; i++) {
            Destroy(indicators[i]);
        }
    }

    IEnumerator ShowAvailable()
    {
        while (true) {
            UpdateShips();
            AttachIndicators();
            yield return new WaitForSeconds(1);
        }
    }

    void UpdateShips()
    {
        ships.Clear();

        for (int i = 0; i < player.fleet.ships.Count; i++) {
            if (player.fleet.ships[i].traits.Contains(Ship.Trait.Warpgate)) {
                ships.Add(player.fleet.ships[i]);
            }
        }
    }

    void AttachIndicators()
    {
        // Surplus indicators are removed from the end, so the remaining indicators keep their
        // index and are only retargeted when the ship list changes.
        while (indicators.Count > ships.Count) {
            Destroy(indicators[indicators.Count - 1]);
            indicators.RemoveAt(indicators.Count - 1);
        }

        for (int i = 0; i < ships.Count; i++) {
            GameObject indicator;
            if (indicators.Count <= i) {
                indicator = GetNewIndicator();
                indicators.Add(indicator);
            } else {
                indicator = indicators[i];
            }

            indicator.GetComponent<FollowTransform>().Init(ships[i].transform);
        }
    }

    GameObject GetNewIndicator()
    {
        GameObject indicator = Instantiate(UIConfig.instance.warpgateTeleportIndicatorPrefab);

        // The scale is twice warpgateRange; for example, a range of 3 gives a uniform scale of 6.
        indicator.transform.localScale = Vector3.one * PowerConfig.instance.warpgateRange * 2;

        return indicator;
    }
}
