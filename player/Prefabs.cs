// The start's prefabs: castle pieces, connection point, floors, the 17 rooms, HUDs and effects, each built once as an asset. Art stays blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's assets in code and wires them into scene objects: castle templates, the HUD
/// controller and the effect manager. Each asset is built once per name and cached, and
/// AttackPrefabs uses the same cache through Get. The scene objects are new on every call, but the
/// prefabs inside them are shared.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Built assets, keyed by name, for the rest of the process.
	/// </summary>
	private static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

	/// <summary>The asset of the given name, built by build on first use.</summary>
	public static GameObject Get(string name, Action<GameObject> build)
	{
		GameObject prefab;
		// The first request for a name creates the asset and runs build. Later calls return the
		// cached object and ignore their own build, so two different builders under one name both
		// get the first result. The entry is stored only after build returns, so if build throws,
		// nothing is cached and the next call builds again.
		if (!made.TryGetValue(name, out prefab))
		{
			prefab = EngineHost.CreatePrefab(name);
			build(prefab);
			made[name] = prefab;
		}
		return prefab;
	}

	public static int Layer(string name)
	{
		// Unity returns -1 for a layer name that the project does not define.
		return LayerMask.NameToLayer(name);
	}

	private static GameObject Part(string name, Transform parent, string layer = null)
	{
		GameObject go = Scenes.Make(name, parent);
		// When no layer is given, the object keeps the layer that Scenes.Make gave it.
		if (layer != null)
			go.layer = Layer(layer);
		return go;
	}

	/// <summary>A CastlePrefabTemplates on a child of parent (the Construction object, or a replay's record manager).</summary>
	public static CastlePrefabTemplates CastleTemplates(Transform parent)
	{
		// Each call makes a new Templates object, but the pieces, floor, point and rooms come from
		// the cache and are shared. The two materials are new on each call and have a null shader.
		CastlePrefabTemplates t = Scenes.Make<CastlePrefabTemplates>("Templates", parent);
		t.woodPieceTemplate = Piece(ConstructionPiece.PieceType.WOOD);
		t.stonePieceTemplate = Piece(ConstructionPiece.PieceType.STONE);
		// The ground floor gets its own wall model from Placer.
		t.groundLevelFloorPiecePrefab = Get("GroundFloor", go => { go.AddComponent<GroundLevelFloorPiece>().placer = Placer(go.transform); go.AddComponent<RecordableObject>(); });
		t.connectionPointTemplate = Get("ConnectionPoint", ConnectionPoint);
		t.throneRoomTemplate = Room(BuildingPiece.BuildingType.THRONE_ROOM);
		t.sleepingQuartersTemplate = Room(BuildingPiece.BuildingType.SLEEPING_QUARTERS);
		t.alchemistTemplate = Room(BuildingPiece.BuildingType.ALCHEMIST);
		t.mageRoomTemplate = Room(BuildingPiece.BuildingType.MAGE_ROOM);
		t.armoryTemplate = Room(BuildingPiece.BuildingType.ARMORY);
		t.goldGeneratorTemplate = Room(BuildingPiece.BuildingType.GOLD_GENERATOR);
		t.manaGeneratorTemplate = Room(BuildingPiece.BuildingType.MANA_GENERATOR);
		t.goldStorageTemplate = Room(BuildingPiece.BuildingType.GOLD_STORAGE);
		t.manaStorageTemplate = Room(BuildingPiece.BuildingType.MANA_STORAGE);
		t.archersTowerTemplate = Room(BuildingPiece.BuildingType.ARCHERS_TOWER);
		t.fireDefTemplate = Room(BuildingPiece.BuildingType.FIRE_DEF);
		t.iceDefTemplate = Room(BuildingPiece.BuildingType.ICE_DEF);
		t.lightningDefTemplate = Room(BuildingPiece.BuildingType.LIGHTNING_DEF);
		t.builderTemplate = Room(BuildingPiece.BuildingType.BUILDER);
		t.workshopTemplate = Room(BuildingPiece.BuildingType.WORKSHOP);
		t.nestTemplate = Room(BuildingPiece.BuildingType.NEST);
		t.harpoonDefTemplate = Room(BuildingPiece.BuildingType.HARPOON_DEF);
		t.backdropMaterial = new Material((Shader)null) { name = "Backdrop" };
		t.buildingBackdropMaterial = new Material((Shader)null) { name = "BuildingBackdrop" };
		return t;
	}

	/// <summary>The wall model: one set of parts shared by the four lengths of both levels.</summary>
	private static PieceModelPlacer Placer(Transform parent)
	{
		GameObject model = Part("Model", parent);
		// One damage config object serves all four piece lengths, and both levels hold the same
		// level config. A change to any of them shows in all of them.
		PieceModelPlacer.PieceDamageConfig part = new PieceModelPlacer.PieceDamageConfig();
		part.mintCondition = Part("Mint", model.transform);
		// Two segments of the intact model, each with a mesh of its own that PieceModelPlacer stretches.
		for (int i = 1; i <= 2; i++)
		{
			MeshFilter segment = Scenes.Make<MeshFilter>("Segment" + i, part.mintCondition.transform);
			// Offsets of -0.5 and 0.5 stack the two segments about the centre. Segment 1's mesh
			// spans z from -0.5 to 0.5 and segment 2's from -1 to 1.
			segment.transform.localPosition = new Vector3(0f, i - 1.5f, 0f);
			segment.sharedMesh = new Mesh { vertices = new[] { new Vector3(0f, 0f, -0.5f * i), new Vector3(0f, 0f, 0.5f * i) } };
		}
		part.damaged = Part("Damaged", model.transform);
		part.roof = Part("Roof", model.transform);
		part.floor = Part("Floor", model.transform);
		part.battlement = Part("Battlement", model.transform);
		PieceModelPlacer.PieceLevelConfig level = new PieceModelPlacer.PieceLevelConfig();
		level.battlement_end_left = Part("BattlementLeft", model.transform);
		level.battlement_end_right = Part("BattlementRight", model.transform);
		level.piece1 = level.piece2 = level.piece3 = level.piece4 = part;
		PieceModelPlacer placer = model.AddComponent<PieceModelPlacer>();
		placer.levelConfigs = new[] { level, level };
		return placer;
	}

	/// <summary>A wall piece one unit long along its local y; ScalableCollider stretches it. Drawn pieces weigh massPerMeter per unit.</summary>
	public static GameObject Piece(ConstructionPiece.PieceType type)
	{
		// Only STONE builds the stone piece; every other type gets the "WoodPiece" asset.
		bool stone = type == ConstructionPiece.PieceType.STONE;
		return Get(stone ? "StonePiece" : "WoodPiece", go =>
		{
			go.layer = Layer("Pieces");
			GameObject inner = Part("Inner", go.transform, "ConstructionSmalleInner");
			PieceModelPlacer placer = Placer(go.transform);
			go.AddComponent<Rigidbody2D>().mass = stone ? 2f : 1f;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			// The outer box is 0.4 wide and 1 long. The inner box on its own layer is 0.1 by 0.9.
			// A ScalableCollider resizes each of them.
			box.size = new Vector2(0.4f, 1f);
			go.AddComponent<ScalableCollider>().collider2D = box;
			BoxCollider2D innerBox = inner.AddComponent<BoxCollider2D>();
			innerBox.size = new Vector2(0.1f, 0.9f);
			inner.AddComponent<ScalableCollider>().collider2D = innerBox;
			ConstructionPiece piece = go.AddComponent<ConstructionPiece>();
			piece.id = "";
			piece.type = type;
			piece.pieceCollider = box;
			piece.placer = placer;
			piece.damagedSoundKey = stone ? "stone.damaged" : "wood.damaged";
			piece.crashSoundKey = stone ? "stone.crash" : "wood.crash";
			placer.piece = piece;
			go.AddComponent<RecordableObject>();
			// Only wood pieces can burn, and their flames come from AttackPrefabs.BurningEffect.
			if (!stone)
				go.AddComponent<Burnable>().burningEffectPrefab = AttackPrefabs.BurningEffect();
		});
	}

	private static void ConnectionPoint(GameObject go)
	{
		ConnectionPoint point = go.AddComponent<ConnectionPoint>();
		point.id = "";
		point.foundation = Part("Foundation", go.transform);
		point.original = Part("Joint", go.transform);
		point.buildingGfx = Part("BuildingGfx", go.transform);
		point.roofTop = Part("RoofTop", go.transform);
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<CircleCollider2D>().radius = 0.4f;
		// Drawn over the walls, so a tap on a point reaches the point.
		go.AddComponent<MeshRenderer>().sortingOrder = 10;
		Scenes.AddNPCWaypoint(go);
		go.AddComponent<RecordableObject>();
	}

	public static string RoomName(BuildingPiece.BuildingType type)
	{
		// Splits the enum name at underscores and keeps each word's first letter, lowering the
		// rest. GOLD_GENERATOR gives "GoldGenerator", which is also the room's cache key.
		string name = "";
		foreach (string word in type.ToString().Split('_'))
			name += word.Substring(0, 1) + word.Substring(1).ToLower();
		return name;
	}

	/// <summary>
	/// A room 1.8 wide and 2.8 high standing on its pivot, with the features its type has in Configurations.
	/// </summary>
	public static GameObject Room(BuildingPiece.BuildingType type)
	{
		return Get(RoomName(type), go =>
		{
			go.layer = Layer("Rooms");
			Transform t = go.transform;
			GameObject buildMode = Part("BuildMode", t, "Rooms");
			GameObject floor = Part("Floor", t, "RoomFloors");
			GameObject model = Part("Model", t, "Rooms");
			// The three level graphics in order, plus the under-construction graphic, are handed
			// to BuildingLevelGfx below.
			GameObject[] levels = { Part("Level1", model.transform), Part("Level2", model.transform), Part("Level3", model.transform) };
			GameObject underConstruction = Part("UnderConstruction", model.transform);
			GameObject pivot = Part("Pivot", t);
			// The pivot sits 1.5 up, at the centre of the room box. A ShootingDefense also fires
			// from it.
			pivot.transform.localPosition = new Vector3(0f, 1.5f, 0f);
			pivot.AddComponent<WorldPivot>();

			// A new room stays where it is dragged; restored rooms take the castle's physics when it is toggled.
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			// A 1.8 by 2.8 box centred 1.5 up spans y from 0.1 to 2.9. The floor strip, 0.1 high
			// and centred at 0.15, covers y from 0.1 to 0.2 at the room's base.
			box.size = new Vector2(1.8f, 2.8f);
			box.offset = new Vector2(0f, 1.5f);
			BoxCollider2D buildBox = buildMode.AddComponent<BoxCollider2D>();
			// The build-mode collider copies the room box on the BuildMode child.
			buildBox.size = box.size;
			buildBox.offset = box.offset;
			BoxCollider2D floorBox = floor.AddComponent<BoxCollider2D>();
			floorBox.size = new Vector2(1.8f, 0.1f);
			floorBox.offset = new Vector2(0f, 0.15f);
			floor.AddComponent<FloorPiece>().id = "";

			BuildingPiece room = go.AddComponent<BuildingPiece>();
			room.id = "";
			room.type = type;
			// One box serves as both the attack collider and the size collider.
			room.attackCollider = box;
			room.sizeCollider = box;
			room.buildModeCollider = buildBox;
			// Only the model is raised above the UI when the room is inspected.
			room.bringTheseAboveUIOnInspect = new List<GameObject> { model };
			room.damagedSoundKey = "room.damaged";
			room.crashSoundKey = "room.crash";
			go.AddComponent<PieceConnectedMovableBuilding>();
			go.AddComponent<BuildingMoveObserver>();
			BuildingLevelGfx gfx = go.AddComponent<BuildingLevelGfx>();
			gfx.levelGraphics = levels;
			gfx.underConstructionGraphics = underConstruction;
			Features(go, type, pivot.transform, model);
			go.AddComponent<RecordableObject>();
		});
	}

	private static void Features(GameObject go, BuildingPiece.BuildingType type, Transform pivot, GameObject model)
	{
		// The throne room enables construction and stores gold and mana. The builder starts with
		// an empty build list and stores gold. The nest both houses troops and trains them, with
		// its capacity linked to housing. Every type not named here becomes a ShootingDefense that
		// fires from the pivot and is armed by AttackPrefabs.Arm.
		switch (type)
		{
			case BuildingPiece.BuildingType.THRONE_ROOM:
				go.AddComponent<BuildingConstructionEnabler>();
				Storage(go, ResourceManager.ResourceType.GOLD);
				Storage(go, ResourceManager.ResourceType.MANA);
				break;
			case BuildingPiece.BuildingType.GOLD_STORAGE:
				Storage(go, ResourceManager.ResourceType.GOLD);
				break;
			case BuildingPiece.BuildingType.MANA_STORAGE:
				Storage(go, ResourceManager.ResourceType.MANA);
				break;
			case BuildingPiece.BuildingType.GOLD_GENERATOR:
				go.AddComponent<ResourceGenerator>().resourceType = ResourceManager.ResourceType.GOLD;
				break;
			case BuildingPiece.BuildingType.MANA_GENERATOR:
				go.AddComponent<ResourceGenerator>().resourceType = ResourceManager.ResourceType.MANA;
				break;
			case BuildingPiece.BuildingType.BUILDER:
				go.AddComponent<Builder>().toBuild = new List<BuildingPiece>();
				Storage(go, ResourceManager.ResourceType.GOLD);
				break;
			case BuildingPiece.BuildingType.SLEEPING_QUARTERS:
				go.AddComponent<TroopHousing>();
				break;
			case BuildingPiece.BuildingType.NEST:
				go.AddComponent<TroopHousing>();
				go.AddComponent<TroopTrainer>().linkCapacityWithHousing = true;
				break;
			case BuildingPiece.BuildingType.ALCHEMIST:
			case BuildingPiece.BuildingType.MAGE_ROOM:
			case BuildingPiece.BuildingType.ARMORY:
			case BuildingPiece.BuildingType.WORKSHOP:
				go.AddComponent<TroopTrainer>();
				break;
			default:
				ShootingDefense defense = go.AddComponent<ShootingDefense>();
				defense.launchTransform = pivot;
				defense.modelAnimator = model.AddComponent<Animator>();
				AttackPrefabs.Arm(defense, type);
				break;
		}
	}

	private static void Storage(GameObject go, ResourceManager.ResourceType type)
	{
		go.AddComponent<ResourceStorage>().resourceType = type;
	}

	// HUDs ------------------------------------------------------------------------------------

	private static AnimationClip Clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		// The one curve holds local z at 0 from time 0 to length. The clip gets that length and
		// names a state, but it moves nothing visibly.
		clip.SetCurve("", typeof(Transform), "m_LocalPosition.z", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length, 0f)));
		animation.AddClip(clip, name);
		return clip;
	}

	private static T Graphic<T>(string name, Transform parent) where T : Component
	{
		return Part(name, parent).AddComponent<T>();
	}

	/// <summary>The room HUD: progress bar, labels, collect icons and its animation states (idle first).</summary>
	public static GameObject RoomHud()
	{
		return Get("RoomHud", go =>
		{
			Transform t = go.transform;
			UIRoomHud hud = go.AddComponent<UIRoomHud>();
			hud.buildingBar = Graphic<Image>("Bar", t);
			hud.buildingLabel = Graphic<Text>("Label", t);
			hud.timeLabel = Graphic<Text>("Time", t);
			hud.goldLabel = Graphic<Image>("Gold", t);
			hud.manaLabel = Graphic<Image>("Mana", t);
			hud.resourceAmountLabel = Graphic<Text>("Amount", t);
			hud.holdTimer = Graphic<Image>("HoldTimer", t);
			hud.goldParticleSystem = Graphic<ParticleSystem>("GoldParticles", t);
			hud.manaParticleSystem = Graphic<ParticleSystem>("ManaParticles", t);
			go.AddComponent<TutorialHighlightTarget>();
			Animation animation = go.AddComponent<Animation>();
			LegacyAnimationStateMachine states = go.AddComponent<LegacyAnimationStateMachine>();
			// Seven states are added in this order, with idle first. collect_resource lasts 1 s
			// and cannot be interrupted; the others last 0.5 s and can be.
			foreach (string key in new[] { "idle", "moving", "selected", "injured", "building", "full", "collect_resource" })
			{
				LegacyAnimationStateMachine.State state = new LegacyAnimationStateMachine.State();
				state.key = key;
				state.clip = Clip(animation, key, key == "collect_resource" ? 1f : 0.5f);
				state.interruptible = key != "collect_resource";
				states.states.Add(state);
			}
			hud.legacyAnimation = states;
		});
	}

	/// <summary>HudController with its prefabs, under the UI canvas.</summary>
	public static HudController Huds(Transform parent)
	{
		// Each call makes a new Hud object under parent, while the HUD prefabs come from the
		// shared cache.
		GameObject go = Part("Hud", parent);
		HudController huds = go.AddComponent<HudController>();
		huds.roomHudPrefab = RoomHud();
		huds.unitHudPrefab = Get("UnitHud", x =>
		{
			UIUnitHud hud = x.AddComponent<UIUnitHud>();
			hud.bar = Graphic<Image>("Bar", x.transform);
			hud.healthGradient = new Gradient();
			x.AddComponent<Animator>();
		});
		huds.defenseHudPrefab = Get("DefenseHud", x => x.AddComponent<UIDefenseHud>().canvas = Graphic<Canvas>("Range", x.transform));
		huds.roomOutlinePrefab = Get("RoomOutline", x =>
		{
			UIRoomOutlineHud hud = x.AddComponent<UIRoomOutlineHud>();
			hud.canvas = Graphic<Canvas>("Canvas", x.transform);
			Transform c = hud.canvas.transform;
			hud.placed = Graphic<Image>("Placed", c);
			hud.misplaced = Graphic<Image>("Misplaced", c);
			hud.placedWip = Graphic<Image>("PlacedWip", c);
			hud.misplacedWip = Graphic<Image>("MisplacedWip", c);
			hud.miscBlocker = Graphic<Image>("Blocker", c);
		});
		huds.weakPointPrefab = Get("WeakPointHud", x =>
		{
			UIWeakPointHud hud = x.AddComponent<UIWeakPointHud>();
			hud.label = Graphic<Text>("Label", x.transform);
			hud.exclamation = Graphic<Image>("Exclamation", x.transform);
		});
		huds.crystalHudPrefab = Get("CrystalHud", x =>
		{
			UICrystalHud hud = x.AddComponent<UICrystalHud>();
			hud.crystalCountLabel = Graphic<Text>("Count", x.transform);
			hud.crystalParticleSystem = Graphic<ParticleSystem>("Particles", x.transform);
			x.AddComponent<Animator>();
		});
		return huds;
	}

	// Effects ---------------------------------------------------------------------------------

	/// <summary>An EffectManager (a root object: it keeps itself across loads) with one pooled prefab per effect type.</summary>
	public static EffectManager Effects()
	{
		EffectManager effects = Scenes.Make<EffectManager>("Effects");
		effects.effectPrefabs = new List<EffectManager.EffectPrefab>();
		// One entry per EffectType value, in enum order, each with a prewarm count of 1 and a
		// prefab cached as "Effect" plus the type name.
		foreach (EffectManager.EffectType type in Enum.GetValues(typeof(EffectManager.EffectType)))
		{
			EffectManager.EffectPrefab entry = new EffectManager.EffectPrefab();
			entry.effectType = type;
			entry.prewarm = 1;
			// GoldLooted and ManaLooted get a CountableEffectInstance; every other type gets a
			// plain EffectInstance.
			bool counted = type == EffectManager.EffectType.GoldLooted || type == EffectManager.EffectType.ManaLooted;
			entry.prefab = Get("Effect" + type, go =>
			{
				go.AddComponent<Animator>();
				EffectInstance instance = counted ? go.AddComponent<CountableEffectInstance>() : go.AddComponent<EffectInstance>();
				instance.particleSystems = new List<ParticleSystem> { Graphic<ParticleSystem>("Particles", go.transform) };
			});
			effects.effectPrefabs.Add(entry);
		}
		return effects;
	}
}
