/*
 * Told of the chosen username; NetworkManager sends it to the server.
 */
using UnityEngine.EventSystems;

public interface IGameRegisterHandler : IEventSystemHandler
{
	void OnUsernameSelected(string username);
}
