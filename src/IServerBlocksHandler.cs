/*
 * Told why the server blocks the client, before the ServerBlocks view is requested.
 */
using UnityEngine.EventSystems;

public interface IServerBlocksHandler : IEventSystemHandler
{
	void OnServerBlocks(MessageQueue.ServerBlocksReason reason);
}
