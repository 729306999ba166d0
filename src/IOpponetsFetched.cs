/*
 * Told after GetOpponents adds castles, only when the attack list holds any.
 */
using UnityEngine.EventSystems;

public interface IOpponetsFetched : IEventSystemHandler
{
	void OpponentCastlesFetched();
}
