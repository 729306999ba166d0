/*
 * Shows and hides the battle log; NetworkManager sends OnBattleLogLoaded after filling it from
 * ListAttacks.
 */
using UnityEngine.EventSystems;

public interface IDisplayBattleLog : IEventSystemHandler
{
	void OnBattleLogShow();
	void OnBattleLogHide();
	void OnBattleLogLoaded();
}
