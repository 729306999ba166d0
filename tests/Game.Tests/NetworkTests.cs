/*
 * Runs the game's client side against a fresh local server for each test. The tests cover first
 * and later starts, the server refusing a client that is too old or a castle under attack, and a
 * refused save. The last test needs no server and checks that the game's JSON helpers carry
 * record, vector and color data through a round trip. Saves are sent through NetworkManager and
 * given a second of engine time to complete before the game is restarted with NewProcess and Boot.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;
using dtos.toClient;
using dtos.toServer;

public class NetworkTests
{
	[Fact]
	public void FirstStartRegistersLogsInAndRequestsMain()
	{
		// With a fresh server and NewPlayer clearing uid, cid and prefs, the boot has to register.
		GameTest.StartServer();
		GameTest.NewPlayer();
		GameTest.Boot(5);
		// A nonzero uid and cid show that the server handed out a player and a castle.
		Assert.NotEqual(0, ClientConfig.uid);
		Assert.NotEqual(0, ClientConfig.cid);
		Assert.False(string.IsNullOrEmpty(StaticGameUtility.username));
		Assert.NotNull(StaticGameUtility.castleData);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
		// The boot also initializes both SDKs checked here.
		Assert.True(Facebook.Unity.FB.IsInitialized);
		Assert.True(UnityEngine.Advertisements.Advertisement.isInitialized);
	}

	[Fact]
	public void NextStartLogsInTheSameUidAndGetsBackWhatWasSaved()
	{
		GameTest.StartServer();
		GameTest.NewPlayer();
		GameTest.Boot(5);
		long uid = ClientConfig.uid;
		// Gold 1234 is set before the saves so that they carry it to the server.
		StaticGameUtility.SetResource(ResourceManager.ResourceType.GOLD, 1234);
		NetworkManager.GetSingleton().DoSaveCastle(SaveGameStateManager.ParseData(new SaveGameStateManager.ConstructionData()));
		NetworkManager.GetSingleton().DoSaveEconomy(SaveGameStateManager.ParseData(new SaveGameStateManager.EconomyData()));
		NetworkManager.GetSingleton().SaveTutorialProgress(TutorialManager.TutorialState.Done);
		// One second lets the three saves reach the server.
		EngineHost.Run(1);

		GameTest.NewProcess();
		// Zeroing gold after NewProcess means the 1234 read after the boot cannot be the value
		// left in memory.
		StaticGameUtility.SetResource(ResourceManager.ResourceType.GOLD, 0);
		GameTest.Boot(5);
		// NewProcess does not clear ClientConfig.uid, so the second boot starts as the same
		// player.
		Assert.Equal(uid, ClientConfig.uid);
		Assert.Equal(1234, StaticGameUtility.GetResource(ResourceManager.ResourceType.GOLD));
		Assert.Equal(TutorialManager.TutorialState.Done, TutorialManager.tutorialState);
		// The empty construction saved earlier comes back with no pieces.
		Assert.Empty(StaticGameUtility.castleData.pieces);
	}

	[Fact]
	public void AClientBelowTheServersMinimumVersionIsBlockedAsTooOld()
	{
		// A minimum version of 99 is above the game's version, so the boot ends in ServerBlocks
		// with the too-old title.
		GameTest.StartServer(minClientVersion: 99);
		GameTest.NewPlayer();
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.ServerBlocks, GameViewBehaviour.currentGameView);
		Assert.Equal(GameViewBehaviour.GetLocalizedText("errors.client_too_old.title"), Object.FindObjectOfType<UIOutOfSync>().title.text);
	}

	[Fact]
	public void ALoginWhileTheCastleIsUnderAttackIsBlockedAndASyncErrorThenLetsThePlayerReconnectAtOnce()
	{
		int port = GameTest.StartServer();
		GameTest.NewPlayer();
		GameTest.Boot(5);
		NetworkManager.GetSingleton().DoSaveCastle(SaveGameStateManager.ParseData(new SaveGameStateManager.ConstructionData()));
		EngineHost.Run(1);
		long castleId = ClientConfig.cid;

		// A second player registers and logs in outside the game, then starts an attack on this
		// castle.
		RegisterResultDTO attacker = GameTest.Post<RegisterResultDTO>(port, "Register", new RegisterDTO { clientVersion = 1 });
		LoginResultDTO session = GameTest.Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = attacker.uid });
		AttackStartResultDTO attack = GameTest.Post<AttackStartResultDTO>(port, "AttackStart", new AttackStartDTO { clientVersion = 1, uid = attacker.uid, sessionId = session.sessionId, castleId = castleId });
		Assert.Equal(castleId, attack.castleId);

		GameTest.NewProcess();
		// Clearing process state and booting again hits the login block for a castle under attack.
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.ServerBlocks, GameViewBehaviour.currentGameView);
		Assert.Equal(GameViewBehaviour.GetLocalizedText("errors.player_under_attack.title"), Object.FindObjectOfType<UIOutOfSync>().title.text);

		// The blocked login left no session, so a save is refused: the countdown gives way to the sync error's reconnect.
		NetworkManager.GetSingleton().DoSaveCastle(SaveGameStateManager.ParseData(new SaveGameStateManager.ConstructionData()));
		EngineHost.Run(1);
		// The refused save moves the game to ServerSyncError; Continue reconnects, and with the
		// attack still started on the server, five seconds later it is back in ServerBlocks.
		Assert.Equal(GameViewController.GameView.ServerSyncError, GameViewBehaviour.currentGameView);
		new Commands(System.IO.TextWriter.Null).Execute("click OutOfSync/Continue");
		EngineHost.Run(5);
		Assert.Equal(GameViewController.GameView.ServerBlocks, GameViewBehaviour.currentGameView);
	}

	[Fact]
	public void ARefusedSaveSendsTheGameToTheSyncErrorView()
	{
		GameTest.StartServer();
		GameTest.NewPlayer();
		GameTest.Boot(5);
		// Shifting cid by 1000 makes the save name a castle other than the one the server gave, so
		// the server refuses it and the game moves to ServerSyncError.
		ClientConfig.cid = ClientConfig.cid + 1000;
		NetworkManager.GetSingleton().DoSaveCastle(SaveGameStateManager.ParseData(new SaveGameStateManager.ConstructionData()));
		EngineHost.Run(1);
		Assert.Equal(GameViewController.GameView.ServerSyncError, GameViewBehaviour.currentGameView);
	}

	[Fact]
	public void RecordsVectorsAndFeaturesRoundTripThroughJson()
	{
		AttackRecordManager.RecordData record = new AttackRecordManager.RecordData { recordEnded = 12.5f };
		AttackRecordManager.RecordObjectData recorded = new AttackRecordManager.RecordObjectData { id = "room1", subType = "NEST" };
		// A feature pair, a tick with position and rotation vectors, and Vector2 and Color lists
		// cover the types the JSON helpers must carry.
		recorded.features.Add(new KeyValuePair<string, string>("type", "GOLD"));
		recorded.ticks.Add(new AttackRecordManager.RecordTickData { timeFromStart = 0.2f, position = new Vector3(1, 2, 3), rotation = new Vector3(0, 0, 90) });
		record.recordObjects.Add(recorded);
		Room.VectorsData vectors = new Room.VectorsData();
		vectors.finalVectors.Add(new Vector2(4, 5));
		vectors.colors.Add(Color.red);

		AttackRecordManager.RecordData record2 = NetworkManager.JsonToObject<AttackRecordManager.RecordData>(NetworkManager.objectToJSONString(record));
		Room.VectorsData vectors2 = NetworkManager.JsonToObject<Room.VectorsData>(NetworkManager.objectToJSONString(vectors));
		// A bare Vector3 with a negative fraction is round-tripped on its own, not only inside an
		// object.
		Vector3 vector = NetworkManager.JsonToObject<Vector3>(NetworkManager.objectToJSONString(new Vector3(-1.5f, 2, 0)));

		Assert.Equal(12.5f, record2.recordEnded);
		Assert.Equal("GOLD", record2.recordObjects[0].features[0].Value);
		Assert.Equal(new Vector3(1, 2, 3), record2.recordObjects[0].ticks[0].position);
		Assert.Equal(new Vector2(4, 5), vectors2.finalVectors[0]);
		Assert.Equal(Color.red, vectors2.colors[0]);
		Assert.Equal(new Vector3(-1.5f, 2, 0), vector);
	}
}
