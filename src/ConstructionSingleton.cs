/*
 * Saves and rebuilds a castle made of connection points, construction pieces and buildings under
 * this object, and gates the building of new rooms. SerializeConstruction and SerializeEconomy
 * turn the live scene into save models keyed by string ids. RestoreModel rebuilds the scene from
 * those models in a fixed order, because later steps look up objects made by earlier ones. After
 * loading, it marks roof endings, roof tops and battlements, solves rooms and tells every
 * ICastleLoadedHandler. CanIBuild, BuildBuilding and OnBuildingPlacedSuccessfully form the path
 * for placing a new room, ending in an asynchronous resource charge.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;
using System;
using Ionic.Zip;
using System.Linq;

public class ConstructionSingleton : GameViewBehaviour, IDisplayTutorialDialogHandler, IEnterTutorialStateHandler {
	
	/// <summary>
	/// Result of a build request; CanIBuild and BuildBuilding return Success, TooMany or
	/// NoBuilders.
	/// </summary>
	public enum BuildAttemptResult {
		Success,
		TooMany,
		NoBuilders,
		NoResource
	}

	public ConstructionPiece.PieceType selectedPieceType;
	public CastlePrefabTemplates templates;

	/// <summary>
	/// Cached instance that GetSingleton and Awake share; BuildBuilding also parents new rooms to
	/// its transform.
	/// </summary>
	private static ConstructionSingleton singleton;

	public BoxCollider2D undergroundBuildArea;

	public static GameObject copy;

	/// <summary>
	/// Set when the Welcome tutorial state moves the castle out of view, so that
	/// OnHideTutorialDialog knows to move it back.
	/// </summary>
	private bool castleHiddenForTutorial = false;
	
	/// <summary>
	/// Finds the instance in the scene if none is cached. Unity's bool operator treats a destroyed
	/// object as false, so a destroyed cached instance is also replaced.
	/// </summary>
	public static ConstructionSingleton GetSingleton()
	{
		if(!singleton)
		{
			singleton = FindObjectOfType<ConstructionSingleton>();
		}

		return singleton;
	}

	/// <summary>
	/// Keeps the first instance. Any later copy destroys itself at once and returns before it can
	/// overwrite the cached singleton or its templates.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if(singleton!=null){
			DestroyImmediate(gameObject);
			return;
		}
		singleton = this;
		templates = GetComponentInChildren<CastlePrefabTemplates>();

	}

    /// <summary>
    /// Rebuilds the saved castle only when both construction and economy data exist. Building
    /// counts and the ResourceManager are then set up after any restore has run.
    /// </summary>
    private void Start()
    {
        if (StaticGameUtility.GetCurrentConstructionData() != null && StaticGameUtility.GetCurrentEconomyData() != null) {
			RestoreCopy (StaticGameUtility.GetCurrentConstructionData (), StaticGameUtility.GetCurrentEconomyData (), StaticGameUtility.IsOpponentsCastle());
		}
		UpdateBuildingCounts ();

		if (ResourceManager.GetSingleton () != null) {
			ResourceManager.GetSingleton ().Init ();
		}
    }

    /// <summary>
    /// Clears the current castle and rebuilds it from the given data. When attacking is true, the
    /// economy state is not applied.
    /// </summary>
    public void RestoreCopy(SaveGameStateManager.ConstructionData conData, SaveGameStateManager.EconomyData ecoData, bool attacking)
	{
		// DestroyImmediate is used rather than Destroy, which would only remove the objects at the
		// end of the frame. With Destroy, the old points and rooms would still be found by
		// GetComponentsInChildren in later serialisation and counting.
		foreach(var p in gameObject.GetComponentsInChildren<ConnectionPoint>())
		{
			DestroyImmediate(p.gameObject);
		}
		foreach(var rooms in gameObject.GetComponentsInChildren<BuildingPiece>())
		{
			DestroyImmediate(rooms.gameObject);
		}

		RestoreModel(conData, ecoData, attacking);

		GUIViewController.GetSingleton().OnConstructionInitialized();
		// Initial toggle of physics toggler
		TogglePhysics.GetSingleton().Toggle();
	}

	/// <summary>
	/// Returns the game to a first-launch state. It clears the client ids, the cached castle and
	/// economy data, the save manager and all PlayerPrefs. It then destroys every GameObject,
	/// including this one, and loads the "Init" scene.
	/// </summary>
	public void Reset()
	{
		ClientConfig.uid = 0;
		ClientConfig.cid = 0;
		StaticGameUtility.dataLoaded = false;
		StaticGameUtility.castleData = null;
		StaticGameUtility.economyData = null;

		SaveGameStateManager.Reset();

		PlayerPrefs.DeleteAll();

		foreach(GameObject go in GameObject.FindObjectsOfType<GameObject>())
		{
			// Each Destroy is wrapped so that an exception on one object does not stop the loop
			// over the remaining objects.
			try
			{
				Destroy(go);
			}
			catch
			{

			}
		}

		GameViewController.currentGameView = GameViewController.GameView.None;

		Application.LoadLevel("Init");

	}

	public GameObject GetRoomPrefab(BuildingPiece.BuildingType type)
	{
		return templates.GetRoomPrefab(type);
	}

	public GameObject GetPiecePrefab(ConstructionPiece.PieceType type)
	{
		return templates.GetPiecePrefab(type);
	}

	public GameObject GetConnectionPointPrefab()
	{
		return templates.connectionPointTemplate;	
	}

	public Material GetBackdropMaterial()
	{
		return templates.backdropMaterial;
	}

	public Material GetBuildingBackdropMaterial()
	{
		return templates.buildingBackdropMaterial;
	}

	/// <summary>
	/// Builds a ConstructionData from the children of this object. Each connection point stores its
	/// world position, its foundation flag and its three kinds of joints. Each joint records both
	/// anchors and the id of its connected body. Joint-to-joint links store a ConnectionPoint id,
	/// while hinge and building links store a DestroyablePiece id. This matches the map that
	/// RestoreModel uses for each kind.
	/// </summary>
	public SaveGameStateManager.ConstructionData SerializeConstruction()
	{
		SaveGameStateManager.ConstructionData data = new SaveGameStateManager.ConstructionData ();

		foreach (ConnectionPoint p in gameObject.GetComponentsInChildren<ConnectionPoint>()) {
			ConnectionPointModel model = new ConnectionPointModel ();
			model.id = p.id;
			model.posX = p.gameObject.transform.position.x;
			model.posY = p.gameObject.transform.position.y;
			model.isFoundation = p.isFoundation;

			// Hinge joints
			foreach (BreakableHingeJointController controller in p.GetComponents<BreakableHingeJointController>()) {
				ConnectionPointModel.HingeJointModel joint = new ConnectionPointModel.HingeJointModel ();
				joint.jointAnchorX = controller.controlledJoint.anchor.x;
				joint.jointAnchorY = controller.controlledJoint.anchor.y;
				joint.jointConnectedAnchorX = controller.controlledJoint.connectedAnchor.x;
				joint.jointConnectedAnchorY = controller.controlledJoint.connectedAnchor.y;
				joint.connectedBodyId = controller.controlledJoint.connectedBody.gameObject.GetComponent<DestroyablePiece> ().id;
				model.hingeJoints.Add (joint);
			}

			// Joint To Joint joints
			foreach (BreakableJointToJointController controller in p.GetComponents<BreakableJointToJointController>()) {
				ConnectionPointModel.JointToJointModel joint = new ConnectionPointModel.JointToJointModel ();
				joint.jointAnchorX = controller.controlledJoint.anchor.x;
				joint.jointAnchorY = controller.controlledJoint.anchor.y;
				joint.jointConnectedAnchorX = controller.controlledJoint.connectedAnchor.x;
				joint.jointConnectedAnchorY = controller.controlledJoint.connectedAnchor.y;
				joint.connectedBodyId = controller.controlledJoint.connectedBody.gameObject.GetComponent<ConnectionPoint>().id;
				model.jointToJoints.Add (joint);
			}

			foreach (BreakableBuildingJointController controller in p.GetComponents<BreakableBuildingJointController>()) {
				ConnectionPointModel.BuildingJointModel joint = new ConnectionPointModel.BuildingJointModel ();
				joint.jointAnchorX = controller.controlledJoint.anchor.x;
				joint.jointAnchorY = controller.controlledJoint.anchor.y;
				joint.jointConnectedAnchorX = controller.controlledJoint.connectedAnchor.x;
				joint.jointConnectedAnchorY = controller.controlledJoint.connectedAnchor.y;
				joint.connectedBodyId = controller.controlledJoint.connectedBody.gameObject.GetComponent<DestroyablePiece> ().id;
				model.buildingJoints.Add (joint);
			}


			// Only the ids of pieces are stored. RestoreModel refills the list from these ids
			// after all pieces exist.
			foreach (ConstructionPiece piece in p.pieces) {
				if(piece != null)
					model.pieces.Add (piece.id);
			}
			data.connectionPoints.Add (model);
		}

		foreach (ConstructionPiece p in gameObject.GetComponentsInChildren<ConstructionPiece>()) {

			// Only attempt to save if this piece has a rigidbody.
			// This is because all pieces are just copies that actually
			// have the rigidbodies that are referenced by the connection
			// points as the data holders.
			if (p.gameObject.GetComponent<Rigidbody2D> () == null) {
				continue;
			}

			PieceModel model = new PieceModel ();
			model.id = p.id;
			model.startPointId = p.startPoint.id;
			model.endPointId = p.endPoint.id;
			model.pieceType = p.type;
			model.level = p.pieceLevel;
			model.posX = p.gameObject.transform.position.x;
			model.posY = p.gameObject.transform.position.y;
			model.scaleX = p.gameObject.transform.localScale.x;
			// scaleY holds pieceLength rather than the transform scale. RestoreModel passes it to
			// SetLength.
			model.scaleY = p.pieceLength;
			// These are the raw quaternion components, not Euler angles. RestoreModel rebuilds the
			// quaternion and uses only its z Euler angle.
			model.rotX = p.gameObject.transform.rotation.x;
			model.rotY = p.gameObject.transform.rotation.y;
			model.rotZ = p.gameObject.transform.rotation.z;
			model.rotW = p.gameObject.transform.rotation.w;


			model.mass = p.gameObject.GetComponent<Rigidbody2D> ().mass;

			data.pieces.Add (model);
		}

        // Rooms store their build and upgrade state with their timestamps. Only
        // UnbreakableRoomToPieceJointController joints are saved for a room; the joints that link
        // points to rooms are saved on the connection points.
        foreach (BuildingPiece p in gameObject.GetComponentsInChildren<BuildingPiece>())
        {
            BuildingModel model = new BuildingModel();
            model.id = p.id;
            model.buildingType = p.type;
            model.posX = p.transform.position.x;
            model.posY = p.transform.position.y;
            model.isBuilt = p.isBuilt;
            model.level = p.buildingLevel;

            model.buildingStartedTimestamp = p.buildingStartedTimestamp;
            model.upgradeStartedTimestamp = p.upgradeStartedTimestamp;
            model.isUpgrading = p.isUpgrading;


            foreach (UnbreakableRoomToPieceJointController controller in p.GetComponents<UnbreakableRoomToPieceJointController>())
            {
                BuildingModel.UnbreakableJointModel joint = new BuildingModel.UnbreakableJointModel();
                joint.jointAnchorX = controller.controlledJoint.anchor.x;
                joint.jointAnchorY = controller.controlledJoint.anchor.y;
                joint.jointConnectedAnchorX = controller.controlledJoint.connectedAnchor.x;
                joint.jointConnectedAnchorY = controller.controlledJoint.connectedAnchor.y;
                joint.connectedBodyId = controller.controlledJoint.connectedBody.gameObject.GetComponent<DestroyablePiece>().id;
                model.unbreakableJoints.Add(joint);
            }

            data.buildings.Add(model);
        }

        return data;
	}

	/// <summary>
	/// Writes the economy state of the buildings, each keyed by its DestroyablePiece id.
	/// TroopHousing adds one TroopHousingModel per housed troop, so a building with three troops
	/// gives three entries with the same buildingId.
	/// </summary>
	public SaveGameStateManager.EconomyData SerializeEconomy()
	{
		SaveGameStateManager.EconomyData data = new SaveGameStateManager.EconomyData ();

		foreach (ResourceGenerator p in gameObject.GetComponentsInChildren<ResourceGenerator>()) {
			GeneratorModel model = new GeneratorModel ();
			model.buildingId = p.gameObject.GetComponent<DestroyablePiece> ().id;
			model.resourceType = p.resourceType;
			model.gatherTimestamp = p.gatheredTimestamp;
			data.generators.Add (model);
		}

		foreach (ResourceStorage p in gameObject.GetComponentsInChildren<ResourceStorage>()) {

			StorageModel model = new StorageModel ();
			model.buildingId = p.gameObject.GetComponent<DestroyablePiece> ().id;
			model.resourceType = p.resourceType;
			data.storages.Add (model);

		}

		foreach (TroopHousing p in gameObject.GetComponentsInChildren<TroopHousing>()) {
			string bid = p.gameObject.GetComponent<DestroyablePiece> ().id;
			foreach(AerialLauncher.AmmoType type in p.housedTroops)
			{
				TroopHousingModel model = new TroopHousingModel ();
				model.buildingId = bid;
				model.type = type;
				data.troopHousings.Add (model);
			}
		}

		foreach (TroopTrainer p in gameObject.GetComponentsInChildren<TroopTrainer>()) {
			TroopTrainingModel model = new TroopTrainingModel ();
			model.buildingId = p.gameObject.GetComponent<DestroyablePiece> ().id;
			model.trainingStarted = p.trainingStarted;
			foreach(AerialLauncher.AmmoType type in p.trainingQueue)
			{
				model.queuedTroops.Add(type);	
			}
			data.troopTrainings.Add (model);

		}

		return data;
	}

	/// <summary>
	/// Rebuilds the castle in dependency order. First come connection points (cmap), then pieces,
	/// which need cmap for their end points. Rooms come next and need pieces in dmap for their
	/// joints. All joints follow, needing both maps, then the economy state, which needs rooms in
	/// dmap. Last come the roof and battlement passes, which need the rebuilt piece lists. An id
	/// missing from a map makes the Dictionary indexer throw, and a repeated id makes Add throw.
	/// </summary>
	private void RestoreModel(SaveGameStateManager.ConstructionData data, SaveGameStateManager.EconomyData ecoData, bool attacking)
	{
		Dictionary<string, ConnectionPoint> cmap = new Dictionary<string, ConnectionPoint> ();
		Dictionary<string, DestroyablePiece> dmap = new Dictionary<string, DestroyablePiece>();

		// Create data objects and keep map of id->obj
		GroundPiece initGround = FindObjectOfType<GroundPiece> ();
		// The ground piece already in the scene is registered first, so that saved joints whose
		// connected body is the ground can be resolved through dmap.
		dmap.Add (initGround.id, initGround);

		Debug.Log ("Ground position " + initGround.transform.position);

		Debug.Log ("Parsing connection points, " + data.connectionPoints.Count);
		foreach (ConnectionPointModel model in data.connectionPoints) {
			GameObject actualPoint = GameObject.Instantiate (GetConnectionPointPrefab ());
			actualPoint.transform.parent = gameObject.transform;
			Vector3 pos = new Vector3 (model.posX, model.posY);
			actualPoint.transform.position = pos;

			// Foundation points are made kinematic, which holds them in place while the other
			// points stay dynamic.
			actualPoint.GetComponent<Rigidbody2D> ().isKinematic = model.isFoundation;

			ConnectionPoint script = actualPoint.GetComponent<ConnectionPoint> ();
			script.id = model.id;
			script.isFoundation = model.isFoundation;
			// Cleared so that the point's pieces come only from the saved ids, which are added
			// once all pieces exist.
			script.pieces.Clear ();

			cmap.Add (model.id, script);
		}

		Debug.Log ("Parsing pieces,  " + data.pieces.Count);

		foreach (PieceModel model in data.pieces) {
			ConstructionPiece.PieceType type = model.pieceType;			
			GameObject newPiece = GameObject.Instantiate (GetPiecePrefab (type));

            if (newPiece != null)
            {
				newPiece.transform.parent = gameObject.transform;
				// Pieces start kinematic; the later TogglePhysics call in RestoreCopy runs after
				// the restore.
				newPiece.GetComponent<Rigidbody2D>().isKinematic = true;
				ConstructionPiece script = newPiece.GetComponent<ConstructionPiece>();
				script.pieceLevel = model.level;
				script.id = model.id;
				script.type = type;
				script.startPoint = cmap[model.startPointId];
				script.endPoint = cmap[model.endPointId];


				Vector3 pos = new Vector3(model.posX, model.posY);
				newPiece.transform.position = pos;

				Quaternion rot = new Quaternion(model.rotX, model.rotY, model.rotZ, model.rotW);
				// Only the z rotation is applied, because the construction is planar.
				script.SetRotation(rot.eulerAngles.z);
				script.SetLength(model.scaleY);

				// Init runs after the id, type, end points, rotation and length are set.
				script.Init();

				newPiece.GetComponent<Rigidbody2D>().mass = model.mass;

				dmap.Add(script.id, script);
			}
		}

		Debug.Log ("Parsing buildings, " + data.buildings.Count);

		foreach (BuildingModel model in data.buildings) {
			GameObject prefab = GetRoomPrefab (model.buildingType);

			if (prefab != null) {
				GameObject newBuilding = GameObject.Instantiate (prefab);


				// The prefab's own placeholder and connection point children are removed, because
				// the connection points of a restored castle come only from the saved data.
				foreach(var placeholder in newBuilding.GetComponentsInChildren<ConnectionPointPlaceHolder>())
				{
					DestroyImmediate(placeholder.gameObject);
				}
				foreach(var cp in newBuilding.GetComponentsInChildren<ConnectionPoint>())
				{
					DestroyImmediate(cp.gameObject);
				}

				newBuilding.transform.parent = gameObject.transform;

				newBuilding.GetComponent<DestroyablePiece>().id = model.id;

				// The position starts from the instantiated transform, so the prefab's z value is
				// kept and only x and y come from the save.
				Vector3 pos = newBuilding.transform.position;
				pos.x = model.posX;
				pos.y = model.posY;
				newBuilding.transform.position = pos;

				BuildingPiece script = newBuilding.GetComponent<BuildingPiece>();
				script.isBuilt = model.isBuilt;
				script.buildingStartedTimestamp = model.buildingStartedTimestamp;
				script.buildingLevel = model.level;
				script.upgradeStartedTimestamp = model.upgradeStartedTimestamp;
				script.isUpgrading = model.isUpgrading;

				Rigidbody2D rb = newBuilding.GetComponent<Rigidbody2D> ();
				if(rb != null ){
					rb.isKinematic = true;
				}
				newBuilding.GetComponent<BuildingPiece> ().Init ();


				foreach(var feature in newBuilding.GetComponents<BuildingFeature>())
				{
					feature.Init();
				}

				// Only the first saved unbreakable joint is handled, because of the break at the
				// end of the loop body. A joint is added only when the room has a
				// PieceConnectedMovableBuilding. Its angle limits of 0 to 0 fix the room's
				// rotation relative to the piece.
				if(model.unbreakableJoints != null)
				foreach(BuildingModel.UnbreakableJointModel joint in model.unbreakableJoints)
				{
					DestroyablePiece destroyablePiece = dmap[joint.connectedBodyId];
					PieceConnectedMovableBuilding building = newBuilding.GetComponent<PieceConnectedMovableBuilding>();
					if(building != null)
					{
						UnbreakableRoomToPieceJointController controller = newBuilding.gameObject.AddComponent<UnbreakableRoomToPieceJointController> ();
						HingeJoint2D newJoint = newBuilding.gameObject.AddComponent<HingeJoint2D> ();
						newJoint.connectedBody = destroyablePiece.GetComponent<Rigidbody2D> ();
						newJoint.anchor = new Vector3 (joint.jointAnchorX, joint.jointAnchorY);
						newJoint.connectedAnchor = new Vector3 (joint.jointConnectedAnchorX, joint.jointConnectedAnchorY);
						JointAngleLimits2D angleLimits = new JointAngleLimits2D ();
						angleLimits.min = 0f;
						angleLimits.max = 0f;
						newJoint.limits = angleLimits;
						newJoint.useLimits = true;

						controller.controlledJoint = newJoint;
						building.jointController = controller;
						building.connectedPiece = destroyablePiece;
					}
					break;
				}
				dmap.Add (model.id, newBuilding.GetComponent<BuildingPiece>());

			}
		}

		Debug.Log ("Connectin connection points");

		// Reconstruct connections
		foreach (ConnectionPointModel model in data.connectionPoints) {
			if (!cmap.ContainsKey (model.id)) {
				continue;
			}
			ConnectionPoint point = cmap [model.id];
			if (model.pieces != null)
				foreach (string p in model.pieces) {
					point.pieces.Add (dmap [p] as ConstructionPiece);
				}

			// The hinge joints are built in one of three ways. Foundation points get every saved
			// joint, unbreakable. In BUILD or VALIDATE view, every joint is breakable with the
			// piece's hingeBreakForce. Any other view gets a single unbreakable joint to the first
			// saved piece.
			if(model.hingeJoints != null && model.hingeJoints.Count > 0)
			{
				if (point.isFoundation)
				{
					foreach(var hingeModel in model.hingeJoints)
                    {
						ConstructionPiece cpiece = dmap[hingeModel.connectedBodyId] as ConstructionPiece;
						HingeJoint2D newJoint = point.gameObject.AddComponent<HingeJoint2D>();
						newJoint.connectedBody = cpiece.GetComponent<Rigidbody2D>();
						newJoint.anchor = new Vector3(hingeModel.jointAnchorX, hingeModel.jointAnchorY);
						// The connected anchor is not read from the save. It is put at the end of
						// the piece that touches this point: for a pieceLength of 4, it is (0, 2)
						// when this point is the piece's startPoint and (0, -2) otherwise.
						newJoint.connectedAnchor = new Vector3(0, point == cpiece.startPoint ? cpiece.pieceLength * 0.5f : cpiece.pieceLength * -0.5f);

						BreakableHingeJointController controller = point.gameObject.AddComponent<BreakableHingeJointController>();
						controller.controlledJoint = newJoint;
						controller.breakForce = -1;
						controller.breakAngle = 360f;
					}
				}
				else if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.BUILD || GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.VALIDATE)
				{
					foreach(var hingeModel in model.hingeJoints)
					{
						HingeJoint2D newJoint = point.gameObject.AddComponent<HingeJoint2D>();
						ConstructionPiece connectedPiece = dmap[hingeModel.connectedBodyId] as ConstructionPiece;
						newJoint.connectedBody = connectedPiece.GetComponent<Rigidbody2D>();
						newJoint.anchor = new Vector3(hingeModel.jointAnchorX, hingeModel.jointAnchorY);
						newJoint.connectedAnchor = new Vector3(0, point == connectedPiece.startPoint ? connectedPiece.pieceLength * 0.5f : connectedPiece.pieceLength * -0.5f);						

						BreakableHingeJointController controller = point.gameObject.AddComponent<BreakableHingeJointController>();
						controller.controlledJoint = newJoint;
						controller.breakForce = connectedPiece.hingeBreakForce;
					}
				}
				else
				{		
					// Ok, so this is the tricky part. We must only copy one joint each, to the next object,
					// but we must have the other side in here still, so we must check this.
					HingeJoint2D newJoint = point.gameObject.AddComponent<HingeJoint2D>();
					ConstructionPiece connectedPiece = dmap[model.hingeJoints[0].connectedBodyId] as ConstructionPiece;
					newJoint.connectedBody = connectedPiece.GetComponent<Rigidbody2D>();
					newJoint.anchor = new Vector3(model.hingeJoints[0].jointAnchorX, model.hingeJoints[0].jointAnchorY);
					newJoint.connectedAnchor = new Vector3(0, point == connectedPiece.startPoint ? connectedPiece.pieceLength * 0.5f : connectedPiece.pieceLength * -0.5f);						
					
					BreakableHingeJointController controller = point.gameObject.AddComponent<BreakableHingeJointController>();
					controller.controlledJoint = newJoint;
					controller.breakForce = -1; // unbreakable
					controller.breakAngle = 360f;
				}

				// dmap always holds the ground piece, so a count above 1 means at least one piece
				// or room was restored. This chain links the pieces around a non-foundation point
				// directly to each other, piece to piece.
				if(!point.isFoundation && dmap.Count > 1)
				{
					// The chain starts from the piece of the last saved hinge joint and skips it
					// when it comes up. Each later piece is hinged to the previous one and becomes
					// the next link. For pieces [A, B, C] where B is the last hinge target, this
					// gives B–A and then A–C.
					ConstructionPiece startingPointConnection = dmap[model.hingeJoints.Last().connectedBodyId] as ConstructionPiece;
					foreach (string pieceId in model.pieces)
					{
						if (startingPointConnection.id == pieceId)
						{
							continue;
						}
						ConstructionPiece connectedPiece = dmap[pieceId] as ConstructionPiece;				
						HingeJoint2D newJoint = startingPointConnection.gameObject.AddComponent<HingeJoint2D>();
						newJoint.connectedBody = connectedPiece.GetComponent<Rigidbody2D>();
						// Both anchors sit on the ends of the two pieces that touch this point,
						// worked out the same way as for the point's own hinge joints.
						newJoint.anchor = new Vector3(0, point == startingPointConnection.startPoint ? startingPointConnection.pieceLength * 0.5f : startingPointConnection.pieceLength * -0.5f);
						newJoint.connectedAnchor = new Vector3(0, point == connectedPiece.startPoint ? connectedPiece.pieceLength * 0.5f : connectedPiece.pieceLength * -0.5f);						
					
						newJoint.enableCollision = false;
						BreakableHingeJointController controller = startingPointConnection.gameObject.AddComponent<BreakableHingeJointController>();
						controller.controlledJoint = newJoint;
						controller.breakForce = startingPointConnection.hingeBreakForce;
						controller.breakAngle = startingPointConnection.hingeBreakAngle;
						controller.motorTorque = startingPointConnection.hingeMotorTorque;
						JointAngleLimits2D limits = new JointAngleLimits2D();
						limits.max = 0;
						limits.min = 0;
						newJoint.limits = limits;
						newJoint.useLimits = true;

						controller.motorTorque *= 1f;
						startingPointConnection = connectedPiece;
					}
				}
			}

			// Links from a point to a room get a very high break force, a break angle of 360 and a
			// motor torque of 10000.
			if(model.buildingJoints != null)
			foreach (ConnectionPointModel.BuildingJointModel buildingModel in model.buildingJoints) {
				HingeJoint2D newJoint = point.gameObject.AddComponent<HingeJoint2D> ();
				newJoint.connectedBody = dmap [buildingModel.connectedBodyId].GetComponent<Rigidbody2D> ();
				newJoint.anchor = new Vector3 (buildingModel.jointAnchorX, buildingModel.jointAnchorY);
				newJoint.connectedAnchor = new Vector3 (buildingModel.jointConnectedAnchorX, buildingModel.jointConnectedAnchorY);
				BreakableBuildingJointController controller = point.gameObject.AddComponent<BreakableBuildingJointController> ();
				controller.controlledJoint = newJoint;
				controller.breakForce = 100000000;
				controller.breakAngle = 360f;
				controller.motorTorque = 10000;
			}
			// Joint-to-joint links connect two connection points, so the connected body is looked
			// up in cmap, not dmap. They break at a force of 500.
			if(model.jointToJoints != null)
			foreach (ConnectionPointModel.JointToJointModel jointModel in model.jointToJoints) {
				HingeJoint2D newJoint = point.gameObject.AddComponent<HingeJoint2D> ();
				newJoint.connectedBody = cmap [jointModel.connectedBodyId].GetComponent<Rigidbody2D> ();
				newJoint.anchor = new Vector3 (jointModel.jointAnchorX, jointModel.jointAnchorY);
				newJoint.connectedAnchor = new Vector3 (jointModel.jointConnectedAnchorX, jointModel.jointConnectedAnchorY);
				BreakableJointToJointController controller = point.gameObject.AddComponent<BreakableJointToJointController> ();
				controller.controlledJoint = newJoint;
				controller.breakForce = 500;
			}

        }

		// When attacking another player's castle, the generator timestamps and troop state are not
		// restored.
		if (attacking == false) {
			Debug.Log ("Parsing generators");

			foreach (GeneratorModel resGenerator in ecoData.generators) {
				DestroyablePiece maybeBuilding = dmap [resGenerator.buildingId];
				ResourceGenerator gen = maybeBuilding.GetComponent<ResourceGenerator> ();
				gen.gatheredTimestamp = resGenerator.gatherTimestamp;
			}
		}

		Debug.Log ("Parsing troops");

		if (attacking == false) {
			foreach (TroopHousingModel resHousing in ecoData.troopHousings) {
				DestroyablePiece housingBuilding = dmap [resHousing.buildingId];
				TroopHousing housing = housingBuilding.GetComponent<TroopHousing> ();
				housing.housedTroops.Add (resHousing.type);
				// No need to immediately update production.
			}

			// trainingStarted is set before SetupTraining is called with the saved queue.
			foreach (TroopTrainingModel resTraining in ecoData.troopTrainings) {
				DestroyablePiece trainerBuilding = dmap [resTraining.buildingId];
				TroopTrainer trainer = trainerBuilding.GetComponent<TroopTrainer> ();
				trainer.trainingStarted = resTraining.trainingStarted;
				trainer.SetupTraining (resTraining.queuedTroops);
			}
		}
       


		// Find roofs
		foreach (var cp in cmap) {
			ConnectionPoint point = cp.Value;
			if (point.pieces.Count(p => p != null) > 0 || point.secondaryPoints.Count(sp => sp != null) > 0) {
                continue;
            }
			ConnectionPoint newPrimaryPoint = null;
			foreach (var secondaryCp in cmap) {
				
				ConnectionPoint secondary = secondaryCp.Value;
				if (point != secondary) {
					Vector3 p1 = point.transform.position;
					p1.z = 0;
					Vector3 p2 = secondary.transform.position;
					p2.z = 0;
					if (Vector3.Distance (p1, p2) < 1f) {
						
						// Basically this is for 2-floored spaces
						if(newPrimaryPoint != null && secondary.pieces.Count(p => p != null) <= 0) {
							continue;
						}
						
						newPrimaryPoint = secondary;
					}
				}
			}
			if (newPrimaryPoint != null) {
				point.primaryPoint = newPrimaryPoint;
				point.primaryPoint.secondaryPoints.Add (point);
			}
		}


		// Roof conversion, roof endings and battlements are only worked out outside BUILD view.
		if (GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD) {
			// Find things that open/close to roof, and find correct renders
			foreach (var gameObj in dmap.Values) {
				var piece = gameObj as ConstructionPiece;
				if (piece != null) {
					piece.CheckAndMaybeConvertToRoof ();
				}
			}


			// Now go through and find roof endings!
			foreach (var cp in cmap.Values) {
				// For each point, this counts its roof pieces and horizontal roof pieces and finds
				// the piece whose direction is closest to straight up. The angle is measured from
				// up, so 0 means above and 180 means below.
				int count = 0;
				float minPieceAngle = 180;
				bool minPieceRoof = false;
				int countHorizontal = 0;
				foreach (var piece in cp.pieces) {
					var angle = Vector2.Angle (Vector2.up, piece.transform.position - cp.transform.position);
					angle = Mathf.Min (angle, 360 - angle);
					if (piece.isRoof) {
						count++;
						if (piece.IsHorizontal ()) {
							countHorizontal++;
						}
					}
					if (angle < minPieceAngle) {
						minPieceAngle = angle;
						minPieceRoof = piece.isRoof;
					}
					if (Helper.IsClose (angle, 0)) {
						Vector3 piecePosition = piece.transform.position;
						if (piecePosition.y > cp.transform.position.y) {
							cp.hasPieceStraightUp = true;
						}
					}
				}
				cp.hasAdjacentHorizontal = countHorizontal > 1;

				// A point with exactly one roof piece, where the piece closest to straight up is a
				// roof, is the end of a roof.
				if (count == 1) {
					if (minPieceRoof) {
						cp.name = "RoofEnding";
						cp.isRoofEnding = true;
					}
				}

				// With two or more roof pieces, a smallest angle above 90.5 means every piece
				// points below the horizontal. For example, roof pieces at 120 and 130 degrees
				// make the point a roof top.
				if (count >= 2) {
					if (minPieceRoof && minPieceAngle > 90.5f) {
						cp.name = "RoofTop";
						cp.SetAsRoofTop ();
					}
				}
			}



			// Now go back through and and figure out battlements
			foreach (var piece in dmap.Values) {
				var cpiece = piece as ConstructionPiece;
				if(cpiece != null && cpiece.isRoof && cpiece.IsHorizontal())
				{
					cpiece.isBattlement = true;
					Vector3 startPos = cpiece.GetStartPoint().transform.position;
					Vector3 endPos = cpiece.GetEndPoint().transform.position;
					ConnectionPoint leftPoint = startPos.x < endPos.x ? cpiece.GetStartPoint() : cpiece.GetEndPoint();
					ConnectionPoint rightPoint = startPos.x > endPos.x ? cpiece.GetStartPoint() : cpiece.GetEndPoint();
					bool showLeftBattlement = !(leftPoint.hasPieceStraightUp || leftPoint.hasAdjacentHorizontal);
					bool showRightBattlement = !(rightPoint.hasPieceStraightUp || rightPoint.hasAdjacentHorizontal);
					cpiece.showLeftBattlement = showLeftBattlement;
					cpiece.showRightBattlement = showRightBattlement;
					cpiece.placer.SetRoofEndings(showLeftBattlement, showRightBattlement);
				}
			}
		}

        //Solve rooms
        RoomSolver.SolveRooms(GetSingleton().GetBackdropMaterial(), GetSingleton().GetBuildingBackdropMaterial());

        // Runs last, so that the handlers see the fully restored castle with its rooms solved.
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICastleLoadedHandler>((x,y) => { x.OnCastleLoaded();});
    }

	/// <summary>
	/// In the editor, this always succeeds. Otherwise, any type except BUILDER needs a free
	/// builder. The current count must also stay below the sum of the limits from all
	/// ConstructionEnablers. For example, two rooms of a type and two enablers allowing 1 each give
	/// 2 &gt;= 2, which returns TooMany.
	/// </summary>
	public BuildAttemptResult CanIBuild(BuildingPiece.BuildingType type)
    {
		// The editor needs to be able to override this function
		if(GameEditorSettings.IS_EDITOR)
        {
			// In the editor, we need to be able to
			// get this first builder even when there 
			// are 0 builders, so we return true
			return BuildAttemptResult.Success;
        }

		// Check if there is a builder available
		if (type != BuildingPiece.BuildingType.BUILDER && !Builder.HasBuilderFree())
        {
			return BuildAttemptResult.NoBuilders;
        }

		var numberOfBuildingTypeAndLimit = GetBuildingCountAndLimit(type);
		if(numberOfBuildingTypeAndLimit.Key >= numberOfBuildingTypeAndLimit.Value)
		{
			return BuildAttemptResult.TooMany;
		}


		return BuildAttemptResult.Success;
	}

	/// <summary>
	/// Outside the editor, the CanIBuild result is returned as soon as it fails. On success, the
	/// room is created under the singleton at z 0 and its construction is started. It is then
	/// attached to the pointer for placement. No resources are charged here; that happens in
	/// OnBuildingPlacedSuccessfully.
	/// </summary>
	public BuildAttemptResult BuildBuilding(BuildingPiece.BuildingType type, Vector3 pos, out BuildingPiece newPiece)
	{
		GameObject buildingPrefab = GetRoomPrefab(type);
        newPiece = null;

		if(!GameEditorSettings.IS_EDITOR) {
			var maybeResult = CanIBuild(type);
			if(maybeResult != BuildAttemptResult.Success)
			{
				return maybeResult;
			}
		}

		var newBuilding = Instantiate(buildingPrefab);				
		newBuilding.transform.parent = singleton.transform;
		pos.z = 0;
		newBuilding.transform.position = pos;

		var buildingScript = newBuilding.GetComponent<BuildingPiece>();
		buildingScript.StartConstruction();

		//This first building is attached to the mouse
		newBuilding.GetComponent<MovableObject>().StartWithMove();

		newPiece = newBuilding.GetComponent<BuildingPiece>();
		// C# does not allow an out parameter inside a lambda, so the piece is copied into a local
		// first.
		var receivingPiece = newPiece;
		BroadcastToAllGameObjectsWithInterface<IBuildRoomHandler>((x, y) => x.OnRoomBuilt(receivingPiece));
		LoggingHelper.Logger.Log("build_room", new Dictionary<string, object>() {{"room", type}});

		return BuildAttemptResult.Success;
	}

	/// <summary>
	/// Charges the level 1 cost of the placed room asynchronously, and BuildingBuilt receives the
	/// result. The IBuildHandler broadcast runs right away, before that result arrives.
	/// </summary>
	public void OnBuildingPlacedSuccessfully(BuildingPiece piece)
	{
		var config = Configurations.GetSingleton().GetBuildingConfigurations(piece.type, 1);
		ResourceManager.GetSingleton().AsyncTryConsumeResource(config.costResource, config.buildingCost,
		                                                       x => BuildingBuilt(x, piece));

		BroadcastToAllGameObjectsWithInterface<IBuildHandler>((x, y) => x.OnBuildConfirmed(piece));

	}

	/// <summary>
	/// When the charge fails, the placed room is destroyed at once and the handlers are asked to
	/// show the room choices again.
	/// </summary>
	private void BuildingBuilt(bool successful, BuildingPiece piece)
	{
		if(successful)
		{
			PlayWorldSoundEvent("room.build_complete", piece.transform.position);
		}
		else
		{
			DestroyImmediate(piece.gameObject);
			BroadcastToAllGameObjectsWithInterface<IBuildShowRoomsHandler>((x, y) => x.OnReturnRooms());
		}
	}

	/// <summary>
	/// Returns the number of rooms of this type in the whole scene as Key, and the sum of
	/// GetAllowedAmount over all ConstructionEnablers as Value. With no enablers, the limit is 0.
	/// </summary>
	public KeyValuePair<int, int> GetBuildingCountAndLimit(BuildingPiece.BuildingType type) {
		var buildingPieceCounter = 0;
		foreach(var building in FindObjectsOfType<BuildingPiece>())
		{
			if(building.type == type)
			{
				buildingPieceCounter++;
			}
		}

		var building_limit_counter = 0;
		foreach(var enabler in FindObjectsOfType<ConstructionEnabler>())
		{
			building_limit_counter += enabler.GetAllowedAmount(type);
		}
		return new KeyValuePair<int, int>(buildingPieceCounter,building_limit_counter);
	}

    /// <summary>
    /// The highest level allowed by any enabler, or 0 when no enabler exists.
    /// </summary>
    public int GetBuildingLevelLimit(BuildingPiece.BuildingType type)
    {
        var max_level = 0;
        foreach (var enabler in FindObjectsOfType<ConstructionEnabler>())
        {
            max_level = Mathf.Max(max_level, enabler.GetAllowedLevel(type));
        }
        return max_level;
    }


	/// <summary>
	/// Runs GetBuildingCountAndLimit once for each value of BuildingType.
	/// </summary>
	private void UpdateBuildingCounts () {
		foreach (BuildingPiece.BuildingType type in Enum.GetValues(typeof(BuildingPiece.BuildingType))) {
			GetBuildingCountAndLimit(type);
		}
	}

	/// <summary>
	/// On Welcome, the castle is moved 10000 units up, out of view, and the flag is set so it can
	/// be brought back.
	/// </summary>
	public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
	{
		if(newState == TutorialManager.TutorialState.Welcome)
		{
			transform.position = new Vector3(0, 10000f, 0);
			castleHiddenForTutorial = true;
		}
	}

	public void OnDisplayTutorialDialog(TutorialDialogController.TutorialCharacter character, string dialogKey, bool blockInteraction, bool requireTaskCompletionToContinue, bool keepBlocking, bool displayOnTopLeft, bool displayOnBottomRight, bool keepAfterComplete){}
	/// <summary>
	/// Puts a castle hidden by the tutorial back at (0, 0.5, 0) when a tutorial dialog is hidden.
	/// </summary>
	public void OnHideTutorialDialog()
	{
		if(castleHiddenForTutorial)
		{
			transform.position = new Vector3(0, 0.5f, 0);
		}
	}
}
