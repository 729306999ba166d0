namespace dtos.toServer
{
    /// <summary>
    /// Skips BaseToServerDTO because no session exists before login.
    /// </summary>
    public class LoginDTO : VersionedToServerDTO
    {
        public long uid; // unique user id
        // no password for now...
    }
}
