/*
 * Shows or hides the offer of a room, described by a RoomInfo.
 */
using UnityEngine.EventSystems;
using GameViewData = GameViewBehaviour.GameViewData;

public interface IDisplayBuyRoomHandler : IEventSystemHandler
{
	void OnDisplayBuyRoom(GameViewData.RoomInfo roomInfo);
	void OnHideBuyRoom();
}
