// Stand-in for the Unity engine: legacy Animation, plays clips whose curves set values each frame.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		static readonly List<Animation> s_Enabled = new List<Animation>();

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationState> m_States = new List<AnimationState>();

#pragma warning disable CA2255 // hooks into the frame when the engine assembly loads
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Init()
		{
			EngineHost.AfterUpdate += UpdateAll;
			EngineHost.OnReset += s_Enabled.Clear;
		}

		internal override void EngineEnable()
		{
			s_Enabled.Add(this);
			if (playAutomatically && clip != null)
				Play();
		}

		internal override void EngineDisable() { s_Enabled.Remove(this); }

		public AnimationState this[string name] {
			get { return m_States.Find(s => s.name == name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.name == newName);
			m_States.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
		}

		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Starts the named clip (from where it stands) and stops the others.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			// Every other state is stopped and rewound, because this stub has no layers; Unity's
			// default play mode stops only the states in the same layer.
			foreach (AnimationState s in m_States) {
				if (s != state)
					Stop(s);
			}
			state.enabled = true;
			return true;
		}

		// Blending is not modelled: the clip takes over at once.
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
				Stop(s);
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		static void UpdateAll()
		{
			foreach (Animation a in s_Enabled.ToArray()) {
				if (Object.IsAlive(a) && a.isActiveAndEnabled)
					a.Advance(Time.deltaTime);
			}
		}

		void Advance(float dt)
		{
			foreach (AnimationState s in m_States.ToArray()) {
				if (!s.enabled)
					continue;
				s.time += dt * s.speed;
				float len = s.length;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (mode == WrapMode.Loop && len > 0f) {
					s.clip.SampleAnimation(gameObject, Mathf.Repeat(s.time, len));
				} else if (mode == WrapMode.PingPong && len > 0f) {
					s.clip.SampleAnimation(gameObject, Mathf.PingPong(s.time, len));
				} else if (s.time >= len && mode != WrapMode.ClampForever) {
					// A clip that plays once shows its last frame, then stops and rewinds.
					s.clip.SampleAnimation(gameObject, len);
					Stop(s);
				} else {
					s.clip.SampleAnimation(gameObject, Mathf.Min(s.time, len));
				}
			}
		}
	}
}
