// Stand-in for the Unity engine: application state, scene loading by name, data paths.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Hands scene loads to EngineHost by name, and an index outside its scene order becomes a name
	/// such as #7; isEditor and isPlaying are fixed at false and true.
	/// </summary>
	public static class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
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

		// Nothing is drawn: the picture is a blank PNG of the screen's size times superSize.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int w = Screen.width * Math.Max(1, superSize), h = Screen.height * Math.Max(1, superSize);
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, w);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
			header[8] = 8; header[9] = 2;
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				// Each row is a filter byte of 0 plus three zero bytes per RGB pixel, so the image
				// is black.
				var row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			using (var f = File.Create(filename))
			{
				f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				Chunk(f, "IHDR", header);
				Chunk(f, "IDAT", pixels.ToArray());
				Chunk(f, "IEND", new byte[0]);
			}
			Debug.Log("CaptureScreenshot: " + filename + " (" + w + "x" + h + ", blank: nothing is drawn)");
		}

		static void Chunk(Stream f, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(8 + data.Length), ~crc);
			f.Write(b, 0, b.Length);
		}
	}
}
