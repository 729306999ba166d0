/*
 * Sends each log message to GameAnalytics as one design event whose name carries the message and
 * the content flattened into text, after adding the shared context fields.
 */
using GameAnalyticsSDK;
using System.Collections.Generic;
using System.Linq;

public class GameAnalyticsLogging : ILogging
{
	public GameAnalyticsLogging()
	{
	}

	public void Log(string message)
	{
		this.Log(message, new Dictionary<string, object>());
	}

	public void Log(string message, Dictionary<string, object> content)
	{
		content.Add("client_version", LoggingHelper.GetVersion());
		content.Add("timestamp", LoggingHelper.GetTimestamp());
		content.Add("user_id", LoggingHelper.GetUserId());
		content.Add("session_id", LoggingHelper.GetSessionId());
		content.Add("device_id", LoggingHelper.GetDeviceId());
		// For message "shop" and content {item=sword}, this builds
		// "shop:{item=sword,client_version=...,...}", with pairs in the dictionary's enumeration
		// order.
		GameAnalytics.NewDesignEvent(string.Concat(message, ":", string.Concat("{", string.Join(",", content.Select((KeyValuePair<string, object> kv) => string.Concat(kv.Key, "=", kv.Value.ToString())).ToArray()), "}")));
	}

	public void LogView(string viewName)
	{
		this.Log("view_loaded", new Dictionary<string, object>()
		{
			{ "view_name", viewName }
		});
	}
}
