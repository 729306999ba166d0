/*
 * Reply listing attack logs, each with attacker uid and name, stolen gold and mana, a timestamp,
 * an attack data string and a GameConfigs.Outcome.
 */
using gameConfig;
namespace dtos.toClient
{
    public class ListAttacksResultDTO : BaseToClientDTO
    {
        public AttackLog[] attacks;

        public class AttackLog
        {
            public long attackerUid;
            public string attackerName;
            public int stolenGold;
            public int stolenMana;
            public long timestamp;
            public string attackData;
            public GameConfigs.Outcome outcome;
        }
    }
}
