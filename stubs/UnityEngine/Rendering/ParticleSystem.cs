// Stand-in for the Unity engine: ParticleSystem; counts its living particles (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public bool enableEmission = true;
		bool m_Playing;
		// Death times (game time) of the emitted particles.
		List<float> m_Particles = new List<float>();

		public bool isPlaying { get { return m_Playing; } }

		public int particleCount {
			get {
				m_Particles.RemoveAll(t => t <= Time.time);
				return m_Particles.Count;
			}
		}

		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public void Clear() { m_Particles.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				m_Particles.Add(Time.time + startLifetime);
		}

		// Runs the system forward by t seconds (from the start when restart).
		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart)
				Clear();
			m_Particles.RemoveAll(d => d <= Time.time + t);
			if (withChildren) {
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
					if (ps != this)
						ps.Simulate(t, false, restart);
				}
			}
		}
	}
}
