/*
 * Fills one side of a conflict display (strength, damage, race icon and fleet grid) for a single
 * race, either before a battle from a fleet's cost or after it from a ConflictResult.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConflictInfoSidePanel : MonoBehaviour
{
    public Text strengthText;
    public Text damageText;
    public Image raceIcon;
    public CampaignFleetGrid fleetGrid;

    public void DisplayConflict(Race.Type race, CustomFleet customFleet)
    {
        // Before battle, the strength shown is the fleet's cost.
        strengthText.text = customFleet.cost.ToString();

        raceIcon.sprite = RaceConfig.instance.GetRace(race).icon;
        raceIcon.color = RaceConfig.instance.GetRaceColor(race);

        fleetGrid.ShowFleet(race, customFleet);
    }

    public void DisplayConflictResults(Race.Type race, ConflictResult conflictResult, bool isAttacker, bool isFirst = true)
    {
        CustomFleet fleet = isAttacker ? conflictResult.startingAttackerFleet : conflictResult.startingDefenderFleet;

        // Afterwards, the remaining strength is the starting fleet's size minus the damage taken;
        // for example, size 20 and damage 6 shows 14 with (6) beside it.
        float totalStrength = fleet.size;
        float damage = isAttacker ? conflictResult.attackerDamage : conflictResult.defenderDamage;

        damageText.text = "(" + damage.ToString() + ")";
        strengthText.text = (totalStrength - damage).ToString();

        raceIcon.sprite = RaceConfig.instance.GetRace(race).icon;
        raceIcon.color = RaceConfig.instance.GetRaceColor(race);

        // Experience comes from the opposing side's destroyed ships and goes to the grid only on
        // the first display; a refresh passes 0.
        if (isFirst)
        {
            int exp = isAttacker ? RaceConfig.instance.DetermineExperienceFromKills(conflictResult.defenderDestroyed) : RaceConfig.instance.DetermineExperienceFromKills(conflictResult.attackerDestroyed);
            fleetGrid.ShowFleet(race, fleet, isAttacker ? conflictResult.attackerDestroyed : conflictResult.defenderDestroyed, exp);
        }
        else
        {
            fleetGrid.ShowFleet(race, fleet, isAttacker ? conflictResult.attackerDestroyed : conflictResult.defenderDestroyed, 0);
        }
        
    }
}
