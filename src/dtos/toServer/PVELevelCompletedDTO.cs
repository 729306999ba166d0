/*
 * Request reporting a finished PVE level, reusing CastleLoadResultDTO's PVELevelInfo shape.
 */
namespace dtos.toServer
{
    public class PVELevelCompletedDTO : BaseToServerDTO
    {
        public dtos.toClient.CastleLoadResultDTO.PVELevelInfo levelInfo;
    }
}
