/*
 * Queues game events and shows them one at a time as alerts. AddEvent drops a repeat of the same
 * target and type while its suppression window runs; otherwise it enqueues the event and at once
 * spawns its world effect and offscreen marker. A coroutine started in Awake takes the head of the
 * queue, builds an alert unless the game has finished, and waits the event's delay. ClearQueue
 * runs when the game client ends; it drops queued events and suppression records and raises
 * OnClearQueue for live alerts.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class GameEventManager : MonoBehaviour {

	public static GameEventManager instance;

	public GameObject eventObjectParent;

	private List<GameEvent> eventQueue = new List<GameEvent>(); 
	private List<SuppressedEvent> suppressedEvents = new List<SuppressedEvent>(); 

	void Awake()
	{
		instance = this;
		StartCoroutine(ProcessQueue());
        GameStateManager.OnGameClientEnd += ClearQueue;
    }

    private void OnDestroy() {
        GameStateManager.OnGameClientEnd -= ClearQueue;
    }

	private IEnumerator ProcessQueue()
	{
		while (true) {
			if (eventQueue.Count > 0) {
				// Waits for the event's delay before the next event; a zero-delay event is dropped
				// unshown and the next one follows a frame later.
				yield return new WaitForSeconds(ProcessEvent(eventQueue[0]));
			}
			else {
				yield return null;
			}
		}
	}

	private float ProcessEvent(GameEvent gameEvent)
	{

		// Removed before the wait, so once the game has finished each queued event's delay is
		// still waited out, but no alert is shown.
		eventQueue.RemoveAt(0);
		if (gameEvent.delay > 0) {
			if (!GameStateManager.instance.gameFinished) {
				Vector2 offset = UIConfig.instance.gameEventAlertPrefab.GetComponent<RectTransform>().anchoredPosition;
				GameObject eventObject = Instantiate(UIConfig.instance.gameEventAlertPrefab);
				eventObject.transform.SetParent(eventObjectParent.transform, false);
				eventObject.GetComponent<GameEventAlert>().Init(gameEvent, offset);
			}
		}

		return gameEvent.delay;
	}

	public void AddEvent(GameEvent gameEvent)
	{
		if (CheckSuppress(gameEvent)) {
			return;
		}

		eventQueue.Add(gameEvent);

		// Effects play when the event is added, not when its alert reaches the front of the queue.
		if (gameEvent.effectPrefab != null) {
			if (gameEvent.effectPrefab.GetComponent<PoolAfterDelay>()) {
				PoolManager.instance.SpawnPrefab(gameEvent.effectPrefab, gameEvent.worldPosition, Quaternion.identity);
			}
			else {
				Debug.LogError(gameEvent.effectPrefab.name + " does not pool!");
				Instantiate(gameEvent.effectPrefab, gameEvent.worldPosition, Quaternion.identity);
			}
		}

		if (gameEvent.offscreenIndicatorPrefab != null && gameEvent.target != null && gameEvent.target.GetComponentInChildren<IOffScreenUser>() != null) {
			GameObject indicator = PoolManager.instance.SpawnPrefab(gameEvent.offscreenIndicatorPrefab, gameEvent.worldPosition, Quaternion.identity);
			indicator.GetComponentInChildren<OffscreenIndicator>().Init(gameEvent.target.GetComponentInChildren<IOffScreenUser>(), gameEvent.offscreenDisplayTime);
		}
	}

	private bool CheckSuppress(GameEvent gameEvent)
	{
		// A zero or negative window neither blocks this event nor records it to block later ones.
		if (gameEvent.suppressionTime <= 0f) {
			return false;
		}

		for (int i = 0; i < suppressedEvents.Count; i++) {
			if (suppressedEvents[i].target == gameEvent.target && gameEvent.type == suppressedEvents[i].type ) {
				return true;
			}
		}

		SuppressedEvent suppressed = new SuppressedEvent(gameEvent.target, gameEvent.type);
		StartCoroutine(ManageSuppressed(suppressed, gameEvent.suppressionTime));
		return false;
	}

	private IEnumerator ManageSuppressed(SuppressedEvent suppressed, float timeToWait)
	{
		suppressedEvents.Add(suppressed);
		yield return new WaitForSeconds(timeToWait);
		suppressedEvents.Remove(suppressed);
	}

	/// <summary>
	/// Starts as an empty delegate so that raising it with no subscribers does not throw.
	/// </summary>
	public static System.Action OnClearQueue = delegate {};

	public void ClearQueue()
	{
		eventQueue = new List<GameEvent>();
		suppressedEvents = new List<SuppressedEvent>();
		OnClearQueue();
	}


}

public class SuppressedEvent {

	public GameObject target;
	public GameEvent.Type type;

	public SuppressedEvent(GameObject target, GameEvent.Type type)
	{
		this.target = target;
		this.type = type;
	}

}
