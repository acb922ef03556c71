// Stand-in for FMODUnity's StudioEventEmitter, as this project's locally modified FMOD has it (static attenuation
// distances): plays nothing, keeps whether it is playing and logs each sound it plays. Written for this project's
// headless build.
using UnityEngine;

namespace FMODUnity
{
	public class StudioEventEmitter : MonoBehaviour
	{
		public static float MIN_DISTANCE, MAX_DISTANCE;

		static StudioEventEmitter() { Host.ResetStatics += () => { MIN_DISTANCE = 0; MAX_DISTANCE = 0; }; }

		public string Event = "";

		bool playing;
		float startTime;

		public void Play()
		{
			playing = true;
			startTime = Time.unscaledTime;
			Debug.Log("sound " + Event);
		}

		public void Stop() { playing = false; }

		/// <summary>True from Play until Stop, or until the event's length (RuntimeManager.eventLengths) has run out.</summary>
		public bool IsPlaying()
		{
			if (playing && Event != null && RuntimeManager.eventLengths.TryGetValue(Event, out float length) && Time.unscaledTime - startTime >= length)
				playing = false;
			return playing;
		}
	}
}
