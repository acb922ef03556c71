// Stand-in for Unity Ads: a plain stand-in that shows nothing; Show answers through its callback at once, Finished
// once Initialize has run (Failed before).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static Advertisement() { Host.ResetStatics += () => isInitialized = false; }

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId) { isInitialized = true; }

		public static bool IsReady(string placementId) { return isInitialized; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log("Advertisement: " + placementId + " " + result);
			showOptions?.resultCallback?.Invoke(result);
		}
	}
}
