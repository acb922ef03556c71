/*
 * On-screen alert for one queued event, placed and faded by the base Alert curves, and removed
 * when the event queue is cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEventAlert : Alert {

	const int SPAWN_INDEX = 7;

	public Image icon;
	public Text text;

	private GameEvent gameEvent;

	public void Init(GameEvent gameEvent, Vector2 offset)
	{
		startPos = offset;
		icon.sprite = gameEvent.icon;
		text.text = gameEvent.text;
		this.gameEvent = gameEvent;
		// Lives 20% longer than the event's delay, e.g. a 2 s delay gives 2.4 s.
		timeToLive = gameEvent.delay * 1.2f;
		ChangePosition(startPos + new Vector2(xPath.Evaluate(0f), yPath.Evaluate(0f)));
		ChangeAlpha(opacity.Evaluate(0f));
		GameEventManager.OnClearQueue += ClearQueue;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		GameEventManager.OnClearQueue -= ClearQueue;
	}

	private void ClearQueue() {
		Cleanup();
	}
}
