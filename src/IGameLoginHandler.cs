/*
 * Login outcome: done after the castle loads, or no server answer to the connection test.
 */
using UnityEngine.EventSystems;

public interface IGameLoginHandler : IEventSystemHandler
{
	void OnLoginDone();
	void OnServerNotAvailable();
}
