/*
 * Forwards log events to the DeltaDNA SDK, which the static constructor starts once, before the
 * type is first used. Every event gets client version, timestamp, user, session and device fields
 * before it is recorded, and views become a view_loaded event.
 */
using DeltaDNA;
using System.Collections.Generic;

public class DeltaDNALogging : ILogging
{
	public DeltaDNALogging()
	{
	}

	static DeltaDNALogging()
	{
		string environmentKey = "YOUR_DELTADNA_ENVIRONMENT_KEY";
		DDNA.Instance.ClientVersion = VersionSetup.GetBundleVersion();
		DDNA.Instance.StartSDK(environmentKey, "http://collect-placeholder.deltadna.net/collect/api", "http://engage-placeholder.deltadna.net", DDNA.AUTO_GENERATED_USER_ID);
	}

	public void Log(string message)
	{
		this.Log(message, new Dictionary<string, object>());
	}

	public void Log(string message, Dictionary<string, object> content)
	{
		// Add writes into the caller's dictionary, so a key that is already present makes it
		// throw; MasterLogger passes each logger a fresh copy.
		content.Add("client_version", LoggingHelper.GetVersion());
		content.Add("timestamp", LoggingHelper.GetTimestamp());
		content.Add("user_id", LoggingHelper.GetUserId());
		content.Add("session_id", LoggingHelper.GetSessionId());
		content.Add("device_id", LoggingHelper.GetDeviceId());
		DDNA.Instance.RecordEvent(message, content);
	}

	public void LogView(string viewName)
	{
		this.Log("view_loaded", new Dictionary<string, object>()
		{
			{ "view_name", viewName }
		});
	}
}
