// Stand-in for the Unity engine: Object.Instantiate's deep copy of a GameObject tree, references inside the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		public static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3 pos, Quaternion rot, bool setPose)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original.MemberwiseCopy();
				copy.m_InstanceID = Object.NextId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			EngineHost.s_DeferDepth++;
			GameObject root;
			try
			{
				root = CopyTree(srcGo.transform, map);
				root.name = srcGo.name + "(Clone)";
				var pairs = new List<KeyValuePair<object, object>>(map);
				foreach (var pair in pairs)
					if (pair.Key is Component sc && sc.GetType() != typeof(Transform))
						CopyFields(sc, (Component)pair.Value, map);
				foreach (var pair in pairs)
					if (pair.Value is Component c && !(c is Transform))
						EngineHost.ComponentAdded(c);
				if (parent != null) root.transform.SetParent(parent, setPose || worldStays);
				if (setPose) { root.transform.position = pos; root.transform.rotation = rot; }
			}
			finally { EngineHost.s_DeferDepth--; }
			if (EngineHost.s_DeferDepth == 0) EngineHost.FlushDeferred();
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(Transform src, Dictionary<object, object> map)
		{
			var sg = src.gameObject;
			var go = new GameObject(sg.name);
			map[sg] = go;
			go.tag = sg.tag;
			go.layer = sg.layer;
			go.m_ActiveSelf = sg.m_ActiveSelf;
			if (src.GetType() != typeof(Transform)) go.AddComponent(src.GetType());
			var t = go.transform;
			t.m_LocalPosition = src.m_LocalPosition;
			t.m_LocalRotation = src.m_LocalRotation;
			t.m_LocalScale = src.m_LocalScale;
			map[src] = t;
			foreach (var sc in sg.m_Components)
			{
				if (sc is Transform || sc.m_Destroyed) continue;
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				c.m_GameObject = go;
				go.m_Components.Add(c);
				map[sc] = c;
			}
			foreach (var child in src.m_Children)
			{
				var cg = CopyTree(child, map);
				cg.transform.m_Parent = t;
				t.m_Children.Add(cg.transform);
			}
			return go;
		}

		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Flags))
					if (IsSerialized(f, t.Assembly == s_Engine)) l.Add(f);
			fields = l.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		// Unity copies serialized fields: public or [SerializeField], not static/readonly/[NonSerialized];
		// engine types keep their state in private fields, all of which are copied.
		static bool IsSerialized(FieldInfo f, bool engine)
		{
			if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (engine) return true;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
			return t.Assembly == s_Engine || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			foreach (var f in FieldsOf(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0, f.DeclaringType.Assembly == s_Engine));
			if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
		}

		static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth, bool engine)
		{
			if (v == null)
			{
				if (engine || depth > 7) return null;
				if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
				if (type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && type.IsClass && IsSerializableType(type) && type.GetConstructor(Type.EmptyTypes) != null)
					return Activator.CreateInstance(type);
				return null;
			}
			if (v is Object o)
			{
				object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			var vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || depth > 7) return v;
			if (v is Array arr)
			{
				var et = vt.GetElementType();
				var na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1, engine), i);
				return na;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = vt.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, et, map, depth + 1, engine));
				return nl;
			}
			if (engine && v is IDictionary dict)
			{
				var nd = (IDictionary)Activator.CreateInstance(vt);
				foreach (DictionaryEntry e in dict) nd[e.Key] = CopyValue(e.Value, typeof(object), map, depth + 1, engine);
				return nd;
			}
			if (!IsSerializableType(vt)) return v;
			if (vt.Assembly == s_Engine && vt.IsValueType && !HasReferences(vt)) return v;
			var copy = vt.IsValueType ? Activator.CreateInstance(vt) : RuntimeHelpers.GetUninitializedObject(vt);
			for (var t = vt; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(Flags))
					if (!f.IsStatic && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, engine || t.Assembly == s_Engine));
			return copy;
		}

		static bool HasReferences(Type t)
		{
			foreach (var f in t.GetFields(Flags))
				if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType))) return true;
			return false;
		}
	}
}
