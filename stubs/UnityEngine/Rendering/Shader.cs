// Stand-in for the Unity engine: Shader, found by name; global shader values are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();

		Shader() { }

		public static Shader Find(string name)
		{
			Shader s;
			// Any name gives a shader here, made on first use, unlike Unity, which returns null
			// for an unknown shader.
			if (!s_Shaders.TryGetValue(name, out s))
				s_Shaders[name] = s = new Shader { name = name };
			return s;
		}

		public static void SetGlobalTexture(string propertyName, Texture tex) { s_GlobalTextures[propertyName] = tex; }

		public static Texture GetGlobalTexture(string propertyName)
		{
			Texture t;
			return s_GlobalTextures.TryGetValue(propertyName, out t) ? t : null;
		}
	}
}
