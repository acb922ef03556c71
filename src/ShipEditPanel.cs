/*
 * Shows a ship's details panel: name and size class, description, special trait icons, command
 * ability, stat bars and weapon choices. SetupShip builds the Ship from a stored CustomShip, takes
 * rank from its experience and damage modifiers from the campaign or the controlling player, and
 * fades in an optional screen cover. SetupInGameShip fills the same widgets from a live ship, with
 * the modifiers it is given and rank 0. Both paths store the ship in a field that SetupPower
 * reads, so it must be set before that call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShipEditPanel : MonoBehaviour {

	/// <summary>
	/// Scales raw sight range to display units, e.g. 12 becomes 1200 against a bar maximum of 1800.
	/// </summary>
	public const float sightModifier = 100f;
	/// <summary>
	/// Scales speed for display and also serves as the speed bar's maximum, so a DetermineSpeed of
	/// 0.6 shows 300 of 500.
	/// </summary>
	public const float speedModifier = 500f;

	public GameObject grid;
	public Text shipName;
	public Text descriptionText;
    public Image shipIcon;
    public GameObject powerObject;
    public Text powerTitleText;
    public Image powerIcon;
    public Image shipTypeIcon;
    public Text powerDescription;
    public StatEntry healthStat;
    public StatEntry shieldStat;
    public StatEntry sightStat;
    public StatEntry speedStat;
    public StatEntry flakStat;

    public GameObject warpgate;
    public GameObject cloaking;
    public GameObject camoflauge;
    public GameObject sporeBomb;
    public GameObject spawned;
    public GameObject regeneration;
    public GameObject bubbleShield;
    public GameObject empImmunity;
    public GameObject scavenger;
    public GameObject holofield;
    public GameObject foodsource;
    public GameObject fabricator;


    public ShipWeaponChoicePanel weaponChoicePanel;
    public GameObject screenFade;

    public GameObject individualReturn;
    public GameObject fleetReturn;

	/// <summary>
	/// Indexed by the ship's size class number, so it needs one entry per class.
	/// </summary>
	public Vector2[] shipSizeClassImageSizes;

    private CustomShip customShip;
    private Ship ship;

    /// <summary>
    /// Set only by the entry overload; the CustomShip overload leaves the previous value in place.
    /// </summary>
    public CustomShipEntry current { get; private set;}

    public void SetupShip(CustomShipEntry newEntry) {
        current = newEntry;
        SetupShip(newEntry.customShip);
    }

	/// <summary>
	/// useIndividual picks which return button is shown; the entry overload leaves it false, which
	/// shows the fleet return.
	/// </summary>
	public void SetupShip(CustomShip customShip, bool useIndividual = false) {

        individualReturn.SetActive(useIndividual);
        fleetReturn.SetActive(!useIndividual);

		ship = customShip.GetShip();
		this.customShip = customShip;

		// Rank is passed only to the health and shield bars; the in-game path passes 0.
		int rank = RaceConfig.instance.DetermineRank(customShip.experience);
		DamageModifiers playerMods = GetPlayerDamageMods(customShip.raceId);

		gameObject.SetActive(true);

		//Show on screen
		shipName.text = ship.shipName + " - " + ship.GetSizeClass().ToString();
		SetDescription(ship);

		shipIcon.sprite = ship.shipGraphics.avatar;

		SetupPower(ship.power);
		//Setup stats
		healthStat.Init(ship.health, 5000, "Health", false, true, rank, playerMods.hullMod);
		// The ship must carry a ShieldComponent and a SightHandler, or these lines throw.
		shieldStat.Init(ship.GetComponent<ShieldComponent>().shieldHealth, 3500, "Shield", false, true, rank, playerMods.shieldMod);
		sightStat.Init(Mathf.Round(ship.GetComponent<SightHandler>().sightRange * sightModifier), 1800, "Sight Range", false, true);
		speedStat.Init(Mathf.Round(ShipConfig.instance.DetermineSpeed(ship.GetComponent<Ship>()) * speedModifier), speedModifier, "Speed", false, true);

		// Ships without point defense show 0 of 6.
		float numFlak = ship.GetComponent<ShipPointDefense>() != null ? ship.GetComponent<ShipPointDefense>().numberOfShots : 0;
		flakStat.Init(numFlak, 6, "Point Defense", false, true);

       weaponChoicePanel.SetupShip(customShip, playerMods);

        // A new FadeGraphicEffect is added on each call.
        if (screenFade != null) {
            screenFade.AddComponent<FadeGraphicEffect>().Init(0.5f, 0f, 0.1f);
        }

		shipIcon.GetComponent<RectTransform>().sizeDelta = shipSizeClassImageSizes[(int)ship.GetSizeClass()];

		//Show image
		shipTypeIcon.sprite = UIConfig.instance.shipClassIcons[(int)ship.shipClass];

        UiHelper.ResetVerticalGrid(grid);
	}

	/// <summary>
	/// In the campaign, modifiers come from the campaign race matching the custom ship's race id;
	/// otherwise they come from the controlling player, whatever the ship's race.
	/// </summary>
	private DamageModifiers GetPlayerDamageMods(int raceId)
	{
		if (CampaignMapManager.instance != null) {
			return CampaignMapManager.instance.GetCampaignRace((Race.Type)raceId).damageMods;
		}

		return PlayerManager.instance.controllingPlayer.GetDamageMod();
	}

	private void Swiped()
	{
		Debug.Log("Swiped");
	}

	private void SetDescription(Ship ship)
	{
		string newDescription = ship.shipDescription;
		// Literal _n markers in the description become line breaks.
		newDescription = newDescription.Replace("_n", "\n");
		descriptionText.text = newDescription;

        //Set up images
        SetupSpecialTraits(ship);
    }

    public void SetupInGameShip(Ship ship, DamageModifiers damageMods) {
        this.ship = ship;

        // A null ship is stored, and the panel is otherwise left as it was.
        if (ship == null) {
            return;
        }

        individualReturn.SetActive(true);
        fleetReturn.SetActive(false);

        gameObject.SetActive(true);

        //Show on screen
        shipName.text = ship.shipName + " - " + ship.GetSizeClass().ToString();
        SetDescription(ship);

        shipIcon.sprite = ship.shipGraphics.avatar;

        SetupPower(ship.power);
        //Setup stats
        healthStat.Init(ship.health, 5000, "Health", false, true, 0, damageMods.hullMod);
        shieldStat.Init(ship.GetComponent<ShieldComponent>().shieldHealth, 3500, "Shield", false, true, 0, damageMods.shieldMod);
        sightStat.Init(Mathf.Round(ship.GetComponent<SightHandler>().sightRange * sightModifier), 1800, "Sight Range", false, true);
        speedStat.Init(Mathf.Round(ShipConfig.instance.DetermineSpeed(ship.GetComponent<Ship>()) * speedModifier), speedModifier, "Speed", false, true);

        float numFlak = ship.GetComponent<ShipPointDefense>() != null ? ship.GetComponent<ShipPointDefense>().numberOfShots : 0;
        flakStat.Init(numFlak, 6, "Point Defense", false, true);

        // Passes the live ship rather than a CustomShip.
        weaponChoicePanel.SetupShip(ship, damageMods);
        

        shipIcon.GetComponent<RectTransform>().sizeDelta = shipSizeClassImageSizes[(int)ship.GetSizeClass()];

        //Show image
        shipTypeIcon.sprite = UIConfig.instance.shipClassIcons[(int)ship.shipClass];

        UiHelper.ResetVerticalGrid(grid);
    }

    private void SetupPower(Power power) {
        powerObject.SetActive(power != null);

        if (power != null) {
            // Reads the power through the ship field, which matches the argument because both
            // callers pass ship.power.
            powerIcon.sprite = ship.power.icon;
            powerDescription.text = ship.power.GetDescription();
            powerTitleText.text = "Command Ability\n" + ship.power.powerName;
        }
        
    }

    private void SetupSpecialTraits(Ship ship) {

        warpgate.SetActive(ship.traits.Contains(Ship.Trait.Warpgate));
        cloaking.SetActive(ship.traits.Contains(Ship.Trait.PermaStealth));
        camoflauge.SetActive(ship.traits.Contains(Ship.Trait.Camoflauge));
        sporeBomb.SetActive(ship.traits.Contains(Ship.Trait.SporeBomber));
        spawned.SetActive(ship.traits.Contains(Ship.Trait.Spawned));
        // Regeneration shows only with a ShipRegeneration component whose percent is above zero;
        // the bubble shield and fabricator icons show when their component is present.
        regeneration.SetActive(ship.GetComponent<ShipRegeneration>() != null && ship.GetComponent<ShipRegeneration>().healthRegenPercent > 0f);
        bubbleShield.SetActive(ship.GetComponent<BubbleShieldController>() != null);
        empImmunity.SetActive(ship.traits.Contains(Ship.Trait.EmpImmunity));
        scavenger.SetActive(ship.traits.Contains(Ship.Trait.Scavenger));
        holofield.SetActive(ship.traits.Contains(Ship.Trait.Holofield));
        foodsource.SetActive(ship.traits.Contains(Ship.Trait.FoodSource));
        fabricator.SetActive(ship.GetComponent<SalvageHandler>() != null);
    }
}
