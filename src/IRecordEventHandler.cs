/*
 * Told of a named event with its string features.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

public interface IRecordEventHandler : IEventSystemHandler
{
	void OnEventTriggered(string eventName, Dictionary<string, string> features);
}
