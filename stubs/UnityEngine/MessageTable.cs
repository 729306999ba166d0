// Stand-in for the Unity engine: per-type cache of the script messages found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class MessageTable
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		public MethodInfo Awake, OnEnable, OnDisable, OnDestroy, Start, Update, FixedUpdate, LateUpdate, OnLevelWasLoaded, OnApplicationQuit;
		public bool HasFrameMessages;

		public static MessageTable For(Type t)
		{
			MessageTable m;
			if (s_Tables.TryGetValue(t, out m)) return m;
			m = new MessageTable
			{
				Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), OnDisable = FindMethod(t, "OnDisable"),
				OnDestroy = FindMethod(t, "OnDestroy"), Start = FindMethod(t, "Start"), Update = FindMethod(t, "Update"),
				FixedUpdate = FindMethod(t, "FixedUpdate"), LateUpdate = FindMethod(t, "LateUpdate"),
				OnLevelWasLoaded = FindMethod(t, "OnLevelWasLoaded"), OnApplicationQuit = FindMethod(t, "OnApplicationQuit")
			};
			m.HasFrameMessages = m.Start != null || m.Update != null || m.FixedUpdate != null || m.LateUpdate != null;
			s_Tables[t] = m;
			return m;
		}

		// The most derived instance method of that name with no parameter or one parameter.
		public static MethodInfo FindMethod(Type t, string name)
		{
			MethodInfo found;
			if (s_Methods.TryGetValue((t, name), out found)) return found;
			for (var bt = t; bt != null && found == null; bt = bt.BaseType)
				foreach (var mi in bt.GetMethods(Flags))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) { found = mi; if (mi.GetParameters().Length == 0) break; }
			s_Methods[(t, name)] = found;
			return found;
		}

		// Calls a message; a returned IEnumerator runs as a coroutine; exceptions are logged like Unity does.
		public static object Call(Component c, MethodInfo m, object arg = null)
		{
			if (m == null) return null;
			object r;
			try
			{
				var ps = m.GetParameters();
				r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, ps.Length == 0 ? null : new[] { arg }, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
			return r;
		}

		public static void Send(Component c, MethodInfo m, object arg = null)
		{
			var r = Call(c, m, arg);
			if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
		}

		public static void Send(Component c, string name, object arg = null) { Send(c, FindMethod(c.GetType(), name), arg); }
	}
}
