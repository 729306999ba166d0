// Stand-in for the Unity engine: Animator, keeps its parameters (no state machine runs).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		public float GetFloat(string name)
		{
			float v;
			return m_Floats.TryGetValue(name, out v) ? v : 0f;
		}

		public void SetBool(string name, bool value) { m_Bools[name] = value; }

		// The parameters set so far (there is no controller asset to list them).
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				var list = new List<AnimatorControllerParameter>();
				foreach (string n in m_Bools.Keys) list.Add(new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Bool });
				foreach (string n in m_Floats.Keys) list.Add(new AnimatorControllerParameter { name = n, type = AnimatorControllerParameterType.Float });
				return list.ToArray();
			}
		}

		public bool GetBool(string name)
		{
			bool v;
			return m_Bools.TryGetValue(name, out v) && v;
		}

		// A trigger is a bool that stays set until reset (nothing consumes it here).
		public void SetTrigger(string name) { m_Bools[name] = true; }
		public void ResetTrigger(string name) { m_Bools[name] = false; }
	}
}
