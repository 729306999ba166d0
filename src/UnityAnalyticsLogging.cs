/*
 * Sends log messages as analytics custom events, each tagged with client version, timestamp, and
 * user, session and device ids.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsLogging : ILogging
{
	public UnityAnalyticsLogging ()
	{
		UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
	}
	
	public void Log(string message)
	{
		Log(message, new Dictionary<string, object>());
	}
	
	public void Log(string message, Dictionary<string, object> content)
	{
		// The fields are added to the caller's dictionary, which must not already hold these keys,
		// or Add throws.
		content.Add("client_version", LoggingHelper.GetVersion());
		content.Add("timestamp", LoggingHelper.GetTimestamp());
		content.Add("user_id", LoggingHelper.GetUserId());
		content.Add("session_id", LoggingHelper.GetSessionId());
		content.Add("device_id", LoggingHelper.GetDeviceId());
		UnityAnalytics.CustomEvent(message, content);
	}
	
	public void LogView(string viewName)
	{
		Log("view_loaded", new Dictionary<string, object>() { {"view_name", viewName} });
	}
}
