using gameConfig;
namespace dtos.toServer
{
    /// <summary>
    /// Sent when a raid ends, naming the castle and the loot and stars claimed.
    /// </summary>
    public class AttackEndDTO : BaseToServerDTO
    {
        public GameConfigs.Outcome outcome;
        public long castleId;
        public int gold;
        public int mana;
        public int stars;
        public string attackData; // JSON containing all player actions for verification
    }
}
