namespace dtos.toClient
{
    /// <summary>
    /// Reply to CastleLoadDTO with the player's own castle, balances, economy state and tutorial
    /// progress.
    /// </summary>
    public class CastleLoadResultDTO : BaseToClientDTO
    {
        public long castleId;
        public string data;
        public int level;
        public int gold;
        public int mana;
        public int crystal;
        public string economyData; // JSON for error seeding + seasonal ability states
        public string tutorialProgress;
        
        // PVE-specific fields:
        public PVELevelInfo[] completedPVELevels;
        
        /// <summary>
        /// Shared with PVELevelCompletedDTO, so changing fields here changes the outgoing message
        /// too.
        /// </summary>
        public class PVELevelInfo
        {
            public string levelId;          // Which level was completed
            public int lootedGold;          // Gold awarded
            public int lootedMana;          // Mana awarded
            public int stars;               // Stars earned
        }
    }
}
