/*
 * Asked to take a blur snapshot.
 */
using UnityEngine.EventSystems;

public interface ITakeBlurSnapshotHandler : IEventSystemHandler
{
	void OnTakeBlurSnapshot();
}
