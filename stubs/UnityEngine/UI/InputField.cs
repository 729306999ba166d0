// Stand-in for the Unity engine: UI InputField, text changes fire onValueChanged; onEndEdit for the end of typing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		string m_Text = "";

		public string text {
			get { return m_Text; }
			set {
				string v = value ?? "";
				if (m_Text == v)
					return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
