/*
 * Holds one notification's data: its kind, world position, text, icon, prefabs for a world effect
 * and an offscreen marker, and timing values. The constructor clones a configured template and
 * fills in the position, target and optional overrides for one occurrence.
 */
using System;
using UnityEngine;

[Serializable]
public class GameEvent {
	public enum Type {
		Capture,
		EnemyCapture,
		MothershipAttacked,
		PowerupUsed,
		LosePoint,
		EnemyCapturingYourPoint,
		TurretDestroyed,
        ShipDestroyed,
        ShipAdded,
        ScoreTreasure,
        LoseTreasure,
        Hacked,
        AiControlling
    }

	public Type type;
	public Vector3 worldPosition;
	public string text;
	public Sprite icon;
	public GameObject effectPrefab;
	public GameObject offscreenIndicatorPrefab;
	public float offscreenDisplayTime;
	public float delay;
	public float suppressionTime;

	public GameObject target;


	public GameEvent(GameEvent template, Vector3 position, string textToUse = "", Sprite iconToUse = null, GameObject target = null) {
		type = template.type;
		// Only an empty string keeps the template's text; a null argument is copied as null.
		text = textToUse == string.Empty ? template.text : textToUse;
		offscreenIndicatorPrefab = template.offscreenIndicatorPrefab;
		offscreenDisplayTime = template.offscreenDisplayTime;
		icon = iconToUse == null ? template.icon : iconToUse;
		delay = template.delay;
		suppressionTime = template.suppressionTime;
		effectPrefab = template.effectPrefab;
		this.target = target;
		worldPosition = position;
		
	}
}
