/*
 * Told when a replay ends.
 */
using UnityEngine.EventSystems;

public interface IReplayHandler : IEventSystemHandler
{
	void OnReplayEnd();
}
