// Stand-in for the game server: plain HTTP on 127.0.0.1, one POST route per request DTO of src/dtos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using dtos.toClient;
using dtos.toServer;

public class GameServer
{
	// The same options as NetworkManager on the client.
	static readonly JsonSerializerOptions json = new JsonSerializerOptions {
		IncludeFields = true, IgnoreReadOnlyProperties = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

	// An attack not ended blocks its castle this long, as long as the client's reconnect countdown.
	const long attackSeconds = 180;
	// Share of a defender's gold and mana that an attack may loot.
	const float lootShare = 0.2f;
	const int opponentsPerReply = 10;
	const int battleLogLength = 20;

	readonly string statePath;
	readonly int minClientVersion;
	readonly ServerState state;
	readonly Random random = new Random();
	readonly Dictionary<string, Func<string, BaseToClientDTO>> routes = new Dictionary<string, Func<string, BaseToClientDTO>>();

	static void Main(string[] args)
	{
		int port = int.Parse(Setting(args, 0, "PORT", "5080"));
		var server = new GameServer(Setting(args, 1, "STATE_FILE", "PersistentData/server.json"), int.Parse(Setting(args, 2, "MIN_CLIENT_VERSION", "1")));
		server.Run(port);
	}

	// The argument wins over the environment variable, which wins over the default.
	static string Setting(string[] args, int index, string variable, string fallback)
	{
		if (args.Length > index && args[index].Length > 0)
			return args[index];
		string value = Environment.GetEnvironmentVariable(variable);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}

	public GameServer(string statePath, int minClientVersion)
	{
		this.statePath = statePath;
		this.minClientVersion = minClientVersion;
		state = ServerState.Load(statePath, json);

		Route<VersionedToServerDTO, TestConnectionResultDTO>("TestConnection", TestConnection);
		Route<RegisterDTO, RegisterResultDTO>("Register", Register);
		Route<LoginDTO, LoginResultDTO>("Login", Login);
		Route<CastleLoadDTO, CastleLoadResultDTO>("CastleLoad", CastleLoad);
		Route<CastleSaveDTO, BaseToClientDTO>("CastleSave", CastleSave);
		Route<EconomySaveDTO, BaseToClientDTO>("EconomySave", EconomySave);
		Route<TutorialProgressSaveDTO, BaseToClientDTO>("TutorialProgressSave", TutorialProgressSave);
		Route<SelectUsernameDTO, SelectUsernameResultDTO>("SelectUsername", SelectUsername);
		Route<GetOpponentsDTO, GetOpponentsResultDTO>("GetOpponents", GetOpponents);
		Route<AttackStartDTO, AttackStartResultDTO>("AttackStart", AttackStart);
		Route<AttackEndDTO, BaseToClientDTO>("AttackEnd", AttackEnd);
		Route<ListAttacksDTO, ListAttacksResultDTO>("ListAttacks", ListAttacks);
		Route<PVELevelCompletedDTO, BaseToClientDTO>("PVELevelCompleted", PVELevelCompleted);
	}

	public void Run(int port)
	{
		Serve(Listen(port));
	}

	// Started before anything connects: a connection during HttpListener.Start() makes it throw.
	public HttpListener Listen(int port)
	{
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/ state " + statePath + " minimum client version " + minClientVersion);
		return listener;
	}

	public void Serve(HttpListener listener)
	{
		while (true)
			Answer(listener.GetContext());
	}

	// One request at a time, so the handlers never share the state with another thread.
	void Answer(HttpListenerContext context)
	{
		string route = context.Request.Url.AbsolutePath.Trim('/');
		int status = 200;
		string text;
		Func<string, BaseToClientDTO> handler;
		if (context.Request.HttpMethod != "POST" || !routes.TryGetValue(route, out handler)) {
			status = 404;
			text = "no route POST /" + route;
		} else {
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			try {
				BaseToClientDTO reply = handler(body);
				text = JsonSerializer.Serialize(reply, reply.GetType(), json);
			} catch (JsonException e) {
				status = 400;
				text = e.Message;
			}
		}
		Console.WriteLine(route + " " + status + " " + (text.Length > 200 ? text.Substring(0, 200) + "..." : text));
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	// Checks the client version for every route and, for requests after login, that uid and
	// sessionId name a player's current session; the handler gets that player.
	void Route<TRequest, TReply>(string name, Func<TRequest, ServerState.Player, TReply> handler)
		where TRequest : VersionedToServerDTO where TReply : BaseToClientDTO, new()
	{
		routes[name] = body => {
			TRequest request = JsonSerializer.Deserialize<TRequest>(body, json) ?? throw new JsonException("empty request");
			if (request.clientVersion < minClientVersion && typeof(TReply) != typeof(TestConnectionResultDTO))
				return Refused<TReply>("ClientTooOld");
			ServerState.Player player = null;
			var session = request as BaseToServerDTO;
			if (session != null) {
				player = FindPlayer(session.uid);
				if (player == null || session.sessionId == 0 || player.sessionId != session.sessionId)
					return Refused<TReply>("NoSession");
			}
			return handler(request, player);
		};
	}

	static TReply Refused<TReply>(string reason) where TReply : BaseToClientDTO, new()
	{
		TReply reply = new TReply();
		reply.failed = true;
		var login = reply as LoginResultDTO;
		if (login != null)
			login.failReason = reason;
		return reply;
	}

	void Save()
	{
		state.Save(statePath, json);
	}

	static long Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	ServerState.Player FindPlayer(long uid)
	{
		return state.players.Find(p => p.uid == uid);
	}

	ServerState.Castle CastleOf(ServerState.Player player)
	{
		return state.castles.Find(c => c.cid == player.cid);
	}

	// The castle only when it is the player's own.
	ServerState.Castle OwnCastle(ServerState.Player player, long castleId)
	{
		return castleId == player.cid ? CastleOf(player) : null;
	}

	bool UnderAttack(long cid)
	{
		return state.attacks.Any(a => a.cid == cid && !a.ended && Now() - a.started < attackSeconds);
	}

	bool Attackable(ServerState.Castle castle, ServerState.Player attacker)
	{
		return castle.uid != attacker.uid && !string.IsNullOrEmpty(castle.data) && !UnderAttack(castle.cid);
	}

	static int Lootable(int amount)
	{
		return (int)(Math.Max(0, amount) * lootShare);
	}

	string NameOf(long uid)
	{
		ServerState.Player player = FindPlayer(uid);
		return player == null ? string.Empty : player.username;
	}

	// Server available to this client: false when the client is older than the minimum.
	TestConnectionResultDTO TestConnection(VersionedToServerDTO request, ServerState.Player none)
	{
		return new TestConnectionResultDTO { available = request.clientVersion >= minClientVersion };
	}

	RegisterResultDTO Register(RegisterDTO request, ServerState.Player none)
	{
		var player = new ServerState.Player { uid = state.nextUid++, cid = state.nextCid++ };
		player.username = "Player" + player.uid;
		state.players.Add(player);
		state.castles.Add(new ServerState.Castle { cid = player.cid, uid = player.uid });
		Save();
		return new RegisterResultDTO { uid = player.uid, username = player.username };
	}

	// Starts a new session; the reply carries the time of the login before this one.
	LoginResultDTO Login(LoginDTO request, ServerState.Player none)
	{
		ServerState.Player player = FindPlayer(request.uid);
		if (player == null)
			return Refused<LoginResultDTO>("UnknownPlayer");
		if (UnderAttack(player.cid))
			return Refused<LoginResultDTO>("PlayerUnderAttack");
		var reply = new LoginResultDTO { uid = player.uid, username = player.username, lastLogin = player.lastLogin };
		player.sessionId = reply.sessionId = random.NextInt64(1, long.MaxValue);
		player.lastLogin = DateTime.UtcNow.Ticks;
		Save();
		return reply;
	}

	CastleLoadResultDTO CastleLoad(CastleLoadDTO request, ServerState.Player player)
	{
		ServerState.Castle castle = CastleOf(player);
		return new CastleLoadResultDTO {
			castleId = castle.cid, data = castle.data, level = castle.level,
			gold = castle.gold, mana = castle.mana, crystal = castle.crystal,
			economyData = castle.economyData, tutorialProgress = castle.tutorialProgress,
			completedPVELevels = castle.completedPVELevels.ToArray() };
	}

	// A null tutorialProgress leaves the saved one.
	BaseToClientDTO CastleSave(CastleSaveDTO request, ServerState.Player player)
	{
		ServerState.Castle castle = OwnCastle(player, request.castleId);
		if (castle == null)
			return Refused<BaseToClientDTO>("NotYourCastle");
		castle.data = request.data ?? string.Empty;
		castle.level = request.level;
		if (request.tutorialProgress != null)
			castle.tutorialProgress = request.tutorialProgress;
		Save();
		return new BaseToClientDTO();
	}

	BaseToClientDTO EconomySave(EconomySaveDTO request, ServerState.Player player)
	{
		ServerState.Castle castle = OwnCastle(player, request.castleId);
		if (castle == null)
			return Refused<BaseToClientDTO>("NotYourCastle");
		castle.gold = request.gold;
		castle.mana = request.mana;
		castle.crystal = request.crystal;
		castle.economyData = request.economyData ?? string.Empty;
		Save();
		return new BaseToClientDTO();
	}

	BaseToClientDTO TutorialProgressSave(TutorialProgressSaveDTO request, ServerState.Player player)
	{
		ServerState.Castle castle = OwnCastle(player, request.castleId);
		if (castle == null)
			return Refused<BaseToClientDTO>("NotYourCastle");
		castle.tutorialProgress = request.tutorialProgress ?? string.Empty;
		Save();
		return new BaseToClientDTO();
	}

	// Empty names and names of other players (any case) are refused.
	SelectUsernameResultDTO SelectUsername(SelectUsernameDTO request, ServerState.Player player)
	{
		string name = (request.username ?? string.Empty).Trim();
		if (name.Length == 0 || state.players.Any(p => p != player && string.Equals(p.username, name, StringComparison.OrdinalIgnoreCase)))
			return Refused<SelectUsernameResultDTO>("NameRefused");
		player.username = name;
		Save();
		return new SelectUsernameResultDTO { username = name };
	}

	// Other players' built castles not under attack, in random order, with what an attack may loot.
	GetOpponentsResultDTO GetOpponents(GetOpponentsDTO request, ServerState.Player player)
	{
		return new GetOpponentsResultDTO {
			castles = state.castles.Where(c => Attackable(c, player)).OrderBy(c => random.Next()).Take(opponentsPerReply)
				.Select(c => new GetOpponentsResultDTO.CastleInfo {
					castleId = c.cid, playerName = NameOf(c.uid), data = c.data, level = c.level,
					gold = Lootable(c.gold), mana = Lootable(c.mana) }).ToArray() };
	}

	// The named castle when it may be attacked, else the attackable castle whose loot is nearest
	// to the gold and mana the client saw; the castle is under attack until AttackEnd.
	AttackStartResultDTO AttackStart(AttackStartDTO request, ServerState.Player player)
	{
		ServerState.Castle castle = state.castles.Find(c => c.cid == request.castleId);
		if (castle == null || !Attackable(castle, player))
			castle = state.castles.Where(c => Attackable(c, player))
				.OrderBy(c => Math.Abs(Lootable(c.gold) - request.gold) + Math.Abs(Lootable(c.mana) - request.mana)).FirstOrDefault();
		if (castle == null)
			return Refused<AttackStartResultDTO>("NoOpponent");
		var attack = new ServerState.Attack { attackerUid = player.uid, cid = castle.cid, started = Now(),
			lootableGold = Lootable(castle.gold), lootableMana = Lootable(castle.mana) };
		state.attacks.Add(attack);
		Save();
		return new AttackStartResultDTO { castleId = castle.cid, playerName = NameOf(castle.uid), data = castle.data,
			level = castle.level, gold = attack.lootableGold, mana = attack.lootableMana };
	}

	// The loot, at most what the attack could loot, leaves the defender's castle; the attacker's own
	// economy save carries it into theirs. The attack is logged for the defender with its record.
	BaseToClientDTO AttackEnd(AttackEndDTO request, ServerState.Player player)
	{
		ServerState.Attack attack = state.attacks.LastOrDefault(a => a.attackerUid == player.uid && a.cid == request.castleId && !a.ended);
		if (attack == null)
			return Refused<BaseToClientDTO>("NoAttack");
		ServerState.Castle castle = state.castles.Find(c => c.cid == attack.cid);
		attack.stolenGold = Math.Clamp(request.gold, 0, Math.Min(attack.lootableGold, Math.Max(0, castle.gold)));
		attack.stolenMana = Math.Clamp(request.mana, 0, Math.Min(attack.lootableMana, Math.Max(0, castle.mana)));
		castle.gold -= attack.stolenGold;
		castle.mana -= attack.stolenMana;
		attack.ended = true;
		attack.outcome = request.outcome;
		attack.stars = request.stars;
		attack.timestamp = Now();
		attack.attackData = request.attackData;
		Save();
		return new BaseToClientDTO();
	}

	// The latest attacks made on the player's castle, oldest first; timestamps are Unix seconds.
	ListAttacksResultDTO ListAttacks(ListAttacksDTO request, ServerState.Player player)
	{
		List<ServerState.Attack> ended = state.attacks.Where(a => a.cid == player.cid && a.ended).OrderBy(a => a.timestamp).ToList();
		return new ListAttacksResultDTO {
			attacks = ended.Skip(Math.Max(0, ended.Count - battleLogLength)).Select(a => new ListAttacksResultDTO.AttackLog {
				attackerUid = a.attackerUid, attackerName = NameOf(a.attackerUid), stolenGold = a.stolenGold,
				stolenMana = a.stolenMana, timestamp = a.timestamp, attackData = a.attackData, outcome = a.outcome }).ToArray() };
	}

	// The client sends the level's running totals, which replace the saved entry.
	BaseToClientDTO PVELevelCompleted(PVELevelCompletedDTO request, ServerState.Player player)
	{
		if (request.levelInfo == null || string.IsNullOrEmpty(request.levelInfo.levelId))
			return Refused<BaseToClientDTO>("NoLevel");
		ServerState.Castle castle = CastleOf(player);
		castle.completedPVELevels.RemoveAll(l => l.levelId == request.levelInfo.levelId);
		castle.completedPVELevels.Add(request.levelInfo);
		Save();
		return new BaseToClientDTO();
	}
}
