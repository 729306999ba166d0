// The start: the host's part of Unity. Registers the scenes, loads "Init", runs frames and the typed commands.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Scenes.RegisterAll();
		Application.LoadLevel("Init");
		EngineHost.Step();
		Commands commands = new Commands(Console.Out);
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (!commands.Execute(line) || EngineHost.QuitRequested)
				break;
		}
		if (!EngineHost.QuitRequested)
			Application.Quit();
		return 0;
	}
}
