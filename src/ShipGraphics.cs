/*
 * Drives a ship's visuals: the normal and map-view sprite objects, engine trails in the faction
 * colour, warp particles, and alpha fading for stealth and line of sight. Init takes the ship and
 * colours and layers the sprites, picks a race sprite, hooks the map-view event, and starts a
 * watcher coroutine chosen by whether the local player controls the ship. Start adds a trail under
 * each tagged child; useWarpEffect is set only during Init, so Start polls warp particles only
 * when Init has already run. Fade coroutines share fadeValue, targetFadeValue and the fading flag,
 * and a running fade follows any later change of the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipGraphics : MonoBehaviour {

    public Sprite avatar;
    public Sprite[] factionSpecificSprites;

    public ShipSpriteInfo[] shipSpriteInfo;

    public GameObject normalObject;
    public GameObject mapObject;
    public GameObject warpEffectObject;
    public bool alwaysVisible;
    private Ship ship;
    /// <summary>
    /// True while a Fade coroutine runs; callers check it before starting another.
    /// </summary>
    private bool fading;

    /// <summary>
    /// Alpha currently applied to the child sprites; Fade moves it toward targetFadeValue.
    /// </summary>
    private float fadeValue = 1;
    private float targetFadeValue = 1;
    private List<GameObject> trails = new List<GameObject>();
    private List<GameObject> warpEffects = new List<GameObject>();
    /// <summary>
    /// Set when a warp effect object existed at setup; trails then spawn with hidden particles that
    /// WatchWarpEffect toggles.
    /// </summary>
    private bool useWarpEffect;

    /// <summary>
    /// Ships without a map object return early and skip the map-view hook, the teleport effect and
    /// the warp setup. The warp object is detached and destroyed, and only the flag is kept. The
    /// direct OnMapSwitch call applies the camera's current view mode without waiting for the next
    /// OnMapChange event.
    /// </summary>
    void SetupCallbacksAndTeleport()
    {
        if(mapObject == null)
        {
            return;
        }
        normalObject.AddComponent<DisableAllOnMapView>();
        CameraRig.OnMapChange += OnMapSwitch;
        if(warpEffectObject != null)
        {
            useWarpEffect = true;
            warpEffectObject.transform.parent = null;
            Destroy(warpEffectObject);
        }
        gameObject.AddComponent<TeleportEffect>().Init();
        if(CameraRig.instance != null)
        {
            OnMapSwitch(CameraRig.instance.inMapView);
        }
        ship = GetComponent<Ship>();
    }

    void Start()
    {
        if(useWarpEffect)
        {
            StartCoroutine(WatchWarpEffect());
        }
        mapObject.SetActive(true);
        ship = GetComponent<Ship>();
        // Only direct children of normalObject are checked for the Trail tag; deeper descendants
        // are not searched.
        for(int i = 0; i < normalObject.transform.childCount; i++)
        {
            if (normalObject.transform.GetChild(i).tag == "Trail")
            {
                AddTrail(normalObject.transform.GetChild(i), GetComponent<Ship>().shipClass);
            }
        }
    }
    
    void AddTrail(Transform target, Ship.Class shipClass)
    {
        // Classes ordered after Cruiser in Ship.Class get the large trail, and the rest get the
        // small one. The trail runs from the faction colour to a fully transparent blend of half
        // that colour and half white; e.g. red (1,0,0) ends at (1,0.5,0.5,0).
        GameObject trailPrefab = shipClass > Ship.Class.Cruiser ? ShipConfig.instance.largeTrailPrefab : ShipConfig.instance.smallTrailPrefab;
        GameObject newTrail = Instantiate(trailPrefab, target.transform.position, transform.rotation);
        newTrail.GetComponent<TrailRenderer>().startColor = FactionManager.instance.GetFactionColor(ship.faction);
        Color endColor = (FactionManager.instance.GetFactionColor(ship.faction) + Color.white) / 2;
        endColor.a = 0;
        newTrail.GetComponent<TrailRenderer>().endColor = endColor;
        if(useWarpEffect)
        {
            // Warp particles start hidden until WatchWarpEffect enables them; the system and its
            // first child both take the blended tint.
            GameObject warpEffect = newTrail.GetComponentInChildren<ParticleSystem>().gameObject;
            warpEffect.SetActive(false);
            warpEffect.GetComponent<ParticleSystem>().startColor = (FactionManager.instance.GetFactionColor(ship.faction) + Color.white) / 2;
            warpEffect.transform.GetChild(0).GetComponent<ParticleSystem>().startColor = (FactionManager.instance.GetFactionColor(ship.faction) + Color.white) / 2;
            warpEffects.Add(warpEffect);
        }
        // Parenting the trail to the tagged child makes it follow that engine point.
        newTrail.transform.parent = target;
        trails.Add(newTrail);
    }

    /// <summary>
    /// Every 0.2 s, shows warp particles only while the ship is moving and is either out of combat
    /// or under a combat override. Runs for the object's lifetime.
    /// </summary>
    IEnumerator WatchWarpEffect()
    {
        while(true)
        {
            yield return new WaitForSeconds(.2f);
            for (int i = 0; i < warpEffects.Count; i++)
            {
                warpEffects[i].SetActive((ship.pathfinder.outOfCombat || ship.powerHandler.overrideCombat) && ship.pathfinder.moving);
            }
        }
    }

    /// <summary>
    /// Removes this handler from the static OnMapChange event so the event no longer calls a
    /// destroyed component.
    /// </summary>
    void OnDestroy()
    {
        CameraRig.OnMapChange -= OnMapSwitch;
    }

    /// <summary>
    /// The map sprite takes the faction colour dimmed by dimmedAmount, with alpha forced to 1. A
    /// non-empty shipSpriteInfo chooses sprites by race through WatchForPlayerRace. Otherwise, when
    /// faction is above 0 and both sides share a race, factionSpecificSprites is indexed by
    /// faction.
    /// </summary>
    public void Init(Ship ship)
    {
        this.ship = ship;
        Color color = FactionManager.instance.GetFactionColor(GetComponentInParent<Ship>().faction);
        Color temp = color * ShipConfig.instance.dimmedAmount;
        temp.a = 1;
        mapObject.GetComponent<SpriteRenderer>().color = temp;
        SetupLayers();
        if(warpEffectObject != null)
        {
            warpEffectObject.GetComponent<SpriteRenderer>().color = color;
        }
        if (shipSpriteInfo.Length > 0)
        {
            StartCoroutine(WatchForPlayerRace());
        }
        else if (ship.controllingPlayer.faction > 0 && ship.controllingPlayer.fleet.raceId == PlayerManager.instance.GetOpposingPlayer(ship.controllingPlayer).fleet.raceId && factionSpecificSprites.Length > 1)
        {   
            normalObject.GetComponent<SpriteRenderer>().sprite = factionSpecificSprites[ship.faction];
        }
        // Lower class values get higher sorting orders and draw on top; e.g. a class value of 3
        // sorts at 7.
        normalObject.GetComponent<SpriteRenderer>().sortingOrder = 10 - ((int)(ship.shipClass));
        mapObject.GetComponent<SpriteRenderer>().sortingOrder = 10 - ((int)(ship.shipClass));
        SetupCallbacksAndTeleport();
        // Ships the local player controls get selection pulsing and stealth dimming only; all
        // other ships fade by sight state.
        if (ship.controllingPlayer == PlayerManager.instance.controllingPlayer)
        {
            StartCoroutine(WatchPersonalShipGraphics());
        }
        else
        {
            StartCoroutine(WatchEnemyShipGraphics());
        }
    }

    /// <summary>
    /// Reapplies race sprites every 0.1 s until the game is in progress, so race changes made
    /// before then are shown, and applies them once more after that.
    /// </summary>
    IEnumerator WatchForPlayerRace()
    {
        while (!GameStateManager.instance.gameInProgress)
        {
            AssignPlayerRaceGraphics();
            yield return new WaitForSeconds(.1f);
        }
        AssignPlayerRaceGraphics();
    }

    /// <summary>
    /// Skips a ship that has no controlling player yet; the fleet's raceId indexes shipSpriteInfo.
    /// </summary>
    private void AssignPlayerRaceGraphics()
    {
        if(ship.controllingPlayer == null)
        {
            return;
        }
        ShipSpriteInfo info = shipSpriteInfo[ship.controllingPlayer.fleet.raceId];
        // In a mirror match the second side gets the race set's alternate sprite so the two sides
        // look different.
        if (ship.controllingPlayer.faction > 0 && ship.controllingPlayer.fleet.raceId == PlayerManager.instance.GetOpposingPlayer(ship.controllingPlayer).fleet.raceId && info.sprites.Length > 1)
        {
            normalObject.GetComponent<SpriteRenderer>().sprite = info.sprites[1];
        }
        else
        {
            normalObject.GetComponent<SpriteRenderer>().sprite = info.sprites[0];
        }
    }

    /// <summary>
    /// alwaysVisible ships put both objects on the Terrain layer. Other ships keep normalObject's
    /// layer and move only the map object to the map-visible layer.
    /// </summary>
    void SetupLayers()
    {
        if (alwaysVisible)
        {
            normalObject.layer = LayerMask.NameToLayer("Terrain");
            mapObject.layer = LayerMask.NameToLayer("Terrain");
        }
        else
        {
            mapObject.layer = LayerMask.NameToLayer(LayerConfig.instance.mapVisibleLayerName);
        }
    }

    /// <summary>
    /// Own ships never fade out. The target is 0.6 when stealthed, or when cloaked while out of
    /// combat, and 1 otherwise; it is checked every 0.5 s.
    /// </summary>
    IEnumerator WatchPersonalShipGraphics()
    {
        mapObject.AddComponent<PulseOnShipSelected>();
        normalObject.AddComponent<PulseOnShipSelected>();
        while(true)
        {
            targetFadeValue = ((ship.stealthed || (ship.cloaked && ship.pathfinder.outOfCombat)) ? .6f : 1);
            if(!fading)
            {
                // The true argument includes inactive children, such as whichever object the
                // current view has hidden.
                StartCoroutine(Fade(GetComponentsInChildren<SpriteRenderer>(true)));
            }
            yield return new WaitForSeconds(.5f);
        }
    }

    IEnumerator WatchEnemyShipGraphics()
    {
        while (true)
        {
            HandleSwitchState(ship.sightState);
            yield return new WaitForSeconds(.5f);
        }
    }

    void OnMapSwitch(bool mapOn)
    {
        // Only alwaysVisible ships swap the normal and map objects here.
        if(alwaysVisible)
        {
            normalObject.SetActive(!mapOn);
            mapObject.SetActive(mapOn);
        }
    }

    public Bounds GetShipBounds()
    {
        return normalObject.GetComponent<SpriteRenderer>().bounds;
    }

    /// <summary>
    /// Both sprite objects are detached before DeathEffect is added, so they no longer follow this
    /// ship's transform. The shake is passed the ship class.
    /// </summary>
    public void ShowDeathAnimation()
    {
        normalObject.transform.parent = null;
        normalObject.AddComponent<DeathEffect>();
        mapObject.transform.parent = null;
        mapObject.AddComponent<DeathEffect>();
        CameraRig.instance.cameraShake.Shake(ship.shipClass);
        if(GetComponent<SightHandler>() != null)
        {
            GetComponent<SightHandler>().HandleDestruction();
        }
    }

    /// <summary>
    /// A visible or alwaysVisible ship fades to 0.5 when stealthed, or when cloaked out of combat,
    /// and to 1 otherwise. Anything else fades to 0, which hides trails at once and, when Fade
    /// finishes, disables the renderers.
    /// </summary>
    public void HandleSwitchState(SightInfo.State state)
    {
        if(state == SightInfo.State.InSight || alwaysVisible)
        {
            targetFadeValue = ((ship.stealthed || (ship.cloaked && ship.pathfinder.outOfCombat)) ? .5f : 1);
        }
        else
        {
            targetFadeValue = 0;
        }
        for(int i = 0; i < trails.Count; i++)
        {
            trails[i].SetActive(targetFadeValue != 0);
        }
        // A running Fade reads targetFadeValue every frame, so a new coroutine is needed only when
        // no fade is running and the target differs.
        if (!fading && targetFadeValue != fadeValue)
        {
            StartCoroutine(Fade(GetComponentsInChildren<SpriteRenderer>(true)));
        }
    }

    /// <summary>
    /// Each frame moves fadeValue a share of the remaining gap set by deltaTime × fadeSpeed, then
    /// snaps to the target once within 0.05. At 60 fps with fadeSpeed 1, each frame removes about
    /// 1/60 of the gap. The renderer list is taken when the fade starts.
    /// </summary>
    IEnumerator Fade(SpriteRenderer[] renderers)
    {
        fading = true;
        while(Mathf.Abs(fadeValue - targetFadeValue) > .05f)
        {
            fadeValue = Mathf.Lerp(fadeValue, targetFadeValue, Time.deltaTime * ShipConfig.instance.fadeSpeed);
            SetRendererAlphas(renderers, fadeValue);
            yield return null;
        }
        fadeValue = targetFadeValue;
        SetRendererAlphas(renderers, fadeValue);
        fading = false;
    }

    /// <summary>
    /// An alpha of exactly 0 disables the renderer; any other value enables it again.
    /// </summary>
    void SetRendererAlphas(SpriteRenderer[] renderers, float alpha)
    {
        for(int i = 0; i < renderers.Length; i++)
        {
            ColorHelper.ChangeAlpha(renderers[i], alpha);
            renderers[i].enabled = (alpha != 0);
        }
    }
}

[System.Serializable]
public class ShipSpriteInfo
{
    public Sprite[] sprites;
}
