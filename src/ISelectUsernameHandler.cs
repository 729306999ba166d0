/*
 * Told when the username selection is shown.
 */
using UnityEngine.EventSystems;

public interface ISelectUsernameHandler : IEventSystemHandler
{
	void OnSelectUsernameShown();
}
