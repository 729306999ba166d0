/*
 * Tests for attack recording and replay. Tick and Record build a fixed six-second record. One test
 * round-trips it through the background parser (gzip over JSON); another loads it in the Replay
 * scene and checks its clock at 1X and 2X. Player and BootAs create server accounts through DTO
 * posts and boot the client as one of them. The end-to-end test runs an attack as one player, then
 * as the defender decodes the battle log record, watches it through UI commands and returns to
 * Main.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using dtos.toClient;
using dtos.toServer;

public class ReplayTests
{
	/// <summary>
	/// Every tick has max health 40 and a JSON-valued feature, so nested feature strings are part
	/// of the round trip.
	/// </summary>
	private static AttackRecordManager.RecordTickData Tick(float time, float x, float damage = 0)
	{
		return new AttackRecordManager.RecordTickData { timeFromStart = time, position = new Vector3(x, 0, 0), maxHealth = 40, damageTaken = damage,
			features = new[] { new AttackRecordManager.TickFeature { name = "lookingTarget", value = "{\"x\":1,\"y\":2}" } } };
	}

	/// <summary>A 6 s record: a stone wall taking 10 damage at 2 s, and a stone flung at 1 s from x -10 to 0 at 3 s.</summary>
	private static AttackRecordManager.RecordData Record()
	{
		AttackRecordManager.RecordObjectData wall = new AttackRecordManager.RecordObjectData { objectType = AttackRecordManager.RecordableType.PIECE, subType = "STONE", level = 1 };
		// LENGTH is "4", and every other wall feature is "False".
		foreach (string key in new[] { "LENGTH", "ROOF", "FLOOR", "BATTLEMENT", "BATTLEMENT_LEFT", "BATTLEMENT_RIGHT" })
			wall.features.Add(new KeyValuePair<string, string>(key, key == "LENGTH" ? "4" : "False"));
		// The wall takes its 10 damage at 2 s, and its last tick sits at the record's end, 6 s.
		wall.ticks.AddRange(new[] { Tick(0.1f, 5), Tick(2, 5, 10), Tick(6, 5, 10) });
		AttackRecordManager.RecordObjectData stone = new AttackRecordManager.RecordObjectData { objectType = AttackRecordManager.RecordableType.AMMO, subType = "AMMO_STONE", id = "stone", spawnedOn = 1 };
		// The stone spawns at 1 s. At 1.5 s it is a quarter of the way from -10 to 0, near -7.5,
		// which the replay test checks.
		stone.ticks.AddRange(new[] { Tick(1, -10), Tick(3, 0) });
		stone.events.Add(new AttackRecordManager.RecordEventData { timeFromStart = 2, type = "START_BURNING" });
		AttackRecordManager.RecordData record = new AttackRecordManager.RecordData { recordEnded = 6 };
		record.recordObjects.AddRange(new[] { wall, stone });
		return record;
	}

	[Fact]
	public void ARecordRoundTripsThroughCompressionAndJson()
	{
		AttackRecordManager.RecordData record = Record();
		// The result buffer is filled on another thread, so it is cleared and read only under its
		// lock, so that no earlier bytes mix in.
		lock (AttackRecordParser.result)
			AttackRecordParser.result.Clear();
		AttackRecordParser.StartParsing(record);
		byte[] packed = null;
		// Polling every 10 ms for up to 500 tries waits about 5 s, and the bytes are copied only
		// once some have arrived.
		for (int tries = 0; packed == null && tries < 500; tries++)
		{
			System.Threading.Thread.Sleep(10);
			lock (AttackRecordParser.result)
				packed = AttackRecordParser.result.Count > 0 ? AttackRecordParser.result.ToArray() : null;
		}
		// 0x1f is the first byte of a gzip header, so the output is compressed rather than plain
		// JSON.
		Assert.Equal(0x1f, packed[0]);
		AttackRecordManager.RecordData back = NetworkManager.JsonToObject<AttackRecordManager.RecordData>(Ionic.Zlib.GZipStream.UncompressString(packed));
		// Comparing the JSON of a freshly built record checks every field without relying on
		// equality of the record types.
		Assert.Equal(NetworkManager.objectToJSONString(Record()), NetworkManager.objectToJSONString(back));
		Assert.Equal("4", back.recordObjects[0].features.Find(x => x.Key == "LENGTH").Value);
		Assert.Equal(new Vector3(-10, 0, 0), back.recordObjects[1].ticks[0].position);
		Assert.Equal("lookingTarget", back.recordObjects[1].ticks[1].features[0].name);
	}

	private static Vector3 StonePosition()
	{
		Projectile stone = UnityEngine.Object.FindObjectOfType<Projectile>();
		// NaN stands for "no projectile in the scene", tested with float.IsNaN.
		return stone == null ? new Vector3(float.NaN, 0, 0) : stone.transform.position;
	}

	[Fact]
	public void TheReplayRebuildsTheRecordOnItsClockAndTwoTimesRunsItTwiceAsFast()
	{
		EngineHost.Reset();
		// The replay reads its record from a static field, so it is set before the Replay scene
		// loads.
		StaticGameUtility.replayData = new StaticGameUtility.BattleLogLine { attackData = AttackRecordManager.Compress(NetworkManager.objectToJSONString(Record())) };
		Application.LoadLevel("Replay");
		// At 0.55 s the replay is initialized, the wall has taken no force yet, and the stone, due
		// at 1 s, is absent.
		EngineHost.Run(0.55f);
		AttackRecordManager replay = AttackRecordManager.GetSingleton();
		Assert.True(replay.initialized);
		ConstructionPiece wall = UnityEngine.Object.FindObjectOfType<ConstructionPiece>();
		Assert.Equal(0f, wall.forceTaken);
		Assert.True(float.IsNaN(StonePosition().x));

		// 1X: the stone appears at 1 s and moves between its ticks.
		EngineHost.Run(1.5f);
		// Scene time and record time differ: after about 2.05 s of running, record time is near
		// 1.5.
		Assert.InRange(replay.GetRecordTime(), 1.45f, 1.6f);
		Assert.InRange(StonePosition().x, -8f, -7f);

		// 2X: a second (of game time, and of real time) is two of the record, not four.
		float before = replay.GetRecordTime(), realStart = Time.unscaledTime;
		// SetSpeed(2) makes 1 s of running advance the record by about 2, to near 3.5, past the
		// wall's 10-damage tick at 2 s.
		AttackRecordManager.SetSpeed(2);
		EngineHost.Run(1);
		Assert.InRange(replay.GetRecordTime(), 3.45f, 3.6f);
		Assert.InRange((replay.GetRecordTime() - before) / (Time.unscaledTime - realStart), 1.9f, 2.1f);
		Assert.Equal(10f, wall.forceTaken);
		// Past its last tick the stone goes.
		EngineHost.Run(0.5f);
		Assert.True(float.IsNaN(StonePosition().x));
		// The speed is static, so it is put back to 1 for later tests.
		AttackRecordManager.SetSpeed(1);
	}

	/// <summary>A player on the server past the tutorial with the given castle and gold (and, with troops, "quarters" housing them).</summary>
	private static long Player(int port, string name, string castle, int gold, out long cid, params AerialLauncher.AmmoType[] troops)
	{
		// The posts run in order because each needs a value from the one before: Login needs the
		// uid, and later calls need the session and the castle id.
		long uid = GameTest.Post<RegisterResultDTO>(port, "Register", new RegisterDTO { clientVersion = 1 }).uid;
		long session = GameTest.Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
		cid = GameTest.Post<CastleLoadResultDTO>(port, "CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = uid, sessionId = session }).castleId;
		GameTest.Post<SelectUsernameResultDTO>(port, "SelectUsername", new SelectUsernameDTO { clientVersion = 1, uid = uid, sessionId = session, username = name });
		SaveGameStateManager.ConstructionData data = SaveGameStateManager.ParseStringToConstructionData(castle);
		// The quarters are added only with troops, and each troop is a housing entry pointing at
		// the "quarters" id.
		if (troops.Length > 0)
			data.buildings.Add(new BuildingModel { id = "quarters", buildingType = BuildingPiece.BuildingType.SLEEPING_QUARTERS, isBuilt = true, posX = 20, posY = 1 });
		SaveGameStateManager.EconomyData economy = new SaveGameStateManager.EconomyData();
		foreach (AerialLauncher.AmmoType troop in troops)
			economy.troopHousings.Add(new TroopHousingModel { buildingId = "quarters", type = troop });
		// Marking the tutorial progress "Done" makes the player boot straight into Main, and the
		// given gold amount is saved as both gold and mana.
		GameTest.Post<BaseToClientDTO>(port, "CastleSave", new CastleSaveDTO { clientVersion = 1, uid = uid, sessionId = session, castleId = cid,
			data = SaveGameStateManager.ParseData(data), level = 1, tutorialProgress = "Done" });
		GameTest.Post<BaseToClientDTO>(port, "EconomySave", new EconomySaveDTO { clientVersion = 1, uid = uid, sessionId = session, castleId = cid,
			gold = gold, mana = gold, economyData = SaveGameStateManager.ParseData(economy) });
		return uid;
	}

	private static void BootAs(long uid)
	{
		// Clearing PlayerPrefs and starting a new process makes the boot load this uid's state
		// from the server.
		ClientConfig.uid = uid;
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
	}

	private static string Text(string path)
	{
		return Commands.Find(path).GetComponent<UnityEngine.UI.Text>().text;
	}

	[Fact]
	public void AnAttackIsRecordedAndTheDefenderWatchesItFromTheBattleLogBackToMain()
	{
		// The defender gets the initial construction data and 1000 gold; the attacker gets an
		// empty castle, no gold and one whelp.
		int port = GameTest.StartServer();
		long defenderCid, attackerCid;
		long defender = Player(port, "Bea", Resources.Load<TextAsset>("InitialConstructionData").text, 1000, out defenderCid);
		long attacker = Player(port, "Al", "<ConstructionData/>", 0, out attackerCid, AerialLauncher.AmmoType.WHELP);

		// The attacker sends a whelp at the castle and retreats.
		BootAs(attacker);
		// The attack on the defender's castle is requested before the Attack view is opened.
		NetworkManager.GetSingleton().DoStartAttack(new StaticGameUtility.PlayerCastleToAttack { cid = defenderCid });
		EngineHost.Run(1);
		UnityEngine.Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.Attack, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(4);
		Commands commands = new Commands(TextWriter.Null);
		// The script selects the first troop, waits, taps a world point to send it, and waits for
		// it to act.
		foreach (string line in new[] { "click Attack/Troop1", "wait 1", "tap -8 -2", "wait 4" })
			commands.Execute(line);
		// A wall is knocked far aside for a moment and comes back; another breaks.
		ConstructionPiece[] walls = UnityEngine.Object.FindObjectsOfType<ConstructionPiece>();
		// One wall is moved to (100, 100) for 0.25 s and put back, and another takes its full
		// endurance as damage, so it breaks.
		Vector3 place = walls[0].transform.position;
		walls[0].transform.position = new Vector3(100, 100, 0);
		EngineHost.Run(0.25f);
		walls[0].transform.position = place;
		walls[1].HitDamage(walls[1].forceToEndure, false);
		foreach (string line in new[] { "wait 0.5", "click Attack/Retreat", "wait 3" })
			commands.Execute(line);

		// The defender's log holds the attack with its record: the castle, the whelp's ticks and its attacks.
		BootAs(defender);
		// The defender's boot must bring exactly one battle log entry, whose attack data is
		// gzip-compressed JSON.
		Assert.Single(StaticGameUtility.battleLog);
		AttackRecordManager.RecordData record = NetworkManager.JsonToObject<AttackRecordManager.RecordData>(Ionic.Zlib.GZipStream.UncompressString(StaticGameUtility.battleLog[0].attackData));
		AttackRecordManager.RecordObjectData whelp = record.recordObjects.Single(x => x.objectType == AttackRecordManager.RecordableType.TROOP);
		Assert.Equal("WHELP", whelp.subType);
		Assert.Contains(whelp.events, x => x.type == "ATTACK");
		Assert.True(whelp.ticks.Count > 10);
		// The counts, 6 buildings and 10 pieces, come from the defender's initial castle.
		Assert.Equal(6, record.recordObjects.Count(x => x.objectType == AttackRecordManager.RecordableType.BUILDING));
		Assert.Equal(10, record.recordObjects.Count(x => x.objectType == AttackRecordManager.RecordableType.PIECE));
		// The wall's moment aside is kept, and the harpoon's aim at the whelp.
		Assert.Contains(record.recordObjects.SelectMany(x => x.ticks), x => x.position.x == 100);
		Assert.Contains(record.recordObjects.Single(x => x.subType == "HARPOON_DEF").ticks, x => x.features != null && x.features[0].name == "worldAimTarget");
		// A broken piece stops being recorded, so the earliest last tick among pieces gives the
		// time of the break.
		float broken = record.recordObjects.Where(x => x.objectType == AttackRecordManager.RecordableType.PIECE).Min(x => x.ticks.Last().timeFromStart);

		// The notification shows; the list names the attacker; Watch plays it.
		Assert.True(Commands.Find("Main/BattleLog/Notification/New").activeInHierarchy);
		commands.Execute("click BattleLog");
		// The row shows the attacker's username and the gold that was stolen.
		Assert.Equal("Al", Text("BattleLogList/List/BattleLogRow(Clone)/Attacker"));
		Assert.Equal(StaticGameUtility.battleLog[0].stolenGold.ToString(), Text("BattleLogList/List/BattleLogRow(Clone)/Gold"));
		commands.Execute("click Watch");
		EngineHost.Run(3);
		Assert.Equal("Replay", Application.loadedLevelName);
		Assert.Equal("1X", Text("Replay/Speed/Label"));
		AttackRecordManager replay = AttackRecordManager.GetSingleton();
		float spawned = whelp.spawnedOn;
		// Stepping frame by frame until 1 s past the whelp's spawn makes sure it has appeared,
		// alongside all 6 rebuilt buildings.
		while (replay.GetRecordTime() < spawned + 1)
			EngineHost.Step();
		FlyingSoldierController flier = UnityEngine.Object.FindObjectOfType<FlyingSoldierController>();
		Assert.NotNull(flier);
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<BuildingPiece>().Length);

		// The broken wall falls to rubble once.
		while (replay.GetRecordTime() < broken + 0.5f)
			EngineHost.Step();
		EffectManager.EffectPrefab rubble = UnityEngine.Object.FindObjectOfType<EffectManager>().effectPrefabs.Find(x => x.effectType == EffectManager.EffectType.BuildingRubble);
		// Half a second past the break, exactly one rubble effect is in use.
		Assert.Single(rubble.instances, x => x.inUse);

		// At 2X the rest plays in half the game time, then Main comes back.
		float rest = record.recordEnded - replay.GetRecordTime();
		commands.Execute("click Replay/Speed");
		Assert.Equal("2X", Text("Replay/Speed/Label"));
		float started = Time.unscaledTime;
		while (replay.GetRecordTime() < record.recordEnded)
			EngineHost.Step();
		Assert.InRange(Time.unscaledTime - started, rest / 2 - 0.2f, rest / 2 + 0.2f);
		// After the record ends, 3 s is enough for the game to go back to the Main scene and view.
		EngineHost.Run(3);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
	}
}
