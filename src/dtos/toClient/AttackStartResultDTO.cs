/*
 * Reply to an attack start: target castle id, owner name, data string, level, gold and mana.
 */
namespace dtos.toClient
{
    public class AttackStartResultDTO : BaseToClientDTO
    {
        public long castleId;
        public string playerName;
        public string data;
        public int level;
        public int gold;
        public int mana;
    }
}
