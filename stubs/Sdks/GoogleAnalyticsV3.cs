// Stand-in for the Google Analytics v3 plugin (GoogleAnalyticsV3): hits go to the debug log only.
using UnityEngine;

/// <summary>
/// Logs hits instead of sending them, always with otherTrackingCode rather than the platform's
/// tracking code.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string androidTrackingCode;

	public string IOSTrackingCode;

	public string otherTrackingCode;

	public string productName;

	public string bundleIdentifier;

	public string bundleVersion;

	public bool sendLaunchEvent;

	private void Start()
	{
		if (this.sendLaunchEvent)
		{
			this.LogEvent("Google Analytics", "Auto Instrumentation", "Game Launch", (long)0);
		}
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log(string.Concat("[GoogleAnalytics] ", this.otherTrackingCode, " ", this.productName, " ", this.bundleVersion, " event category=", eventCategory, " action=", eventAction, " label=", eventLabel, " value=", value.ToString()));
	}

	public void LogScreen(string title)
	{
		Debug.Log(string.Concat("[GoogleAnalytics] ", this.otherTrackingCode, " ", this.productName, " ", this.bundleVersion, " screen ", title));
	}
}
