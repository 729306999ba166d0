/*
 * Logs messages, optionally with named content, and records views by name.
 */
using System.Collections.Generic;

public interface ILogging
{
	void Log(string message);
	void Log(string message, Dictionary<string, object> content);
	void LogView(string viewName);
}
