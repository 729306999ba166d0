/*
 * Resource changes with old and new value plus minimum and maximum; AmIInterestedIn tells which
 * resources a handler wants.
 */
using UnityEngine.EventSystems;
using GameViewData = GameViewBehaviour.GameViewData;

public interface IResourceChangedHandler : IEventSystemHandler
{
	bool AmIInterestedIn(GameViewData.Resource resource);
	void OnResourceChanged(GameViewData.Resource resource, float oldValue, float newValue, float minimumValue, float maximumValue);
}
