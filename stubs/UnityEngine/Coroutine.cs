// Stand-in for the Unity engine: a running coroutine (another coroutine can yield it to wait for it).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { None, Frame, Seconds, EndOfFrame, FixedUpdate, Coroutine, Www }

		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal Wait m_Wait;
		internal int m_WaitStep;
		internal float m_WaitUntil;
		internal WWW m_Www;
		internal bool m_Done;
		internal List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine() { }
	}
}
