using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using dtos.toClient;
using dtos.toServer;
using gameConfig;

/// <summary>
/// Talks to the game server: every request POSTs a DTO as JSON to serverAddress + "/" + route
/// and reads the matching result DTO. Lives on its own object, kept across scene loads.
/// </summary>
public class NetworkManager : GameViewBehaviour, IGameRegisterHandler
{
	private static NetworkManager singleton;

	// Public fields included and read-only properties left out, so Vector2/Vector3/Color round-trip.
	private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions
	{
		IncludeFields = true,
		IgnoreReadOnlyProperties = true,
		NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		Converters = { new KeyValuePairConverter() }
	};

	/// <summary>
	/// Key and Value are read-only properties, which the options leave out, so record features
	/// are written by hand as {"Key":..,"Value":..}.
	/// </summary>
	private class KeyValuePairConverter : JsonConverter<KeyValuePair<string, string>>
	{
		public override KeyValuePair<string, string> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			string key = null;
			string value = null;
			while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
			{
				string name = reader.GetString();
				reader.Read();
				if (name == "Key")
					key = reader.GetString();
				else if (name == "Value")
					value = reader.GetString();
			}
			return new KeyValuePair<string, string>(key, value);
		}

		public override void Write(Utf8JsonWriter writer, KeyValuePair<string, string> pair, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			writer.WriteString("Key", pair.Key);
			writer.WriteString("Value", pair.Value);
			writer.WriteEndObject();
		}
	}

	private long sessionId;

	public static NetworkManager GetSingleton()
	{
		// A destroyed manager (SyncError.RestartGame destroys every object) compares equal to null.
		if (singleton == null)
		{
			GameObject go = new GameObject("NetworkManager");
			DontDestroyOnLoad(go);
			singleton = go.AddComponent<NetworkManager>();
		}
		return singleton;
	}

	public static string objectToJSONString(object obj)
	{
		return JsonSerializer.Serialize<object>(obj, jsonOptions);
	}

	public static T JsonToObject<T>(string json)
	{
		return JsonSerializer.Deserialize<T>(json, jsonOptions);
	}

	/// <summary>
	/// The "version" resource holds the client version as a whole number; anything else reads as 0.
	/// </summary>
	private static int GetClientVersion()
	{
		int version;
		int.TryParse(VersionSetup.GetBundleVersion().Trim(), out version);
		return version;
	}

	/// <summary>
	/// Stamps the version (and, after login, uid and session), posts, and hands the reply to
	/// onReply; no answer or an HTTP error gives null.
	/// </summary>
	private IEnumerator Post<T>(string route, VersionedToServerDTO request, Action<T> onReply) where T : BaseToClientDTO
	{
		request.clientVersion = GetClientVersion();
		BaseToServerDTO session = request as BaseToServerDTO;
		if (session != null)
		{
			session.uid = ClientConfig.uid;
			session.sessionId = sessionId;
		}
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		string url = ClientConfig.GetConfigs().serverAddress.TrimEnd('/') + "/" + route;
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(objectToJSONString(request)), headers);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("Server request " + route + " failed: " + www.error);
			onReply(null);
		}
		else
		{
			onReply(JsonToObject<T>(www.text));
		}
	}

	/// <summary>
	/// A missing or failed reply sends the game to the ServerSyncError view; true when it did.
	/// </summary>
	private bool SyncErrorOnFailure(string route, BaseToClientDTO reply)
	{
		if (reply != null && !reply.failed)
			return false;
		Debug.LogWarning("Server refused " + route + ", out of sync");
		RequestGameView(GameViewController.GameView.ServerSyncError, GameViewController.GameViewChangeSource.System);
		return true;
	}

	private IEnumerator PostSave(string route, VersionedToServerDTO request)
	{
		BaseToClientDTO reply = null;
		yield return Post<BaseToClientDTO>(route, request, x => reply = x);
		SyncErrorOnFailure(route, reply);
	}

	private void ServerBlocks(MessageQueue.ServerBlocksReason reason)
	{
		Debug.LogWarning("Server blocks the client: " + reason);
		BroadcastToAllGameObjectsWithInterface<IServerBlocksHandler>((x, y) => x.OnServerBlocks(reason));
		RequestGameView(GameViewController.GameView.ServerBlocks, GameViewController.GameViewChangeSource.System);
	}

	public void InitNetworking()
	{
		StartCoroutine(DoInitNetworking());
	}

	/// <summary>
	/// Test connection, register when no uid is kept yet, log in, load the castle, then the battle log.
	/// </summary>
	private IEnumerator DoInitNetworking()
	{
		Debug.Log("Connecting to " + ClientConfig.GetConfigs().serverAddress);
		TestConnectionResultDTO test = null;
		yield return Post<TestConnectionResultDTO>("TestConnection", new VersionedToServerDTO(), x => test = x);
		if (test == null)
		{
			BroadcastToAllGameObjectsWithInterface<IGameLoginHandler>((x, y) => x.OnServerNotAvailable());
			yield break;
		}
		if (SyncErrorOnFailure("TestConnection", test))
			yield break;
		if (!test.available)
		{
			ServerBlocks(MessageQueue.ServerBlocksReason.ClientTooOld);
			yield break;
		}

		if (ClientConfig.uid == 0)
		{
			RegisterResultDTO register = null;
			yield return Post<RegisterResultDTO>("Register", new RegisterDTO(), x => register = x);
			if (SyncErrorOnFailure("Register", register))
				yield break;
			ClientConfig.uid = register.uid;
			Debug.Log("Registered as uid " + register.uid);
		}

		LoginDTO loginRequest = new LoginDTO();
		loginRequest.uid = ClientConfig.uid;
		LoginResultDTO login = null;
		yield return Post<LoginResultDTO>("Login", loginRequest, x => login = x);
		if (login != null && login.failed && login.failReason != null && Enum.IsDefined(typeof(MessageQueue.ServerBlocksReason), login.failReason))
		{
			ServerBlocks((MessageQueue.ServerBlocksReason)Enum.Parse(typeof(MessageQueue.ServerBlocksReason), login.failReason));
			yield break;
		}
		if (SyncErrorOnFailure("Login", login))
			yield break;
		sessionId = login.sessionId;
		StaticGameUtility.username = login.username;
		// Kept in Unix seconds like battle log timestamps; 0 when this is the first login.
		StaticGameUtility.lastLogin = login.lastLogin == 0 ? 0 : (new DateTime(login.lastLogin, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

		CastleLoadResultDTO castle = null;
		yield return Post<CastleLoadResultDTO>("CastleLoad", new CastleLoadDTO(), x => castle = x);
		if (SyncErrorOnFailure("CastleLoad", castle))
			yield break;
		ClientConfig.cid = castle.castleId;
		LoadCastle(castle);
		Debug.Log("Login done: " + StaticGameUtility.username + " uid " + ClientConfig.uid + " castle " + ClientConfig.cid + " level " + castle.level
			+ " gold " + castle.gold + " mana " + castle.mana + " crystal " + castle.crystal + " tutorial " + TutorialManager.tutorialState);
		BroadcastToAllGameObjectsWithInterface<IGameLoginHandler>((x, y) => x.OnLoginDone());

		ListAttacksResultDTO attacks = null;
		yield return Post<ListAttacksResultDTO>("ListAttacks", new ListAttacksDTO(), x => attacks = x);
		if (SyncErrorOnFailure("ListAttacks", attacks))
			yield break;
		LoadBattleLog(attacks);
		BroadcastToAllGameObjectsWithInterface<IDisplayBattleLog>((x, y) => x.OnBattleLogLoaded());
	}

	/// <summary>
	/// An empty castle (a new player) leaves the data unloaded, so SaveGameStateManager.LoadState
	/// seeds it from the initial resources.
	/// </summary>
	private void LoadCastle(CastleLoadResultDTO castle)
	{
		StaticGameUtility.castleLevel = castle.level;
		StaticGameUtility.SetResource(ResourceManager.ResourceType.GOLD, castle.gold);
		StaticGameUtility.SetResource(ResourceManager.ResourceType.MANA, castle.mana);
		StaticGameUtility.SetResource(ResourceManager.ResourceType.CRYSTAL, castle.crystal);

		StaticGameUtility.completedPVELevels.Clear();
		if (castle.completedPVELevels != null)
		{
			foreach (CastleLoadResultDTO.PVELevelInfo info in castle.completedPVELevels)
			{
				StaticGameUtility.CompletedPVELevel level = new StaticGameUtility.CompletedPVELevel();
				level.levelId = info.levelId;
				level.lootedGold = info.lootedGold;
				level.lootedMana = info.lootedMana;
				level.stars = info.stars;
				StaticGameUtility.completedPVELevels.Add(level);
			}
		}

		if (!string.IsNullOrEmpty(castle.data))
		{
			StaticGameUtility.castleData = SaveGameStateManager.ParseStringToConstructionData(castle.data);
			SaveGameStateManager.EconomyData economy = string.IsNullOrEmpty(castle.economyData) ? new SaveGameStateManager.EconomyData() : SaveGameStateManager.ParseXMLData<SaveGameStateManager.EconomyData>(castle.economyData);
			// The server's balances count, loot taken by attackers included.
			economy.resourceMaterialModel.goldAmount = castle.gold;
			economy.resourceMaterialModel.manaAmount = castle.mana;
			economy.resourceMaterialModel.crystalAmount = castle.crystal;
			CrystalLottery.info.count = economy.resourceMaterialModel.unpickedCrystalsCount;
			CrystalLottery.info.lastGenerated = economy.resourceMaterialModel.crystalLastGenerated;
			StaticGameUtility.economyData = economy;
			StaticGameUtility.dataLoaded = true;
		}

		TutorialManager.tutorialState = string.IsNullOrEmpty(castle.tutorialProgress) ? TutorialManager.TutorialState.None : (TutorialManager.TutorialState)Enum.Parse(typeof(TutorialManager.TutorialState), castle.tutorialProgress);
		TutorialManager tutorialManager = TutorialManager.GetSingleton();
		if (tutorialManager != null)
			tutorialManager.Init();
	}

	/// <summary>
	/// Attacks since the previous login are new; the records come base64-encoded gzip.
	/// </summary>
	private void LoadBattleLog(ListAttacksResultDTO attacks)
	{
		StaticGameUtility.battleLog.Clear();
		StaticGameUtility.newBattleLog = false;
		if (attacks.attacks == null)
			return;
		foreach (ListAttacksResultDTO.AttackLog attack in attacks.attacks)
		{
			StaticGameUtility.BattleLogLine line = new StaticGameUtility.BattleLogLine();
			line.attackerName = attack.attackerName;
			line.attackerUid = attack.attackerUid;
			line.outcome = attack.outcome;
			line.timestamp = attack.timestamp;
			line.stolenGold = attack.stolenGold;
			line.stolenMana = attack.stolenMana;
			line.attackData = string.IsNullOrEmpty(attack.attackData) ? null : Convert.FromBase64String(attack.attackData);
			line.isNew = attack.timestamp > StaticGameUtility.lastLogin;
			StaticGameUtility.newBattleLog |= line.isNew;
			StaticGameUtility.battleLog.Add(line);
		}
	}

	/// <summary>
	/// The layout goes with no tutorial progress, so the server keeps the last milestone that
	/// SaveTutorialProgress sent.
	/// </summary>
	public void DoSaveCastle(string xml)
	{
		CastleSaveDTO request = new CastleSaveDTO();
		request.castleId = ClientConfig.cid;
		request.data = xml;
		request.level = StaticGameUtility.castleLevel;
		StartCoroutine(PostSave("CastleSave", request));
	}

	/// <summary>
	/// The live balances go beside the economy XML, so loot added since the XML was written counts.
	/// </summary>
	public void DoSaveEconomy(string xml)
	{
		EconomySaveDTO request = new EconomySaveDTO();
		request.castleId = ClientConfig.cid;
		request.gold = StaticGameUtility.GetResource(ResourceManager.ResourceType.GOLD);
		request.mana = StaticGameUtility.GetResource(ResourceManager.ResourceType.MANA);
		request.crystal = StaticGameUtility.GetResource(ResourceManager.ResourceType.CRYSTAL);
		request.economyData = xml;
		StartCoroutine(PostSave("EconomySave", request));
	}

	public void SaveTutorialProgress(TutorialManager.TutorialState state)
	{
		TutorialProgressSaveDTO request = new TutorialProgressSaveDTO();
		request.castleId = ClientConfig.cid;
		request.tutorialProgress = state.ToString();
		StartCoroutine(PostSave("TutorialProgressSave", request));
	}

	public void DoSavePVEInformation(string levelId)
	{
		StaticGameUtility.CompletedPVELevel level = PVEProgressionHelper.GetLevelProgressionInfo(levelId);
		PVELevelCompletedDTO request = new PVELevelCompletedDTO();
		request.levelInfo = new CastleLoadResultDTO.PVELevelInfo();
		request.levelInfo.levelId = level.levelId;
		request.levelInfo.lootedGold = level.lootedGold;
		request.levelInfo.lootedMana = level.lootedMana;
		request.levelInfo.stars = level.stars;
		StartCoroutine(PostSave("PVELevelCompleted", request));
	}

	public void GetOpponents()
	{
		StartCoroutine(DoGetOpponents());
	}

	/// <summary>
	/// Adds the castles not listed yet; listeners hear of it only when there is a castle to show.
	/// </summary>
	private IEnumerator DoGetOpponents()
	{
		GetOpponentsResultDTO reply = null;
		yield return Post<GetOpponentsResultDTO>("GetOpponents", new GetOpponentsDTO(), x => reply = x);
		if (SyncErrorOnFailure("GetOpponents", reply))
			yield break;
		foreach (GetOpponentsResultDTO.CastleInfo info in reply.castles)
		{
			if (StaticGameUtility.attackCastles.Exists(c => c.cid == info.castleId))
				continue;
			StaticGameUtility.PlayerCastleToAttack castle = new StaticGameUtility.PlayerCastleToAttack();
			castle.cid = info.castleId;
			castle.name = info.playerName;
			castle.data = SaveGameStateManager.ParseStringToConstructionData(info.data);
			castle.castleLevel = info.level;
			castle.gold = info.gold;
			castle.mana = info.mana;
			StaticGameUtility.attackCastles.Add(castle);
		}
		StaticGameUtility.opponentCastlesUpdated = Helper.GetTimestamp();
		if (StaticGameUtility.attackCastles.Count > 0)
			BroadcastToAllGameObjectsWithInterface<IOpponetsFetched>((x, y) => x.OpponentCastlesFetched());
	}

	public void DoStartAttack(StaticGameUtility.PlayerCastleToAttack castle)
	{
		StartCoroutine(DoStartAttackRoutine(castle));
	}

	/// <summary>
	/// The server may hand another castle with similar loot when this one cannot be attacked now.
	/// </summary>
	private IEnumerator DoStartAttackRoutine(StaticGameUtility.PlayerCastleToAttack castle)
	{
		AttackStartDTO request = new AttackStartDTO();
		if (castle != null)
		{
			request.castleId = castle.cid;
			request.gold = castle.gold;
			request.mana = castle.mana;
		}
		AttackStartResultDTO reply = null;
		yield return Post<AttackStartResultDTO>("AttackStart", request, x => reply = x);
		if (reply == null)
		{
			SyncErrorOnFailure("AttackStart", reply);
			yield break;
		}
		if (reply.failed)
		{
			BroadcastToAllGameObjectsWithInterface<IFindOpponentHandler>((x, y) => x.OnOpponentNotFound());
			yield break;
		}
		StaticGameUtility.PlayerCastleToAttack target = new StaticGameUtility.PlayerCastleToAttack();
		target.cid = reply.castleId;
		target.name = reply.playerName;
		target.data = SaveGameStateManager.ParseStringToConstructionData(reply.data);
		target.castleLevel = reply.level;
		target.gold = reply.gold;
		target.mana = reply.mana;
		StaticGameUtility.targetCastle = target;
		BroadcastToAllGameObjectsWithInterface<IFindOpponentHandler>((x, y) => x.OnOpponentFound());
	}

	/// <summary>
	/// The tutorial's staged raid: the player's own castle becomes the target, with no server attack.
	/// </summary>
	public void AttackOwnCastle()
	{
		StaticGameUtility.PlayerCastleToAttack own = new StaticGameUtility.PlayerCastleToAttack();
		own.cid = ClientConfig.cid;
		own.name = StaticGameUtility.username;
		own.data = StaticGameUtility.castleData;
		own.castleLevel = StaticGameUtility.castleLevel;
		own.gold = StaticGameUtility.GetResource(ResourceManager.ResourceType.GOLD);
		own.mana = StaticGameUtility.GetResource(ResourceManager.ResourceType.MANA);
		StaticGameUtility.targetCastle = own;
		RequestGameView(GameViewController.GameView.Attack, GameViewController.GameViewChangeSource.System);
	}

	public void AsyncEndAttack(GameConfigs.Outcome outcome, long castleId, int stars, int gold, int mana, AttackRecordManager.RecordData record)
	{
		StartCoroutine(DoEndAttack(outcome, castleId, stars, gold, mana, record));
	}

	/// <summary>
	/// The record is made JSON and gzip on AttackRecordParser's thread, then sent base64-encoded.
	/// </summary>
	private IEnumerator DoEndAttack(GameConfigs.Outcome outcome, long castleId, int stars, int gold, int mana, AttackRecordManager.RecordData record)
	{
		lock (AttackRecordParser.result)
			AttackRecordParser.result.Clear();
		AttackRecordParser.StartParsing(record);
		byte[] compressed = null;
		while (compressed == null)
		{
			yield return null;
			lock (AttackRecordParser.result)
			{
				if (AttackRecordParser.result.Count > 0)
				{
					compressed = AttackRecordParser.result.ToArray();
					AttackRecordParser.result.Clear();
				}
			}
		}

		AttackEndDTO request = new AttackEndDTO();
		request.outcome = outcome;
		request.castleId = castleId;
		request.stars = stars;
		request.gold = gold;
		request.mana = mana;
		request.attackData = Convert.ToBase64String(compressed);
		yield return PostSave("AttackEnd", request);
	}

	/// <summary>
	/// Answers UISelectUsername; a refusal names the language key of its reason.
	/// </summary>
	public void OnUsernameSelected(string username)
	{
		StartCoroutine(DoSelectUsername(username));
	}

	private IEnumerator DoSelectUsername(string username)
	{
		SelectUsernameDTO request = new SelectUsernameDTO();
		request.username = username;
		SelectUsernameResultDTO reply = null;
		yield return Post<SelectUsernameResultDTO>("SelectUsername", request, x => reply = x);
		if (reply == null)
		{
			SyncErrorOnFailure("SelectUsername", reply);
			yield break;
		}
		UISelectUsername selectUsername = FindObjectOfType<UISelectUsername>();
		if (reply.failed)
		{
			selectUsername.OnSelectUsernameFailed(string.IsNullOrEmpty(username) || username.Trim().Length == 0 ? "start.register.fail.empty" : "start.register.fail.taken");
			yield break;
		}
		StaticGameUtility.username = reply.username;
		selectUsername.OnSelectUsernameSuccessful();
	}
}
