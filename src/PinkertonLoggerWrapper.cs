using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public class PinkertonLogging : GameViewBehaviour, ILogging
{
	private const string PINKERTON_LOG_CONTENT_PATH = "pinkerton_log_content";

	private const string pinkertonAppId = "YOUR_PINKERTON_APP_ID";

	private const string pinkertonAddress = "http://pinkerton.zentalor.example";

	private const string pinkertonPath = "/1/log_event";

	private const string pinkertonPort = "8085";

	private const string PINKERTONSEQ = "PINKERTON_SEQ";

	private const float waitOnFail = 5f;

	private int seq = 1;

	private Queue<string> pinkertonMessageQueue;

	private bool sending;

	private float waitFor;

	private XmlSerializer serializer = new XmlSerializer(typeof(PinkertonLogging.MessageSaveData));

	public PinkertonLogging()
	{
	}

	protected override void Awake()
	{
		this.seq = PlayerPrefs.GetInt(PINKERTONSEQ, 1);
		if (this.seq == 1)
		{
			this.Log("pinkerton_device", new Dictionary<string, object>()
			{
				{ "MODEL", SystemInfo.deviceModel },
				{ "TYPE", SystemInfo.deviceType }
			});
		}
		base.Awake();
		if (this.pinkertonMessageQueue == null)
		{
			this.LoadQueue();
		}
	}

	public void Log(string message)
	{
		this.Log(message, new Dictionary<string, object>());
	}

	public void Log(string message, Dictionary<string, object> content)
	{
		content.Add("_tf_msg", message);
		string devicePrefix = "unk_";
#if UNITY_ANDROID
		devicePrefix = "gp_";
#endif
		content.Add("_tf_device", string.Concat(devicePrefix, LoggingHelper.GetDeviceId()));
		content.Add("_tf_ver", LoggingHelper.GetVersion());
		content.Add("_tf_ts", (int)LoggingHelper.GetTimestamp());
		content.Add("_tf_uid", LoggingHelper.GetUserId());
		content.Add("_tf_session", LoggingHelper.GetSessionId());
		content.Add("_tf_type", "_tf_app_event");
		this.LogPinkertonEvent(content);
	}

	private void LoadQueue()
	{
		string savedQueue = PlayerPrefs.GetString(PINKERTON_LOG_CONTENT_PATH, string.Empty);
		if (savedQueue.Length <= 0)
		{
			this.pinkertonMessageQueue = new Queue<string>();
			return;
		}
		using (MemoryStream memoryStream = new MemoryStream())
		{
			StreamWriter streamWriter = new StreamWriter(memoryStream);
			streamWriter.Write(savedQueue);
			streamWriter.Flush();
			memoryStream.Position = 0;
			PinkertonLogging.MessageSaveData saveData = this.serializer.Deserialize(memoryStream) as PinkertonLogging.MessageSaveData;
			this.pinkertonMessageQueue = new Queue<string>(saveData.messages);
		}
	}

	public void LogView(string viewName)
	{
		this.Log("view_loaded", new Dictionary<string, object>()
		{
			{ "tf_scene", viewName }
		});
	}

	private void LogPinkertonEvent(IDictionary<string, object> content)
	{
		this.seq++;
		PlayerPrefs.SetInt(PINKERTONSEQ, this.seq);
		content.Add("_tf_nr", this.seq);
		JSONObject events = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject eventFields = new JSONObject();
		events.Add(eventFields);
		eventFields.AddField("_tf_app", pinkertonAppId);
		foreach (KeyValuePair<string, object> field in content)
		{
			eventFields.AddField(field.Key, field.Value.ToString());
		}
		if (this.pinkertonMessageQueue == null)
		{
			this.LoadQueue();
		}
		this.pinkertonMessageQueue.Enqueue(events.ToString());
		this.SaveQueue();
	}

	private void SaveQueue()
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			PinkertonLogging.MessageSaveData saveData = new PinkertonLogging.MessageSaveData()
			{
				messages = new List<string>(this.pinkertonMessageQueue)
			};
			this.serializer.Serialize(memoryStream, saveData);
			memoryStream.Flush();
			memoryStream.Position = 0;
			string savedQueue = (new StreamReader(memoryStream)).ReadToEnd();
			PlayerPrefs.SetString(PINKERTON_LOG_CONTENT_PATH, savedQueue);
		}
	}

	private void SendPinkertonMessage(string content)
	{
		this.sending = true;
		Dictionary<string, string> headers = new Dictionary<string, string>()
		{
			{ "Content-Type", "application/json" }
		};
		byte[] bytes = Encoding.UTF8.GetBytes(content.ToCharArray());
		headers.Add("Content-Length", bytes.Length.ToString());
		base.StartCoroutine(this.WaitForFinish(new WWW(pinkertonAddress + ":" + pinkertonPort + pinkertonPath, bytes, headers)));
	}

	private void Update()
	{
		if (!this.sending && this.pinkertonMessageQueue.Count > 0)
		{
			if (Time.time > this.waitFor)
			{
				this.SendPinkertonMessage(this.pinkertonMessageQueue.Peek());
			}
		}
	}

	private IEnumerator<WWW> WaitForFinish(WWW www)
	{
		yield return www;
		this.sending = false;
		if (www.error == null)
		{
			this.pinkertonMessageQueue.Dequeue();
			this.SaveQueue();
		}
		else
		{
			Debug.LogWarning(string.Concat("Pinkerton logging failed: ", www.error, ": ", www.text));
			this.waitFor = Time.time + waitOnFail;
		}
	}

	public class MessageSaveData
	{
		[XmlArrayItem(ElementName="messages")]
		[XmlArray]
		public List<string> messages
		{
			get;
			set;
		}

		public MessageSaveData()
		{
		}
	}
}

public class PinkertonLoggerWrapper : ILogging
{
	private static PinkertonLogging logger;

	public PinkertonLoggerWrapper()
	{
	}

	public static PinkertonLogging GetPinkertonLogger()
	{
		if (logger == null)
		{
			GameObject gameObject = new GameObject("PinkertonLogger");
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			logger = gameObject.AddComponent<PinkertonLogging>();
		}
		return logger;
	}

	public void Log(string message)
	{
		GetPinkertonLogger().Log(message);
	}

	public void Log(string message, Dictionary<string, object> content)
	{
		GetPinkertonLogger().Log(message, content);
	}

	public void LogView(string viewName)
	{
		GetPinkertonLogger().LogView(viewName);
	}
}
