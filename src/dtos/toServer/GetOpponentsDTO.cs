namespace dtos.toServer
{
    /// <summary>
    /// Generic request to get random opponent castles (used for both PVP and rescue missions)
    /// </summary>
    public class GetOpponentsDTO : BaseToServerDTO
    {
        // Empty - just needs uid and sessionId from base
    }
}
