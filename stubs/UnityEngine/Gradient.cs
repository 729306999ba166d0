// Stand-in for the Unity engine: colour gradient (colour and alpha keys, blended linearly).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		/// <summary>
		/// Stores the caller's arrays as they are, and the public fields hand out those same
		/// arrays, so changing an element changes this gradient; Unity copies keys in SetKeys and
		/// in its key properties.
		/// </summary>
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			float a = 1f;
			for (int i = 0; i < colorKeys.Length; i++)
			{
				if (i == 0 && time <= colorKeys[0].time || i == colorKeys.Length - 1) { c = colorKeys[i].color; break; }
				var k0 = colorKeys[i]; var k1 = colorKeys[i + 1];
				if (time <= k1.time) { c = Color.Lerp(k0.color, k1.color, (time - k0.time) / Math.Max(1e-6f, k1.time - k0.time)); break; }
			}
			for (int i = 0; i < alphaKeys.Length; i++)
			{
				if (i == 0 && time <= alphaKeys[0].time || i == alphaKeys.Length - 1) { a = alphaKeys[i].alpha; break; }
				var k0 = alphaKeys[i]; var k1 = alphaKeys[i + 1];
				if (time <= k1.time) { a = Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / Math.Max(1e-6f, k1.time - k0.time)); break; }
			}
			c.a = a;
			return c;
		}
	}
}
