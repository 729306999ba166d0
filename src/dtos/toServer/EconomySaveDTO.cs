namespace dtos.toServer
{
    /// <summary>
    /// Save the user's LIVE gold/mana/crystal balance to the server
    /// </summary>
    public class EconomySaveDTO : BaseToServerDTO
    {
        public long castleId;
        public int gold;
        public int mana;
        public int crystal;
        public string economyData; // JSON for error seeding + ability states
    }
}
