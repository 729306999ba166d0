// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): design events go to the debug log only.
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName)
		{
			Debug.Log(string.Concat("[GameAnalytics] NewDesignEvent ", eventName));
		}
	}
}
