// Stand-in for the Unity engine: application state, scene loading by name, data paths.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, false); }
		public static void LoadLevel(int index) { EngineHost.RequestLoad(SceneName(index), false); }
		public static void LoadLevelAdditive(string name) { EngineHost.RequestLoad(name, true); }
		public static void LoadLevelAdditive(int index) { EngineHost.RequestLoad(SceneName(index), true); }
		static string SceneName(int index) { return index >= 0 && index < EngineHost.s_SceneOrder.Count ? EngineHost.s_SceneOrder[index] : "#" + index; }

		// $UNITY_PERSISTENT_DATA_PATH, else ./PersistentData; created when first asked for.
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath { get { return persistentDataPath; } }

		public static void Quit() { EngineHost.Quit(); }

		// Nothing is drawn, so there is no picture to save: the request is logged.
		public static void CaptureScreenshot(string filename, int superSize) { Debug.Log("CaptureScreenshot: " + filename + " (no picture: nothing is drawn)"); }
	}
}
