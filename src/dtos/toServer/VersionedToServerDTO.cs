/*
 * Root of the request classes, carrying the client's version number.
 */
namespace dtos.toServer
{
    public class VersionedToServerDTO
    {
        public int clientVersion;
    }
}
