public class MessageQueue
{
	/// <summary>
	/// Why the server refuses to let the client in.
	/// </summary>
	public enum ServerBlocksReason
	{
		ClientTooOld,
		PlayerUnderAttack
	}
}
