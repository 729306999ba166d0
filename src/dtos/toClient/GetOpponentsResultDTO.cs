/*
 * Reply listing opponent castles as nested CastleInfo entries, each with castle id, owner name,
 * data string, level, gold and mana.
 */
namespace dtos.toClient
{
    public class GetOpponentsResultDTO : BaseToClientDTO
    {
        public CastleInfo[] castles;

        public class CastleInfo
        {
            public long castleId;
            public string playerName;
            public string data;
            public int level;
            public int gold;
            public int mana;
        }
    }
}
