/*
 * Holds the active logger and the context values that the loggers attach. Logger is a no-op
 * DummyLogging until InitLogger swaps in MasterLogger. Version and session id are computed on
 * first request and cached, and ClearSessionId forces a new GUID on the next GetSessionId.
 */
using System;
using UnityEngine;

public static class LoggingHelper
{
	public static ILogging Logger;

	private static string version;

	private static string sessionId;

	static LoggingHelper()
	{
		Logger = new DummyLogging();
		version = string.Empty;
		sessionId = string.Empty;
	}

	public static string GetDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string GetSessionId()
	{
		if (sessionId == string.Empty)
		{
			sessionId = Guid.NewGuid().ToString();
		}
		return sessionId;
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
		if (version == string.Empty)
		{
			version = VersionSetup.GetBundleVersion();
		}
		return version;
	}

	public static void InitLogger()
	{
		Logger = new MasterLogger();
	}

	public static void ClearSessionId()
	{
		sessionId = string.Empty;
	}
}
