// Stand-in for the Facebook SDK (Facebook.Unity): starts at once, sends nothing.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
		{
			FB.IsInitialized = true;
			Debug.Log("[FB] Init");
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			Debug.Log("[FB] ActivateApp");
		}
	}
}
