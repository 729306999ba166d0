/*
 * Told when an attack starts and when it ends, won or not, and of stars achieved.
 */
using UnityEngine.EventSystems;

public interface IAttackHandler : IEventSystemHandler
{
	void OnAttackStarted(AttackManager attackManager);
	void OnAttackEnded(AttackManager attackManager, bool victory);
	void OnStarAchieved(int stars);
}
