// Stand-in for the Unity engine: AnimationClip, curves that set values of objects over time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal class Binding
		{
			public string path;
			public Type type;
			public string property;
			public AnimationCurve curve;
		}

		internal List<Binding> m_Bindings = new List<Binding>();
		public WrapMode wrapMode;
		public bool legacy;

		public AnimationClip() { }

		// The time of the last key of all curves.
		public float length {
			get {
				float l = 0f;
				foreach (Binding b in m_Bindings) {
					if (b.curve.length > 0)
						l = Math.Max(l, b.curve.keys[b.curve.length - 1].time);
				}
				return l;
			}
		}

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			m_Bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
			if (curve != null)
				m_Bindings.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
		}

		public void ClearCurves() { m_Bindings.Clear(); }

		// Sets every bound value on the tree under root to its curve's value at time.
		internal void SampleAnimation(GameObject root, float time)
		{
			foreach (Binding b in m_Bindings) {
				Transform t = string.IsNullOrEmpty(b.path) ? root.transform : root.transform.Find(b.path);
				if (t != null)
					CurveTarget.Apply(t.gameObject, b.type, b.property, b.curve.Evaluate(time));
			}
		}
	}
}
