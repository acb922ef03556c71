/*
 * Lets the Escape key press the most recently enabled BackButton: enabled buttons join a shared
 * static list and leave it on disable, and only the last entry reacts, sending a click to every
 * IPointerClickHandler under it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BackButton : MonoBehaviour{
	void OnEnable(){
		if (currentEscapeButton == null){
			currentEscapeButton = new List<BackButton>();
		}
		currentEscapeButton.Add(this);
	}
	void OnDisable(){
		currentEscapeButton.Remove(this);
	}
	void Update(){
		// The static flag allows one Escape click per frame; if a click disables its button, the
		// new last entry cannot also fire in that frame's Update.
		if (Input.GetKeyDown(KeyCode.Escape) && currentEscapeButton[currentEscapeButton.Count-1] == this && !usedThisFrame){
			usedThisFrame = true;
			IPointerClickHandler[] handlers = GetComponentsInChildren<IPointerClickHandler>();
			for (int i = 0; i < handlers.Length; i++){
				handlers[i].OnPointerClick(new PointerEventData(EventSystem.current));
			}
		}
	}
	void LateUpdate(){
		usedThisFrame = false;
	}
	public static List<BackButton> currentEscapeButton = null;
	public static bool usedThisFrame;
}
