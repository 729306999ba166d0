/*
 * Login reply returning uid, session id, username, last login time and a failure-reason text.
 */
namespace dtos.toClient
{
    public class LoginResultDTO : BaseToClientDTO
    {
        public long uid;
        public long sessionId;
        public string username;
        public string failReason;
        public long lastLogin; // UTC Ticks
    }
}
