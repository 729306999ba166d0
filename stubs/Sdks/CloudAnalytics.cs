// Stand-in for the cloud analytics SDK (UnityEngine.Cloud.Analytics): events go to the debug log only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
	public static class UnityAnalytics
	{
		private static string appId;

		public static void StartSDK(string appId)
		{
			UnityAnalytics.appId = appId;
			Debug.Log(string.Concat("[UnityAnalytics] StartSDK ", appId));
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Debug.Log(string.Concat("[UnityAnalytics] ", UnityAnalytics.appId, " CustomEvent ", customEventName, " {", string.Join(",", eventData.Select((KeyValuePair<string, object> kv) => string.Concat(kv.Key, "=", kv.Value))), "}"));
		}
	}
}
