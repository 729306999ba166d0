/*
 * Keeps two long identifiers in an XML file under the app's persistent data path, loading it once
 * into a cached Configs and rewriting the whole file whenever either property is set.
 */
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public static class ClientConfig {
	/// <summary>
	/// The setter calls GetConfigs first so the cache exists before StoreConfigs serializes it.
	/// </summary>
	public static long uid { get { return GetConfigs().uid; } set { Configs c = GetConfigs(); c.uid = value; StoreConfigs(); } }
	public static long cid { get { return GetConfigs().cid; } set { Configs c = GetConfigs(); c.cid = value; StoreConfigs(); } }
	private static Configs configs;

	private const string fileName = "/clientConfig.xml";

	/// <summary>
	/// A missing file makes LoadConfigs return null, so a default instance is cached; it reaches
	/// disk only on the next property set.
	/// </summary>
	public static Configs GetConfigs() {
		if (configs == null)
			configs = LoadConfigs();
		if (configs == null)
			configs = new Configs();
		return configs;
	}

	private static Configs LoadConfigs() {
		string filePath = Application.persistentDataPath;
		Debug.Log("Loading clientConfig from " + filePath);
		if (File.Exists(filePath + fileName)) {
			// Closed even when the XML does not deserialize.
			using (FileStream file = File.OpenRead(filePath + fileName)) {
				XmlSerializer reader = new XmlSerializer(typeof(Configs));

				Configs settings = new Configs();
				// An empty file skips deserialization and yields a default Configs.
				if (file.Length != 0) {
					settings = (reader.Deserialize(file)) as Configs;
				}
				file.Dispose();
				Debug.Log("clientConfig loaded");
				return settings;
			}
		} else {
			return null;
		}
	}

	private static void StoreConfigs() {
		string filePath = Application.persistentDataPath;
		XmlSerializer writer = new XmlSerializer(typeof(Configs));

		using (Stream file = File.Open(filePath + fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {
			// Truncates first, since OpenOrCreate keeps old bytes that a shorter document would
			// leave trailing.
			file.SetLength(0);
			writer.Serialize(file, configs);
			file.Dispose();
		}
	}

	[System.Serializable]
	public class Configs {
		public long uid;
		public long cid;
		public string serverAddress = GameEditorSettings.serverAddress;

	}
}
