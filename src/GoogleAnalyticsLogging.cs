/*
 * Sends events and screen views to Google Analytics through a tracker that is created lazily. The
 * first Log or LogView call instantiates the GAv3 prefab from Resources, keeps it across scene
 * loads, and fills in the tracking codes and app identity. Log adds the shared context fields and
 * sends the message as the event action, with the flattened fields as its label; LogView sends the
 * view name as a screen hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsLogging : ILogging
{
	private GoogleAnalyticsV3 googleAnalytics;

	public GoogleAnalyticsLogging()
	{
	}

	private void Init()
	{
		// Resources.Load must find a GAv3 prefab carrying a GoogleAnalyticsV3 component, or the
		// following lines fail on null.
		GameObject tracker = UnityEngine.Object.Instantiate(Resources.Load("GAv3")) as GameObject;
		UnityEngine.Object.DontDestroyOnLoad(tracker);
		this.googleAnalytics = tracker.GetComponent<GoogleAnalyticsV3>();
		this.googleAnalytics.androidTrackingCode = "UA-XXXXXXXX-X";
		this.googleAnalytics.IOSTrackingCode = "UA-XXXXXXXX-X";
		this.googleAnalytics.otherTrackingCode = "UA-XXXXXXXX-X";
		this.googleAnalytics.bundleVersion = LoggingHelper.GetVersion();
		this.googleAnalytics.bundleIdentifier = "com.zentalor.castlesandcannons";
		this.googleAnalytics.productName = "Castles&Cannons";
		this.googleAnalytics.sendLaunchEvent = true;
	}

	public void Log(string message)
	{
		this.Log(message, new Dictionary<string, object>());
	}

	public void Log(string message, Dictionary<string, object> content)
	{
		if (this.googleAnalytics == null)
		{
			this.Init();
		}
		content.Add("client_version", LoggingHelper.GetVersion());
		content.Add("timestamp", LoggingHelper.GetTimestamp());
		content.Add("user_id", LoggingHelper.GetUserId());
		content.Add("session_id", LoggingHelper.GetSessionId());
		content.Add("device_id", LoggingHelper.GetDeviceId());
		string eventLabel = string.Concat("{", string.Join(",", content.Select((KeyValuePair<string, object> kv) => string.Concat(kv.Key, "=", kv.Value.ToString())).ToArray()), "}");
		this.googleAnalytics.LogEvent("app_event", message, eventLabel, 0);
	}

	public void LogView(string viewName)
	{
		if (this.googleAnalytics == null)
		{
			this.Init();
		}
		this.googleAnalytics.LogScreen(viewName);
	}
}
