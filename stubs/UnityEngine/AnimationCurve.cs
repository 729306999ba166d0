// Stand-in for the Unity engine: a curve of keyframes evaluated with Hermite tangents.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Evaluates by cubic Hermite between neighbouring keys, with tangents scaled by the key gap;
	/// outside the keys, Loop and PingPong wrap and others clamp.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public int length { get { return keys.Length; } }

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (keys.Length == 1) return keys[0].value;
			float start = keys[0].time, end = keys[keys.Length - 1].time, len = end - start;
			if (len > 0f)
			{
				var mode = time < start ? preWrapMode : time > end ? postWrapMode : WrapMode.Once;
				if (mode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, len);
				else if (mode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, len);
			}
			if (time <= start) return keys[0].value;
			if (time >= end) return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}
}
