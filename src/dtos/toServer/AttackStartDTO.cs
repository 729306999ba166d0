namespace dtos.toServer
{
    /// <summary>
    /// Sent to begin a raid on a castle from GetOpponentsResultDTO.
    /// </summary>
    public class AttackStartDTO : BaseToServerDTO
    {
        public long castleId;
        public int gold;//we use these to pick the castle, not to set this player's stuff
        public int mana;//we use these to pick the castle, not to set this player's stuff
    }
}
