extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using dtos.toClient;
using dtos.toServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Shared setup: a new temporary persistent data folder whose clientConfig.xml points the game at this machine.</summary>
public static class GameTest
{
	// A new folder each run: an earlier run's server state on a port taken again would come back.
	public static readonly string DataPath = Directory.CreateTempSubdirectory("game-tests-").FullName;

	/// <summary>A port on 127.0.0.1 where nothing answers.</summary>
	public const int ClosedPort = 9;

	[ModuleInitializer]
	internal static void Init()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		PointAt(ClosedPort);
		Scenes.RegisterAll();
	}

	public static void PointAt(int port)
	{
		ClientConfig.GetConfigs().serverAddress = "http://127.0.0.1:" + port;
	}

	/// <summary>Starts a game server stand-in with a fresh state file on a free port of 127.0.0.1 and points the game at it.</summary>
	public static int StartServer(int minClientVersion = 1)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string state = Path.Combine(DataPath, "server-" + port + ".json");
		server::GameServer gameServer = new server::GameServer(state, minClientVersion);
		HttpListener listener = gameServer.Listen(port);
		new Thread(() => gameServer.Serve(listener)) { IsBackground = true }.Start();
		PointAt(port);
		return port;
	}

	/// <summary>Posts a request to the server stand-in as another client would.</summary>
	public static T Post<T>(int port, string route, object request)
	{
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Net.Http.StringContent body = new System.Net.Http.StringContent(NetworkManager.objectToJSONString(request), System.Text.Encoding.UTF8, "application/json");
			string reply = client.PostAsync("http://127.0.0.1:" + port + "/" + route, body).Result.Content.ReadAsStringAsync().Result;
			return NetworkManager.JsonToObject<T>(reply);
		}
	}

	/// <summary>
	/// A player made on the server past the tutorial (progress Done) with this castle and economy (the seed's when not given) at this castle
	/// level, holding these resources; returns the uid.
	/// </summary>
	public static long PlayerPastTheTutorial(int port, int gold = 1000, int mana = 800, int crystal = 25, SaveGameStateManager.ConstructionData castle = null,
		SaveGameStateManager.EconomyData economy = null, int level = 1)
	{
		long uid = Post<RegisterResultDTO>(port, "Register", new RegisterDTO { clientVersion = 1 }).uid;
		long session = Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
		long cid = Post<CastleLoadResultDTO>(port, "CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = uid, sessionId = session }).castleId;
		Post<BaseToClientDTO>(port, "CastleSave", new CastleSaveDTO { clientVersion = 1, uid = uid, sessionId = session, castleId = cid,
			data = castle == null ? Resources.Load<TextAsset>("InitialConstructionData").text : SaveGameStateManager.ParseData(castle), level = level, tutorialProgress = "Done" });
		Post<BaseToClientDTO>(port, "EconomySave", new EconomySaveDTO { clientVersion = 1, uid = uid, sessionId = session, castleId = cid,
			gold = gold, mana = mana, crystal = crystal,
			economyData = economy == null ? Resources.Load<TextAsset>("InitialEconomyData").text : SaveGameStateManager.ParseData(economy) });
		return uid;
	}

	/// <summary>Forgets the player on this machine, as a first start would: no uid, no saves.</summary>
	public static void NewPlayer()
	{
		ClientConfig.uid = 0;
		ClientConfig.cid = 0;
		PlayerPrefs.DeleteAll();
		NewProcess();
	}

	/// <summary>Clears what a new run of the program would not have in memory.</summary>
	public static void NewProcess()
	{
		StaticGameUtility.dataLoaded = false;
		StaticGameUtility.useSketch = false;
		StaticGameUtility.castleData = null;
		StaticGameUtility.economyData = null;
		StaticGameUtility.username = null;
	}

	/// <summary>Starts the game afresh from the Init scene and runs it for the given game time.</summary>
	public static void Boot(float seconds)
	{
		EngineHost.Reset();
		GameViewBehaviour.currentGameView = GameViewController.GameView.None;
		Application.LoadLevel("Init");
		EngineHost.Run(seconds);
	}
}
