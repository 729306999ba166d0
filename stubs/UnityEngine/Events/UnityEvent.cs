// Stand-in for the Unity engine: UnityEvent and UnityEvent<T0>.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		/// <summary>
		/// Unity's UnityEvent has no such method; there, the editor-only
		/// UnityEventTools.AddPersistentListener adds such calls.
		/// </summary>
		public void AddPersistentListener(UnityAction call) { AddPersistent(call, false, null); }

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction a in calls.ToArray())
				a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call, false, null); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> a in calls.ToArray())
				a(arg0);
		}
	}
}
