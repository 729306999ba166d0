/*
 * Connection-test reply carrying an available flag beside the inherited failed flag.
 */
namespace dtos.toClient
{
    public class TestConnectionResultDTO : BaseToClientDTO
    {
        public bool available;
    }
}
