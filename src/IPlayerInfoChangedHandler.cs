/*
 * Player info changes with old and new strings; AmIInterestedIn tells which kinds of player info a
 * handler wants.
 */
using UnityEngine.EventSystems;
using GameViewData = GameViewBehaviour.GameViewData;

public interface IPlayerInfoChangedHandler : IEventSystemHandler
{
	bool AmIInterestedIn(GameViewData.PlayerInfo playerInfo);
	void OnPlayerInfoChanged(GameViewData.PlayerInfo infoType, string oldValue, string newValue);
}
