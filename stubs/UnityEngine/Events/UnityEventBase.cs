// Stand-in for the Unity engine: base of UnityEvent, persistent calls (as the inspector sets) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		// A call set up like the inspector does: copied by Instantiate with its target remapped.
		[Serializable]
		class PersistentCall
		{
			public Object target;
			public string methodName;
			public bool hasArgument;
			public object argument;
		}

		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized]
		List<Delegate> m_Calls;

		protected List<Delegate> calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		public void RemoveAllListeners() { calls.Clear(); }

		protected void AddPersistent(Delegate call, bool hasArgument, object argument)
		{
			Object target = call.Target as Object;
			if (target == null)
				throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object.");
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, hasArgument = hasArgument, argument = argument });
		}

		// Wires a method with a fixed argument, like an inspector entry with a value.
		public void AddPersistentListener<A>(UnityAction<A> call, A argument) { AddPersistent(call, true, argument); }

		// Runs the persistent calls (a call without its own argument gets the event's arguments).
		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall pc in m_PersistentCalls.ToArray()) {
				if (pc.target == null)
					continue;
				object[] a = pc.hasArgument ? new object[] { pc.argument } : args;
				MethodInfo m = null;
				for (Type t = pc.target.GetType(); t != null && m == null; t = t.BaseType) {
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (mi.Name == pc.methodName && mi.GetParameters().Length == a.Length)
							m = mi;
					}
				}
				m.Invoke(pc.target, BindingFlags.DoNotWrapExceptions, null, a, null);
			}
		}
	}
}
