// Stand-in for the Unity engine: the coroutine scheduler driven by EngineHost.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		static List<Coroutine> s_Running = new List<Coroutine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Advance(co);
			return co;
		}

		public static void StopAll(MonoBehaviour owner)
		{
			foreach (var co in s_Running)
				if (co.m_Owner == (object)owner) co.m_Done = true;
		}

		public static void Clear() { s_Running.Clear(); }

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			var waiters = co.m_Waiters.ToArray();
			co.m_Waiters.Clear();
			foreach (var w in waiters)
				if (!w.m_Done) Advance(w);
		}

		static void Advance(Coroutine co)
		{
			co.m_Wait = Coroutine.Wait.None;
			while (!co.m_Done)
			{
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; return; }
				var top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				if (y is Coroutine other)
				{
					if (other.m_Done) continue;
					co.m_Wait = Coroutine.Wait.Coroutine;
					other.m_Waiters.Add(co);
					return;
				}
				co.m_WaitStep = EngineHost.s_StepIndex;
				if (y is WaitForSeconds ws) { co.m_Wait = Coroutine.Wait.Seconds; co.m_WaitUntil = Time.time + ws.m_Seconds; }
				else if (y is WaitForEndOfFrame) co.m_Wait = Coroutine.Wait.EndOfFrame;
				else if (y is WaitForFixedUpdate) co.m_Wait = Coroutine.Wait.FixedUpdate;
				else if (y is WWW www) { co.m_Wait = Coroutine.Wait.Www; co.m_Www = www; }
				else co.m_Wait = Coroutine.Wait.Frame;
				return;
			}
		}

		// Resumes the coroutines whose wait of that kind is over (kind Frame covers null, seconds and WWW).
		public static void Resume(Coroutine.Wait kind)
		{
			var step = EngineHost.s_StepIndex;
			foreach (var co in s_Running.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
				bool go;
				switch (co.m_Wait)
				{
					case Coroutine.Wait.Frame: go = kind == Coroutine.Wait.Frame && co.m_WaitStep < step; break;
					case Coroutine.Wait.Seconds: go = kind == Coroutine.Wait.Frame && co.m_WaitStep < step && Time.time >= co.m_WaitUntil; break;
					case Coroutine.Wait.Www: go = kind == Coroutine.Wait.Frame && co.m_WaitStep < step && co.m_Www.WaitDone(); break;
					case Coroutine.Wait.EndOfFrame: go = kind == Coroutine.Wait.EndOfFrame && (co.m_WaitStep < step || EngineHost.s_InStep); break;
					case Coroutine.Wait.FixedUpdate: go = kind == Coroutine.Wait.FixedUpdate && (co.m_WaitStep < step || EngineHost.s_InStep); break;
					default: go = false; break;
				}
				if (go) Advance(co);
			}
			s_Running.RemoveAll(c => c.m_Done);
		}
	}
}
