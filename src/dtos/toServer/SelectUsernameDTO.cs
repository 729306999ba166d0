/*
 * Request to pick a username, sent with the inherited uid and session.
 */
namespace dtos.toServer
{
    public class SelectUsernameDTO : BaseToServerDTO
    {
        public string username;
    }
}
