extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Shared setup: a temporary persistent data folder whose clientConfig.xml points the game at this machine.</summary>
public static class GameTest
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	/// <summary>A port on 127.0.0.1 where nothing answers.</summary>
	public const int ClosedPort = 9;

	[ModuleInitializer]
	internal static void Init()
	{
		Directory.CreateDirectory(DataPath);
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
		new Thread(() => gameServer.Run(port)) { IsBackground = true }.Start();
		PointAt(port);
		return port;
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
