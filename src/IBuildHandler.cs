/*
 * Follows a room's build: its start, new or upgrading, its finish, and its confirmation.
 */
using UnityEngine.EventSystems;

public interface IBuildHandler : IEventSystemHandler
{
	void OnBuildStarted(BuildingPiece room, bool upgrading);
	void OnBuildFinished(BuildingPiece room, bool justBuilt);
	void OnBuildConfirmed(BuildingPiece room);
}
