/*
 * MasterLogger sends each call to the four loggers in its static list, so its first use also
 * creates them and runs their static setup. DummyLogging discards everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasterLogger : ILogging
{
	private static List<ILogging> loggers;

	static MasterLogger()
	{
		loggers = new List<ILogging>()
		{
			new UnityAnalyticsLogging(),
			new GameAnalyticsLogging(),
			new PinkertonLoggerWrapper(),
			new DeltaDNALogging()
		};
	}

	public MasterLogger()
	{
	}

	public void Log(string message)
	{
		this.Log(message, new Dictionary<string, object>());
	}

	public void Log(string message, Dictionary<string, object> content)
	{
		loggers.ForEach((ILogging x) => {
			try
			{
				// Each logger gets its own copy because loggers add context keys to the dictionary
				// they receive; a shared dictionary would make the second logger's Add throw. A
				// failing logger only produces a warning, and the others still run.
				x.Log(message, new Dictionary<string, object>(content));
			}
			catch (Exception exception)
			{
				Debug.LogWarning(exception.Message);
			}
		});
	}

	public void LogView(string viewName)
	{
		loggers.ForEach((ILogging x) => {
			try
			{
				x.LogView(viewName);
			}
			catch (Exception exception)
			{
				Debug.LogWarning(exception.Message);
			}
		});
	}
}

public class DummyLogging : ILogging
{
	public DummyLogging()
	{
	}

	public void Log(string message)
	{
	}

	public void Log(string message, Dictionary<string, object> content)
	{
	}

	public void LogView(string viewName)
	{
	}
}
