/*
 * Result of AttackStart: found once the target castle is set, not found when the server refuses.
 */
using UnityEngine.EventSystems;

public interface IFindOpponentHandler : IEventSystemHandler
{
	void OnOpponentFound();
	void OnOpponentNotFound();
}
