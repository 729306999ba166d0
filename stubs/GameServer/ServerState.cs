// Stand-in for the game server: its players, castles and attacks, kept in one JSON file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using dtos.toClient;
using gameConfig;

public class ServerState
{
	public long nextUid = 1;
	public long nextCid = 1;
	public List<Player> players = new List<Player>();
	public List<Castle> castles = new List<Castle>();
	public List<Attack> attacks = new List<Attack>();

	public class Player
	{
		public long uid;
		public long cid;
		public string username;
		public long sessionId;
		public long lastLogin; // UTC ticks of the login before the current one
	}

	public class Castle
	{
		public long cid;
		public long uid;
		public string data = "";
		public int level = 1;
		public int gold;
		public int mana;
		public int crystal;
		public string economyData = "";
		public string tutorialProgress = "";
		public List<CastleLoadResultDTO.PVELevelInfo> completedPVELevels = new List<CastleLoadResultDTO.PVELevelInfo>();
	}

	public class Attack
	{
		public long attackerUid;
		public long cid;
		public long started; // Unix seconds
		public bool ended;
		public int lootableGold;
		public int lootableMana;
		public GameConfigs.Outcome outcome;
		public int stars;
		public int stolenGold;
		public int stolenMana;
		public long timestamp; // Unix seconds of the end
		public string attackData; // base64 of the gzip-compressed JSON record
	}

	public static ServerState Load(string path, JsonSerializerOptions options)
	{
		if (!File.Exists(path))
			return new ServerState();
		return JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), options);
	}

	public void Save(string path, JsonSerializerOptions options)
	{
		string folder = Path.GetDirectoryName(Path.GetFullPath(path));
		Directory.CreateDirectory(folder);
		File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(this, options));
		File.Move(path + ".tmp", path, true);
	}
}
