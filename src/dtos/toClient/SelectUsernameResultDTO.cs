/*
 * Reply to a username selection request, holding a single username string.
 */
namespace dtos.toClient
{
    public class SelectUsernameResultDTO : BaseToClientDTO
    {
        public string username;
    }
}
