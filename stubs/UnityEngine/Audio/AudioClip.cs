// Stand-in for the Unity engine: AudioClip, a length of sound (nothing is heard).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		// A blank clip (a missing sound file) lasts one second.
		AudioClip() { length = 1f; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}
}
