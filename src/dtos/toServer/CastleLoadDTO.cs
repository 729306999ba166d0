namespace dtos.toServer
{
    /// <summary>
    /// The base uid and sessionId alone pick the castle to load.
    /// </summary>
    public class CastleLoadDTO : BaseToServerDTO
    {
        // empty for now;
    }
}
