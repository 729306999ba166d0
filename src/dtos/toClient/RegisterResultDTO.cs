/*
 * Registration reply holding a uid and a username for the account.
 */
namespace dtos.toClient
{
    public class RegisterResultDTO : BaseToClientDTO
    {
        public long uid;
        public string username;
    }
}
