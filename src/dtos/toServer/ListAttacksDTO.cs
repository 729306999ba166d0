namespace dtos.toServer
{
    /// <summary>
    /// Request to list attacks made on this player's castle
    /// </summary>
    public class ListAttacksDTO : BaseToServerDTO
    {
        // Empty - just needs uid and sessionId from base
    }
}
