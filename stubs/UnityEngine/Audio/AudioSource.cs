// Stand-in for the Unity engine: AudioSource; plays for its clip's length in game time (silently), saying so in the log.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float panStereo;
		public float spatialBlend;
		bool m_Playing;
		float m_StartTime;

		// Unity stops the playing clip when another is assigned; the new one waits for Play().
		public AudioClip clip {
			get { return m_Clip; }
			set { if (value != m_Clip) m_Playing = false; m_Clip = value; }
		}

		public bool isPlaying {
			get {
				if (!m_Playing || loop)
					return m_Playing;
				float length = clip != null ? clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f;
				return Time.time - m_StartTime < length;
			}
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_StartTime = Time.time;
			if (m_Playing)
				Debug.Log("Sound: " + clip.name + " " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Stop() { m_Playing = false; }
	}
}
