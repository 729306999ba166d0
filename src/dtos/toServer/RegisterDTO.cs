namespace dtos.toServer
{
    /// <summary>
    /// Skips BaseToServerDTO because no uid exists before sign-up.
    /// </summary>
    public class RegisterDTO : VersionedToServerDTO
    {

        // no password for now...
    }
}
