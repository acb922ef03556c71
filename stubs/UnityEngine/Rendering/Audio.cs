// Stand-in for Unity's AudioSource and AudioClip: holders of their values; nothing is heard. A clip plays for its
// length of game time. Written for this project's headless build.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[SerializeField] int samples;
		[SerializeField] int frequency;

		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
	}
}
