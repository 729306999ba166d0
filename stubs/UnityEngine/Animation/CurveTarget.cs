// Stand-in for the Unity engine: writes an animated value to an object, by Unity's property names or by field name.
using System;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Sets an animated value by reflection on a field or writable property, after mapping
	/// GameObject m_IsActive, Behaviour m_Enabled and Transform's m_ names, so m_Color falls back
	/// to color; a name that matches nothing is skipped.
	/// </summary>
	internal static class CurveTarget
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void Apply(GameObject go, Type type, string property, float value)
		{
			if (type == typeof(GameObject)) {
				if (property == "m_IsActive")
					go.SetActive(value != 0f);
				return;
			}
			Component c = go.GetComponent(type);
			if (c == null)
				return;
			if (property == "m_Enabled" && c is Behaviour) {
				((Behaviour)c).enabled = value != 0f;
				return;
			}
			string[] parts = property.Split('.');
			string member = parts[0];
			if (c is Transform) {
				if (member == "m_LocalPosition") member = "localPosition";
				else if (member == "m_LocalScale") member = "localScale";
				else if (member == "m_LocalRotation") member = "localRotation";
				else if (member.StartsWith("localEulerAngles")) member = "localEulerAngles";
			}
			object target = c;
			MemberInfo m = Find(target.GetType(), member);
			if (m == null && member.StartsWith("m_") && member.Length > 2)
				m = Find(target.GetType(), char.ToLowerInvariant(member[2]) + member.Substring(3));
			if (m == null)
				return;
			if (parts.Length == 1) {
				Set(m, target, Convert(value, TypeOf(m)));
				return;
			}
			// A part of a struct value, e.g. localPosition.x or color.a.
			object boxed = Get(m, target);
			MemberInfo part = Find(boxed.GetType(), parts[1]);
			if (part == null)
				return;
			Set(part, boxed, Convert(value, TypeOf(part)));
			Set(m, target, boxed);
		}

		static MemberInfo Find(Type t, string name)
		{
			for (; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				if (f != null)
					return f;
				PropertyInfo p = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
					return p;
			}
			return null;
		}

		static Type TypeOf(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType; }
		static object Get(MemberInfo m, object o) { return m is FieldInfo ? ((FieldInfo)m).GetValue(o) : ((PropertyInfo)m).GetValue(o); }

		static void Set(MemberInfo m, object o, object v)
		{
			if (m is FieldInfo)
				((FieldInfo)m).SetValue(o, v);
			else
				((PropertyInfo)m).SetValue(o, v);
		}

		static object Convert(float v, Type t)
		{
			if (t == typeof(bool)) return v != 0f;
			if (t == typeof(int)) return Mathf.RoundToInt(v);
			if (t == typeof(double)) return (double)v;
			return v;
		}
	}
}
