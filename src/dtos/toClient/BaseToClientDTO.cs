/*
 * Shared base for client-bound replies, whose failed flag marks an unsuccessful request.
 */
namespace dtos.toClient
{
    public class BaseToClientDTO
    {        
        public bool failed;

    }
}
