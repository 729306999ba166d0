/*
 * Told when a resource falls short: its kind, its current amount and the amount required.
 */
using UnityEngine.EventSystems;
using GameViewData = GameViewBehaviour.GameViewData;

public interface IInsufficientResourceHandler : IEventSystemHandler
{
	void OnInsufficientResource(GameViewData.Resource resourceType, float currentValue, float requiredValue);
}
