/*
 * Records an attack as timed snapshots of recordable objects and plays such a record back. In
 * RECORD mode, OnCastleLoaded pairs every RecordableObject in the scene with a new
 * RecordObjectData and OnSpawn adds later arrivals. Update then ticks them every 0.2 seconds of
 * level time until OnAttackEnded closes the record held in the static data. In REPLAY mode,
 * loading starts half a second after Start by decompressing JSON from the network replay data or a
 * local file. Objects are instantiated as their spawn times pass, and each is driven by the record
 * clock until recordEnded, with Physics2D solver iterations zeroed meanwhile and restored at the
 * end.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using Ionic.Zlib;

public class AttackRecordManager : GameViewBehaviour, ISpawnHandler, IAttackHandler, ICastleLoadedHandler
{
	/// <summary>
	/// Minimum gap in Time.timeSinceLevelLoad seconds between recording ticks.
	/// </summary>
	private const float recordTickInterval = 0.2f;

	private static AttackRecordManager singleton;

	public Mode recorderMode;

	public CastlePrefabTemplates templates;

	private AttackInventory inventory;

	public static RecordData data;

	public bool initialized;

	/// <summary>
	/// Pairs each record entry with its live script. During replay, a key being present means that
	/// entry has already been instantiated.
	/// </summary>
	private Dictionary<RecordObjectData, RecordableObject> objects = new Dictionary<RecordObjectData, RecordableObject>();

	private float lastTick;

	/// <summary>
	/// Starting below zero lets entries spawned at record time 0 appear in the first replay frame,
	/// since spawnedOn &gt; -1.
	/// </summary>
	private float lastFrameTime = -1;
	private float recordStarted;
	private float timeSpent;

	private bool replayEnded;

	/// <summary>
	/// Physics2D solver iterations saved before replay and restored by EndReplay.
	/// </summary>
	private int positionIterations, velocityIterations;

    /// <summary>
    /// Replay clock multiplier, set through SetSpeed; game time itself keeps its scale.
    /// </summary>
    private static float speedUp = 1f;

	public static AttackRecordManager GetSingleton()
	{
		// Found lazily on first use and cached. It stays null if the scene has no instance.
		if (singleton == null)
		{
			singleton = FindObjectOfType<AttackRecordManager>();
		}

		return singleton;
	}

	public static void SetSpeed(float newSpeed)
	{
		speedUp = newSpeed;
	}

	protected override void Awake()
	{
		base.Awake();
		this.templates = GetComponentInChildren<CastlePrefabTemplates>();
		this.inventory = GetComponent<AttackInventory>();
	}

	void Start()
	{
		if (this.recorderMode == Mode.REPLAY)
		{
			// Replay loading waits half a second after Start, while recording waits for the
			// castle-loaded callback.
			0.5f.DelayThenDo(delegate {
				this.OnCastleLoaded();
			});
		}
	}

	void Update()
	{
		if (initialized)
		{
			if (this.recorderMode == Mode.RECORD)
			{
				HandleRecord();
			}
			else if (this.recorderMode == Mode.REPLAY)
			{
				HandleReplay();
			}

			// Record time advances by scaled delta times multiplied by speedUp. It starts
			// only once initialized is set and stops advancing while initialized is false.
			timeSpent += Time.deltaTime * speedUp;
		}
	}

	void HandleRecord(bool force = false)
	{
		float timeSinceLevelLoad = Time.timeSinceLevelLoad;

		// The interval uses unscaled level time while tick timestamps use the record clock.
		// Example: lastTick 1.0 means the next tick happens on the first frame after 1.2.
		if (force || timeSinceLevelLoad > lastTick + recordTickInterval)
		{
			this.lastTick = timeSinceLevelLoad;
			foreach (var recordable in this.objects.Values)
			{
				// Unity's overloaded null check also skips scripts whose objects were destroyed.
				if (recordable != null)
					recordable.OnRecordTick(this.GetRecordTime());
			}
		}
	}

	void HandleReplay()
	{
		if (this.replayEnded)
			return;
		
		float time = GetRecordTime();

		// When the clock reaches recordEnded, final events are delivered, handlers are told, and
		// replayEnded stops further frames.
		if (data.recordEnded <= time)
		{
			foreach (var recordable in this.objects.Values)
			{
				recordable.OnReplayEvents(time);
			}
			this.replayEnded = true;

			BroadcastToAllGameObjectsWithInterface<IReplayHandler>(delegate(IReplayHandler x, bool exists) {
				x.OnReplayEnd();
			});
			this.EndReplay();

			return;
		}

		foreach (var recordObject in data.recordObjects)
		{
			// The window (lastFrameTime, time] plus the ContainsKey check makes each entry spawn
			// exactly once.
			if (!this.objects.ContainsKey(recordObject) && recordObject.spawnedOn > this.lastFrameTime && recordObject.spawnedOn <= time)
			{
				var instance = InstantiateFor(recordObject.objectType, recordObject.subType);

				var rigidbody = instance.GetComponent<Rigidbody2D>();
				if (rigidbody != null)
				{
					// Kinematic bodies are not moved by physics, so position comes only from the
					// replayed ticks.
					rigidbody.isKinematic = true;
				}

				var script = instance.GetComponent<RecordableObject>();
				script.InitForReplay(recordObject, recordObject.id);

				this.objects.Add(recordObject, script);
			}
		}
		
		foreach (var recordable in this.objects.Values)
		{
			recordable.OnReplayTick(time);
			recordable.OnReplayEvents(time);
		}

		this.lastFrameTime = time;
	}

	private void EndReplay()
	{
		// Resets the static speed and the physics iterations changed when the replay was loaded.
		SetSpeed(1);
		Physics2D.positionIterations = positionIterations;
		Physics2D.velocityIterations = velocityIterations;
	}

	public static byte[] Compress(string data)
	{
		return GZipStream.CompressString(data);
	}

	static string Decompress(byte[] data)
	{
		return GZipStream.UncompressString(data);
	}

	private void EndRecord()
	{
		if (initialized)
		{
			data.recordEnded = GetRecordTime();
			HandleRecord(force: true);
			initialized = false;
		}
	}

	public void SerializeData()
	{
		var json = NetworkManager.objectToJSONString(data);
		var bytes = Compress(json);

		// Holds gzip-compressed JSON. REPLAY mode without networking reads the same path.
		File.WriteAllBytes(Application.dataPath + "/attackData.xml", bytes);
	}

	RecordObjectData CreateRecordData()
	{
		var ret = new RecordObjectData();
		// Appends to data.recordObjects immediately, so data must already be created by
		// OnCastleLoaded.
		data.recordObjects.Add(ret);
		return ret;
	}

	public class RecordData
	{
		public float recordEnded;

		public List<RecordObjectData> recordObjects = new List<RecordObjectData>();
		
		public RecordData Clone()
		{
			// Shallow copy, sharing the recordObjects list and its entries.
			return this.MemberwiseClone() as RecordData;
		}
	}

	public class RecordObjectData
	{
		public RecordableType objectType;

		public string subType;

		public int level;

		public string id;

		public float spawnedOn;

		public string data;

		public List<KeyValuePair<string, string>> features = new List<KeyValuePair<string, string>>();

		public List<RecordTickData> ticks = new List<RecordTickData>();

		public List<RecordEventData> events = new List<RecordEventData>();
	}

	public class RecordEventData
	{
		public float timeFromStart;

		public string type;

		public List<KeyValuePair<string, string>> features = new List<KeyValuePair<string, string>>();
	}

	[Serializable]
	public struct RecordTickData
	{
		public float timeFromStart;

		public Vector3 position;

		public Vector3 rotation;

		public float maxHealth;

		public float damageTaken;

		public TickFeature[] features;
	}

	[Serializable]
	public struct TickFeature
	{
		public string name;
		public string value;
	}

	public enum RecordableType
	{
		BUILDING,
		PIECE,
		GROUND_FLOOR_PIECE,
		TROOP,
		AMMO,
		BACKDROP,
		CONNECTION_POINT,
	}

	public float GetRecordTime()
	{
		return timeSpent;
	}

	private GameObject InstantiateFor(RecordableType objectType, string subType)
	{
		if(objectType == RecordableType.BUILDING)
		{
			// subType holds the enum name. Enum.Parse throws on a name it does not know.
			var buildingType = (BuildingPiece.BuildingType) Enum.Parse(typeof(BuildingPiece.BuildingType), subType);
			return (GameObject) Instantiate(templates.GetRoomPrefab(buildingType));
		}
		else if(objectType == RecordableType.PIECE)
		{
			var pieceType = (ConstructionPiece.PieceType) Enum.Parse(typeof(ConstructionPiece.PieceType), subType);
			return (GameObject) Instantiate(templates.GetPiecePrefab(pieceType));
		}
		else if (objectType == RecordableType.GROUND_FLOOR_PIECE)
		{
			return (GameObject) Instantiate(templates.groundLevelFloorPiecePrefab);
		}
		else if (objectType == RecordableType.AMMO || objectType == RecordableType.TROOP)
		{
			var ammoType = (AerialLauncher.AmmoType) Enum.Parse(typeof(AerialLauncher.AmmoType), subType);

			var ammoPrefab = inventory.ammoConfigs.Find(x => x.type == ammoType).ammoPrefab;
			return (GameObject) Instantiate(ammoPrefab);
		}
		else if (objectType == RecordableType.BACKDROP)
		{
			return RoomSolver.CreateRoomObject().gameObject;
		}
		else if (objectType == RecordableType.CONNECTION_POINT)
		{
			return (GameObject) Instantiate(templates.connectionPointTemplate);
		}
		else
			throw new System.ArgumentOutOfRangeException("objectType");
	}

	public void OnCastleLoaded()
	{
		if (this.recorderMode == Mode.RECORD)
		{
			// PvE attacks with networking after the tutorial are not recorded. The return leaves
			// initialized false, so Update, OnSpawn and EndRecord do nothing.
			if (StaticGameUtility.targetCastle.isPve() && GameEditorSettings.NETWORKING_ENABLED && TutorialManager.tutorialState == TutorialManager.TutorialState.Done)
				return;

			recordStarted = Time.timeSinceLevelLoad;

			data = new RecordData();

			// The found objects are copied into a list, each is given a fresh record entry, and
			// then all are stamped with the current record time.
			new List<RecordableObject>(FindObjectsOfType<RecordableObject>()).ForEach(x => {
				this.objects.Add(this.CreateRecordData(), x);
            });

			foreach (var kv in objects)
			{
				kv.Key.spawnedOn = GetRecordTime();
				kv.Value.InitForRecord(kv.Key);
			}

		}
		else if (this.recorderMode == Mode.REPLAY)
		{
			positionIterations = Physics2D.positionIterations;
			velocityIterations = Physics2D.velocityIterations;

			// With zero iterations, the physics solver does nothing to correct positions or
			// velocities during replay.
			Physics2D.positionIterations = 0;
			Physics2D.velocityIterations = 0;

			string toDeserialize = string.Empty;

			if (GameEditorSettings.NETWORKING_ENABLED)
			{
				toDeserialize = Decompress(StaticGameUtility.replayData.attackData);
			}
			else 
			{
				toDeserialize = Decompress(File.ReadAllBytes(Application.dataPath + "/attackData.xml"));
			}
		
			data = NetworkManager.JsonToObject<RecordData>(toDeserialize);

			recordStarted = Time.timeSinceLevelLoad;
		}
		// Set in both modes, which starts Update and the record clock.
		this.initialized = true;
	}

	public void OnSpawn(GameObject go)
	{
		if (this.initialized)
		{
			var script = go.GetComponent<RecordableObject>();
			var objectData = CreateRecordData();

			objectData.spawnedOn = GetRecordTime();

			// Late spawns get a new GUID id and an immediate tick, so their starting state is
			// captured.
			script.InitForRecord(objectData, Guid.NewGuid().ToString());
			script.OnRecordTick(this.GetRecordTime());

			this.objects.Add(objectData, script);
		}
	}

	public void OnAttackStarted(AttackManager attackManager)
	{
	}

	public void OnAttackEnded(AttackManager attackManager, bool victory)
	{
		this.EndRecord();
	}

	public void OnStarAchieved(int stars)
	{
	}

	public enum Mode
	{
		RECORD,
		REPLAY,
	}
}
