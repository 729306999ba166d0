// Stand-in for the Unity engine: assets by path (registered by the host, text files, blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			Object o;
			if (EngineHost.s_Resources.TryGetValue(path, out o) && type.IsInstanceOfType(o) && o) return o;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var t = LoadText(path);
				if (t != null || type == typeof(TextAsset)) return t;
			}
			// Unity returns null for a missing asset, but here any other concrete type gets a
			// blank instance named after the path's last part, made once per type and path.
			if (type == typeof(Object) || type == typeof(GameObject) || type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
			var key = type.FullName + ":" + path;
			if (!s_Placeholders.TryGetValue(key, out o))
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = Path.GetFileName(path);
				s_Placeholders[key] = o;
			}
			return o;
		}

		static TextAsset LoadText(string path)
		{
			var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			var prefix = Path.GetFileName(full) + ".";
			foreach (var f in Directory.GetFiles(dir))
				if (Path.GetFileName(f).StartsWith(prefix, StringComparison.Ordinal) && Path.GetFileName(f).IndexOf('.', prefix.Length) < 0)
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(f));
			return null;
		}
	}
}
