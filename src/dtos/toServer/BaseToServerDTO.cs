/*
 * Base for session-bound requests, adding uid and sessionId to clientVersion.
 */
namespace dtos.toServer
{
    public class BaseToServerDTO : VersionedToServerDTO
    {
        public long uid;
        public long sessionId;
    }
}
