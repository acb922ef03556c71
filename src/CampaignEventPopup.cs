/*
 * Serializable data for one campaign event popup: which event it is, its suppressed, used and
 * auto-suppressing flags, its icon and its side-popup and panel text. It also records whether the
 * popup stays until the player interacts and whether it stays after a click.
 */
using System;
using UnityEngine;

[Serializable]
public class CampaignEventPopup{

    public enum Type {
        ResearchAvailable,
        SelectHomeworld,
        ConstructFleet,
        FleetDamaged,
        BuildStructure,
        BuildStructureUpgrade,
        ResearchScreenOpened,
        CruiserUnlocked,
        CapitalUnlocked,
        /// <summary>
        /// Explicit values pin the numbers: CapitalUnlocked is 8, this member is 10, and
        /// ConqueredSystem is 16, so no member has 9 or 15. Unity serializes enums as integers, so
        /// renumbering members would change the meaning of saved values.
        /// </summary>
        FleetAvailableForMove = 10,
        AllActionsFinished,
        IncomeEarned,
        ResearchFinished,
        SystemLost,
        ConqueredSystem = 16,
        PirateBase,
        EmptySystem,
        AsteroidSystem,
        NebulaSystem,
        PlanetarySystem,
        BlackholeSystem,
        MineStructure,
        FortressStructure,
        ResearchStructure,
        ColonyStructure,
        BuildingsAvailable,
        BuildingScreen,
        UpgradeResearchUnlocked,
        EnemySpotted,
        BuildFleetScreen,
    }

    public Type type;

    public bool suppressed;
    public bool used;
    public bool autoSuppressing;
    public Sprite icon;

    public string sidePopupText;
    public string panelPopupText;
    public bool remainsUntilInteraction;
    public bool staysAfterClick;
}
