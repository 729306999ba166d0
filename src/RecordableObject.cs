/*
 * Ties a game object's state to an attack recording, in either record or replay mode. When
 * recording, InitForRecord classifies the object by the components it carries and stores its
 * static features in a RecordObjectData. OnRecordTick then appends rounded snapshots of position,
 * rotation, health and aim, and OnEventTriggered appends timed events. When replaying,
 * InitForReplay rebuilds the object from that data, OnReplayTick interpolates between the two
 * ticks around the current time, and OnReplayEvents fires each event whose time has come. The
 * component fields found during init decide which parts of each tick and event apply to this
 * object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RecordableObject : GameViewBehaviour , IRecordEventHandler {

	private AttackRecordManager.RecordObjectData recordData;

	private AttackRecordManager.Mode recordMode = AttackRecordManager.Mode.REPLAY;

	private DestroyablePiece dp;

	private FlyingSoldierController soldier;

	private Projectile ammo;

	private ConstructionPiece piece;

	private BuildingPiece building;

	private Room room;

	private ConnectionPoint connectionPoint;

	private Burnable burnable;

	private GroundLevelFloorPiece groundPiece;

	private ShootingDefense defense;

	private bool finished;

	/// <summary>
	/// Stamps the given id onto the data before the main record setup. The main overload replaces
	/// only an empty id, so a non-empty guid passed here is kept.
	/// </summary>
	public void InitForRecord(AttackRecordManager.RecordObjectData data, string guid){
		data.id = guid;
		InitForRecord (data);
	}

	/// <summary>
	/// Appends a string pair to the object-wide feature list. A repeated key is appended again, and
	/// the lookup below returns the first match.
	/// </summary>
	private void SetFeatureValue(string key, object value){
		recordData.features.Add (new KeyValuePair<string, string> (key, value.ToString ()));
	}

	private string GetFeatureValue(string key){
		return recordData.features.Find (x => x.Key == key).Value;
	}

	/// <summary>
	/// RecordTickData is a struct, so it is passed by ref; without ref the added feature would land
	/// on a copy and be lost. The array is rebuilt on every call, and a null array becomes a
	/// one-element array.
	/// </summary>
	private void SetFeatureValue(ref AttackRecordManager.RecordTickData tick, string key, object value){
		List<AttackRecordManager.TickFeature> features = tick.features == null ? new List<AttackRecordManager.TickFeature>() : tick.features.ToList ();
		AttackRecordManager.TickFeature newFeature = new AttackRecordManager.TickFeature ();
		newFeature.name = key;
		newFeature.value = value.ToString();
		features.Add (newFeature);
		tick.features = features.ToArray ();
	}

	private string GetFeatureValue(AttackRecordManager.RecordTickData tick, string key){
		return tick.features.ToList().Find (x => x.name == key).value;
	}

	/// <summary>
	/// Components are probed in a fixed order, and each match overwrites objectType and subType, so
	/// the last matching component wins. For example, an object with both BuildingPiece and
	/// ConstructionPiece is recorded as PIECE.
	/// </summary>
	public void InitForRecord(AttackRecordManager.RecordObjectData data){
		recordMode = AttackRecordManager.Mode.RECORD;
		recordData = data;
		dp = GetComponent<DestroyablePiece>();

		// An empty id is replaced by the DestroyablePiece id through GetId, or stays empty if that
		// component is absent; a null id is left as it is.
		if (data.id != null && data.id.Length == 0) {
			data.id = GetId ();
		}

		building = GetComponent<BuildingPiece> ();
		if(building!=null){
			data.objectType = AttackRecordManager.RecordableType.BUILDING;
			data.subType = building.type.ToString ();
			data.level = building.buildingLevel;

			// Stored as a string, so replay reads it back with bool.Parse. A building that is
			// still upgrading is recorded as not built.
			SetFeatureValue ("BUILT", building.isBuilt && !building.isUpgrading);
		}

		piece = GetComponent<ConstructionPiece> ();
		if(piece!=null){
			data.objectType = AttackRecordManager.RecordableType.PIECE;
			data.subType = piece.type.ToString ();
			data.level = piece.pieceLevel;

			SetFeatureValue ("LENGTH", piece.pieceLength);
			SetFeatureValue ("ROOF", piece.isRoof);
			SetFeatureValue ("FLOOR", piece.isFloor);
			SetFeatureValue ("BATTLEMENT", piece.isBattlement);
			SetFeatureValue ("BATTLEMENT_LEFT", piece.showLeftBattlement);
			SetFeatureValue ("BATTLEMENT_RIGHT", piece.showRightBattlement);
		}

		groundPiece = GetComponent<GroundLevelFloorPiece> ();
		if(groundPiece!=null){
			data.objectType = AttackRecordManager.RecordableType.GROUND_FLOOR_PIECE;
			data.subType = string.Empty;

			SetFeatureValue ("LENGTH", groundPiece.pieceLength);
		}

		soldier = GetComponent<FlyingSoldierController> ();
		if(soldier!=null){
			data.objectType = AttackRecordManager.RecordableType.TROOP;
			data.subType = soldier.type.ToString ();
			data.level = soldier.level;
		}

		ammo = GetComponent<Projectile> ();
		if(ammo!=null){
			data.objectType = AttackRecordManager.RecordableType.AMMO;
			data.subType = ammo.type.ToString ();
			data.level = 0;
		}

		room = GetComponent<Room> ();
		if(room!=null){
			// Room geometry is serialized to JSON in data.data, and InitForReplay parses it back
			// into vectors, indices and colours.
			data.data = NetworkManager.objectToJSONString(room.roomVectorData);
			data.objectType = AttackRecordManager.RecordableType.BACKDROP;
			data.subType = (!room.hasRoom ? "BACK" : "ROOM_BACK");
		}

		connectionPoint = GetComponent<ConnectionPoint> ();
		if(connectionPoint!=null){
			data.objectType = AttackRecordManager.RecordableType.CONNECTION_POINT;
			data.subType = (!connectionPoint.isRoofTop ? string.Empty : "ROOF_TOP");
			// Records only whether a breakable hinge exists, as "True" or "False", so that replay
			// can add one.
			data.data = (GetComponent<BreakableHingeJointController> () != null).ToString ();
		}

		burnable = GetComponent<Burnable> ();

		defense = GetComponent<ShootingDefense> ();

		// Reached when no probed component set a subtype and the incoming data had none, so the
		// object cannot be classified for replay.
		if(data.subType == null){
			throw new System.InvalidOperationException ();
		}
	}

	/// <summary>
	/// The first tick sets the starting pose, so data.ticks must hold at least one entry. Features
	/// stored by InitForRecord are read back by key and parsed, so each key recorded for a
	/// component type must be present here.
	/// </summary>
	public void InitForReplay(AttackRecordManager.RecordObjectData data, string id){
		recordMode = AttackRecordManager.Mode.REPLAY;
		recordData = data;
		transform.position = data.ticks[0].position;
		transform.eulerAngles = data.ticks[0].rotation;
		dp = GetComponent<DestroyablePiece>();

		building = GetComponent<BuildingPiece> ();
		if(building!=null){
			building.buildingLevel = data.level;
			// Visuals are refreshed once after the level is applied and again after the built flag
			// is set.
			building.GetComponent<BuildingLevelGfx>().UpdateVisuals();
			building.isBuilt = bool.Parse(GetFeatureValue("BUILT"));

			building.GetComponent<BuildingLevelGfx>().UpdateVisuals();
		}

		piece = GetComponent<ConstructionPiece> ();
		if(piece!=null){
			piece.pieceLevel = data.level;
			piece.SetRotation (transform.eulerAngles.z);
			piece.SetLength (float.Parse(GetFeatureValue("LENGTH")));
			piece.isFloor = bool.Parse (GetFeatureValue ("FLOOR"));
			piece.isBattlement = bool.Parse (GetFeatureValue ("BATTLEMENT"));
			piece.showLeftBattlement = bool.Parse (GetFeatureValue ("BATTLEMENT_LEFT"));
			piece.showRightBattlement = bool.Parse (GetFeatureValue ("BATTLEMENT_RIGHT"));

			// Roof takes precedence over floor when setting up the placer; battlement endings are
			// applied independently of both.
			if ( bool.Parse(GetFeatureValue ("ROOF") ) ) {
				piece.placer.SetAsRoof();
			} else if (piece.isFloor) {
				piece.placer.SetAsFloor();
			}

			if ( piece.isBattlement ) {
				piece.placer.SetRoofEndings(piece.showLeftBattlement, piece.showRightBattlement );
			}
		}

		groundPiece = GetComponent<GroundLevelFloorPiece> ();
		if(groundPiece!=null){
			groundPiece.SetLength (float.Parse(GetFeatureValue("LENGTH")));
			groundPiece.placer.SetAsFloor ();
		}

		soldier = GetComponent<FlyingSoldierController> ();
		if(soldier!=null){
			soldier.level = data.level;
			// A replayed soldier is registered with the HUD and gets the troop-spawned effect at
			// its position.
			FindObjectOfType<HudController> ().OnUnitCreated (soldier);

			BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x,y)=>{
				x.SpawnEffect(EffectManager.EffectType.TroopSpawned, transform.position, 1, 0);
			});
		}

		ammo = GetComponent<Projectile> ();

		room = GetComponent<Room> ();
		if(room!=null){


			Material matRoom = null;
			// The subtype chosen at record time from room.hasRoom selects the backdrop material;
			// any other value leaves the material null.
			if(data.subType == "BACK"){
				matRoom = AttackRecordManager.GetSingleton().templates.backdropMaterial;
			} else if(data.subType == "ROOM_BACK"){
				matRoom = AttackRecordManager.GetSingleton().templates.buildingBackdropMaterial;
			}

			Room.VectorsData roomVectorData = NetworkManager.JsonToObject<Room.VectorsData> (data.data);

			GetComponent<MeshRenderer> ().material = matRoom;
			room.SetupMesh (roomVectorData.finalVectors, roomVectorData.indices, roomVectorData.colors, true);
		}

		connectionPoint = GetComponent<ConnectionPoint> ();
		if(connectionPoint!=null){
			connectionPoint.isRoofTop = data.subType == "ROOF_TOP";
			// Connection points are made kinematic, so during replay they move only through the
			// interpolated ticks.
			connectionPoint.GetComponent<Rigidbody2D> ().isKinematic = true;

			if(bool.Parse(data.data)){
				connectionPoint.gameObject.AddComponent<BreakableHingeJointController> ();
			}
		}

		burnable = GetComponent<Burnable> ();
		if(data.subType == null){
			throw new System.InvalidOperationException ();
		}

		defense = GetComponent<ShootingDefense> ();
	}

	/// <summary>
	/// Rounds each component to one decimal: 3.14 becomes 31.4, rounds to 31, then becomes 3.1.
	/// This stops tiny jitter from making otherwise equal ticks differ, which the duplicate check
	/// in OnRecordTick relies on.
	/// </summary>
	private static Vector3 RoundVec3(Vector3 vec){
		return new Vector3 (
			Mathf.Round(vec.x*10f)/10f,
			Mathf.Round(vec.y*10f)/10f,
			Mathf.Round(vec.z*10f)/10f
		);
	}

	/// <summary>
	/// Runs once per recording tick. Health comes from DestroyablePiece, and the soldier's values
	/// overwrite it when both components exist.
	/// </summary>
	public void OnRecordTick(float timeFromStart){
		AttackRecordManager.RecordTickData newData = new AttackRecordManager.RecordTickData();
		newData.position =  RoundVec3(transform.position);
		newData.rotation = RoundVec3 (transform.eulerAngles);

		if(dp!=null){
			newData.maxHealth = dp.forceToEndure;
			newData.damageTaken = dp.forceTaken;
		}

		if(soldier!=null){
			newData.maxHealth = soldier.healthPoints;
			newData.damageTaken = soldier.forceTaken;

			SetFeatureValue (ref newData, "lookingTarget", NetworkManager.objectToJSONString (soldier.lookDirectionTarget));
		}

		if(defense!=null){
			// The aim feature is written only while an aim target exists.
			if(defense.worldAimTarget!=null){
				SetFeatureValue (ref newData, "worldAimTarget", NetworkManager.objectToJSONString (defense.worldAimTarget.Value));
			}
		}

		// Compares the new tick with the last two, with time zeroed; if all three are equal, the last
		// tick is redundant in the middle of a flat run and is dropped. Only its time needs to be
		// kept, which the appended tick supplies.
		if(recordData.ticks.Count > 1){
			// earlierData and middleData are struct copies, so zeroing their times leaves the
			// stored ticks untouched. newData has no time set yet, so it also compares with a zero
			// time. For example, with ticks at 1.00 and 2.00 and a new identical tick at 3.00, the
			// 2.00 tick is removed, leaving 1.00 and 3.00.
			AttackRecordManager.RecordTickData earlierData = recordData.ticks[recordData.ticks.Count-2];
			AttackRecordManager.RecordTickData middleData = recordData.ticks[recordData.ticks.Count-1];
			earlierData.timeFromStart = 0;
			middleData.timeFromStart = 0;
			if(newData.Equals(earlierData) && newData.Equals(middleData)){
				recordData.ticks.RemoveAt (recordData.ticks.Count-1);
			}
		}

		// Rounds to hundredths: 1.234 becomes 123.4, rounds to 123, then becomes 1.23 seconds.
		newData.timeFromStart = Mathf.Round(timeFromStart * 100.0f) / 100.0f;

		recordData.ticks.Add (newData);
	}

	/// <summary>
	/// Runs once per replay frame with the elapsed replay time. The first tick later than that time
	/// is the upper bound and the tick before it is the lower bound. Health and features come from
	/// the lower tick, and the pose is interpolated between the two.
	/// </summary>
	public void OnReplayTick(float timeFromStart){

		// Unity's overloaded equality is true for a destroyed component, so ticks that arrive
		// after Destroy are ignored.
		if(this == null){
			return;
		}
		
		AttackRecordManager.RecordTickData? currentTick = null;
		int currentTickIndex = -1;

		for(int i=0;i<recordData.ticks.Count;i++){
			if(recordData.ticks[i].timeFromStart > timeFromStart){
				currentTick = recordData.ticks[i];
				currentTickIndex = i;
				break;
			}
		}

		// Past the last tick the object is finished: mark it destroyed after 0.2 s, then remove it
		// 0.1 s later so destroy effects can run. This is scheduled once.
		if(currentTick == null){
			if(finished){
				return;
			}
			finished = true;
			DelayThenDo (0.2f, ()=>{
				if(building!=null){
					// Setting damage taken equal to the capacity marks the building fully damaged
					// before the room-damage broadcast.
					building.forceTaken = building.forceToEndure;
					BroadcastToAllGameObjectsWithInterface<IRoomDamagedHandler>((x, y) => {
						x.RoomDamaged(building, 0);
					});
				}

				if(dp!=null){
					dp.OnPieceDestroyed();
				}

				if(soldier!=null){
					soldier.OnSoldierDestroyed();
				}
				
				DelayThenDo(0.1f, ()=>{
					Destroy (gameObject);
				});
			});
			return;
		}
		
		// Before the first tick's time there is no earlier tick, so the object keeps the pose
		// InitForReplay gave it.
		if(currentTickIndex==0){
			return;
		}
		
		AttackRecordManager.RecordTickData newData = currentTick.Value;
		AttackRecordManager.RecordTickData oldData = recordData.ticks[currentTickIndex-1];

		if(soldier!=null){
			soldier.healthPoints = oldData.maxHealth;
			soldier.forceTaken = oldData.damageTaken;
		}
		
		if(dp!=null){
			dp.forceToEndure = oldData.maxHealth;
			dp.forceTaken = oldData.damageTaken;
		}
		
		if(piece!=null){
			// The placer receives the capacity and the remaining strength; for example, 100 and 30
			// taken give 100 and 70.
			piece.placer.UpdateDamage(piece.forceToEndure,piece.forceToEndure - piece.forceTaken);
		}
		
		Vector3 oldPosition = transform.position;
		// The lower tick's time is at most the current time and the upper tick's time is greater,
		// so the denominator is positive and t lies in [0, 1). For example, old 1.00, new 2.00 and
		// now 1.25 give t = 0.25.
		float t = (timeFromStart - oldData.timeFromStart) / (newData.timeFromStart - oldData.timeFromStart);
		transform.position = Vector3.Lerp (oldData.position, newData.position, t);
		// LerpAngle takes the shorter way around, so 350 to 10 passes through 0 rather than back
		// through 180.
		transform.eulerAngles = new Vector3 (
			Mathf.LerpAngle (oldData.rotation.x, newData.rotation.x, t),
			Mathf.LerpAngle (oldData.rotation.y, newData.rotation.y, t),
			Mathf.LerpAngle (oldData.rotation.z, newData.rotation.z, t)
		);

		if(oldData.features!=null){
			if(soldier!=null){

				Vector2 lookingTarget = NetworkManager.JsonToObject<Vector2> (GetFeatureValue(oldData,"lookingTarget"));

				soldier.lookDirectionTarget = lookingTarget;
				// Moving is judged by the displacement during this frame, above 0.05 units.
				soldier.modelAnimator.SetBool ("moving", Vector3.Distance (oldPosition, transform.position) > 0.05f);
			}

			if(defense!=null){
				string aimTarget = GetFeatureValue(oldData,"worldAimTarget");
				if(aimTarget != null){
					defense.worldAimTarget = NetworkManager.JsonToObject<Vector3> (aimTarget);
				}else
				{
					defense.worldAimTarget = null;
				}
			}
		}
	}

	/// <summary>
	/// Consumes events from the head of the list, so they must be stored in time order. Each event
	/// is removed before it is handled, so it plays only once. The recursive call at the end
	/// repeats this until the head event lies in the future, so all events due in one frame fire.
	/// For example, events at 1.0, 1.0 and 2.0 at time 1.5 fire the first two.
	/// </summary>
	public void OnReplayEvents(float timeFromStart){

		if(recordData.events.Count > 0 && recordData.events[0].timeFromStart <=timeFromStart){
			AttackRecordManager.RecordEventData currentEvent = recordData.events[0];
			recordData.events.RemoveAt (0);

			if(soldier!=null){
				if(currentEvent.type == "START_ATTACK"){
					soldier.DoAttackAnimations();
				}

				if(currentEvent.type == "ATTACK"){
					// ATTACK events must carry delay, hitSpotX and hitSpotY as strings that parse
					// as floats.
					KeyValuePair<string, string> delayFeature = currentEvent.features.Find(x=>x.Key=="delay");
					float delay = float.Parse(delayFeature.Value);

					Vector2 hitSpot = new Vector2();

					KeyValuePair<string, string> hitSpotX = currentEvent.features.Find(x=>x.Key=="hitSpotX");
					hitSpot.x = float.Parse(hitSpotX.Value);
					KeyValuePair<string, string> hitSpotY = currentEvent.features.Find(x=>x.Key=="hitSpotY");
					hitSpot.y = float.Parse(hitSpotY.Value);

					soldier.DoAttackEffects(hitSpot, delay);
				}
			}

			if(defense!=null){
				if(currentEvent.type == "FIRE"){
					// FIRE events must carry dist and targetX, targetY and targetZ. The aim is set
					// at once, and the fire effect follows after the defense's attackDelay.
					float dist = float.Parse(currentEvent.features.Find(x=>x.Key=="dist").Value);

					Vector3 worldAimTarget = new Vector3();
					worldAimTarget.x = float.Parse(currentEvent.features.Find(x=>x.Key=="targetX").Value);
					worldAimTarget.y = float.Parse(currentEvent.features.Find(x=>x.Key=="targetY").Value);
					worldAimTarget.z = float.Parse(currentEvent.features.Find(x=>x.Key=="targetZ").Value);

					defense.worldAimTarget = worldAimTarget;
					defense.modelAnimator.SetTrigger("fire");

					DelayThenDo (defense.attackDelay, ()=>{
						defense.DoFireEffect(worldAimTarget, dist);
					});
				}
			}

			if(burnable != null){
				if(currentEvent.type == "START_BURNING"){
					burnable.StartBurning(0.06f);
				}
			}

			// Handled whatever components this object has. The type feature must name a
			// ResourceType; gold gives the gold effect and any other type gives the mana effect.
			if(currentEvent.type == "RESOURCE_LOOTED"){
				Vector2 spawnPos = new Vector2();
				spawnPos.x  = float.Parse(currentEvent.features.Find(x=>x.Key=="spawnPosX").Value);
				spawnPos.y = float.Parse(currentEvent.features.Find(x=>x.Key=="spawnPosY").Value);
				float amount = float.Parse(currentEvent.features.Find(x=>x.Key=="amount").Value);
				ResourceManager.ResourceType type =(ResourceManager.ResourceType) System.Enum.Parse(typeof(ResourceManager.ResourceType), currentEvent.features.Find(x=>x.Key=="type").Value);
				EffectManager.EffectType effectType = type == ResourceManager.ResourceType.GOLD ? EffectManager.EffectType.GoldLooted : EffectManager.EffectType.ManaLooted;

				BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x,y)=>{
					x.SpawnEffect(effectType, spawnPos, amount, 0);
				});
			}

			OnReplayEvents(timeFromStart);
		}
	}

	/// <summary>
	/// Also assigns the dp field as a side effect. Objects without a DestroyablePiece get an empty
	/// id.
	/// </summary>
	public string GetId(){
		dp = GetComponent<DestroyablePiece>();
		if(dp!=null){
			return dp.id;
		}
		return string.Empty;
	}

	/// <summary>
	/// When a recording object is destroyed during the attack view, a final tick is recorded at the
	/// destroy time. On replay, passing that last tick starts the delayed destruction.
	/// </summary>
	protected override void OnDestroy(){
		base.OnDestroy ();

		if (GUIViewController.GetSingleton () != null && GUIViewController.GetSingleton ().currentViewMode == GUIViewController.ViewMode.ATTACK) {
			if (recordMode == AttackRecordManager.Mode.RECORD) {
				AttackRecordManager recordManager = AttackRecordManager.GetSingleton ();
				if (recordManager != null) {
					OnRecordTick (recordManager.GetRecordTime ());
				}
			}
		}
	}

	/// <summary>
	/// Events are kept only while recording and after the manager is initialized. Unlike tick
	/// times, the event time is not rounded. The feature dictionary is copied into a list of pairs.
	/// </summary>
	public void OnEventTriggered(string eventName, Dictionary<string, string> features){
		if (recordMode == AttackRecordManager.Mode.RECORD && AttackRecordManager.GetSingleton ().initialized) {
			AttackRecordManager.RecordEventData newEvent = new AttackRecordManager.RecordEventData();
			newEvent.timeFromStart = AttackRecordManager.GetSingleton().GetRecordTime();
			newEvent.type = eventName;
			newEvent.features = features.ToList();
			recordData.events.Add (newEvent);
		}
	}
}
