using System;
using UnityEngine;

public static class LoggingHelper
{
	public static ILogging Logger;

	private static string version;

	private static string sessionId;

	/// <summary>
	/// Starts with a no-op logger so logging calls made before InitLogger do nothing instead of
	/// failing.
	/// </summary>
	static LoggingHelper()
	{
		LoggingHelper.Logger = new DummyLogging();
		LoggingHelper.version = string.Empty;
		LoggingHelper.sessionId = string.Empty;
	}

	public static string GetDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// One GUID per session, created lazily; ClearSessionId makes the next call generate a new one.
	/// </summary>
	public static string GetSessionId()
	{
		if (LoggingHelper.sessionId == string.Empty)
		{
			LoggingHelper.sessionId = Guid.NewGuid().ToString();
		}
		return LoggingHelper.sessionId;
	}

	public static double GetTimestamp()
	{
		return Helper.GetTimestamp();
	}

	public static long GetUserId()
	{
		return ClientConfig.uid;
	}

	public static string GetVersion()
	{
		// Cached after the first read; an empty bundle version would be read again on every call.
		if (LoggingHelper.version == string.Empty)
		{
			LoggingHelper.version = VersionSetup.GetBundleVersion();
		}
		return LoggingHelper.version;
	}

	public static void InitLogger()
	{
		LoggingHelper.Logger = new MasterLogger();
	}

	public static void ClearSessionId()
	{
		LoggingHelper.sessionId = string.Empty;
	}
}
