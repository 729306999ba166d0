// The start's Build and Validate scenes (the castle's sketch, edited and then checked) and their views in the UI scene. Art stays blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The sketch of the castle: points that take taps, the drawing plane, the edit grid and the wall range hint.</summary>
	private static void BuildScene()
	{
		PinchZoom zoom = CastleCamera();
		Make<BuildGUIView>("BuildGUIView").currentViewMode = GUIViewController.ViewMode.BUILD;
		SketchCastle(true);

		// Helper.MousePosOnGrid reads the pointer on this plane; drawn under everything, so a tap still reaches what lies on it.
		GameObject plane = Make("Grid");
		plane.layer = Prefabs.Layer("Grid");
		BoxCollider2D box = plane.AddComponent<BoxCollider2D>();
		box.size = new Vector2(1000f, 1000f);
		box.isTrigger = true;
		plane.AddComponent<SpriteRenderer>().sortingOrder = -1;

		EditGrid grid = Make<EditGrid>("EditGrid");
		grid.gridPrefab = Prefabs.Get("GridSquare", go => go.AddComponent<SpriteRenderer>());
		grid.cameraToFollow = zoom.camera;
		grid.backGrid = Make("BackGrid", grid.transform);
		grid.undergroundGrid = Make("UndergroundGrid", grid.transform);

		WallRangeIndicator range = Make<WallRangeIndicator>("WallRange");
		range.woodRoot = Make("Wood", range.transform);
		range.stoneRoot = Make("Stone", range.transform);
		range.smallWoodRoot = Make("SmallWood", range.transform);
		range.target = Make("Target", range.transform);
		TutorialBuild();
	}

	/// <summary>The sketch standing on its own while ConstructionValidator checks it.</summary>
	private static void ValidateScene()
	{
		CastleCamera();
		Make<GUIViewController>("GUIViewController").currentViewMode = GUIViewController.ViewMode.VALIDATE;
		SketchCastle(false);
		Make<ConstructionValidator>("ConstructionValidator");
	}

	/// <summary>
	/// The managers and the castle of both scenes. Restoring the castle toggles physics once: Build edits the castle held
	/// still, Validate lets it stand and measures its joints.
	/// </summary>
	private static void SketchCastle(bool build)
	{
		Make<SaveGameStateManager>("SaveGameStateManager");
		TogglePhysics physics = Make<TogglePhysics>("TogglePhysics");
		physics.showConnectionPoints = build;
		physics.allEnabled = build;
		physics.defaultPhysicsEnabled = !build;
		Make<UpgradeManager>("UpgradeManager");
		Make<ResourceManager>("ResourceManager");
		Ground();
		ConstructionSingleton construction = Construction();
		GameObject area = Make("UndergroundArea");
		area.layer = Prefabs.Layer("Ignore Raycast");
		construction.undergroundBuildArea = area.AddComponent<BoxCollider2D>();
		construction.undergroundBuildArea.size = new Vector2(48f, 16f);
		construction.undergroundBuildArea.offset = new Vector2(0f, -14f);
		construction.undergroundBuildArea.isTrigger = true;
	}

	/// <summary>
	/// The Build view (materials, rooms by tab, validate and back), the room info panel and the Validate view; called from UI()
	/// after UIExtras.
	/// </summary>
	public static void BuildViewUI(Transform root, Transform views)
	{
		// UI units are pixels: UIRoomButton turns into a room 100 units from its place.
		root.Find("UICamera").GetComponent<Camera>().orthographicSize = Screen.height / 2f;

		UIBuild build = Make<UIBuild>("Build", views);
		build.gameObject.AddComponent<Animator>();
		Transform t = build.transform;
		Button("Back", t, build.ExitGameView);
		Button("Validate", t, build.Validate);
		BuildMaterial(t, build, ConstructionPiece.PieceType.WOOD);
		BuildMaterial(t, build, ConstructionPiece.PieceType.STONE);
		Make<Toggle>("Rooms", t).onValueChanged.AddListener(build.ToggleRooms);
		build.roomsRoot = Make("RoomList", t);
		Transform rooms = build.roomsRoot.transform;
		build.resourceToggle = RoomTab(t, rooms, "Resource", build.TutorialPressResourceRooms, out build.resourceContent, -600,
			BuildingPiece.BuildingType.GOLD_GENERATOR, BuildingPiece.BuildingType.GOLD_STORAGE, BuildingPiece.BuildingType.MANA_GENERATOR,
			BuildingPiece.BuildingType.MANA_STORAGE, BuildingPiece.BuildingType.BUILDER);
		build.armyToggle = RoomTab(t, rooms, "Army", build.TutorialPressArmyRooms, out build.armyContent, -200,
			BuildingPiece.BuildingType.SLEEPING_QUARTERS, BuildingPiece.BuildingType.NEST, BuildingPiece.BuildingType.ARMORY,
			BuildingPiece.BuildingType.MAGE_ROOM, BuildingPiece.BuildingType.ALCHEMIST, BuildingPiece.BuildingType.WORKSHOP);
		build.defenceToggle = RoomTab(t, rooms, "Defence", build.TutorialPressDefensiveRooms, out build.defenceContent, 280,
			BuildingPiece.BuildingType.ARCHERS_TOWER, BuildingPiece.BuildingType.FIRE_DEF, BuildingPiece.BuildingType.ICE_DEF,
			BuildingPiece.BuildingType.LIGHTNING_DEF, BuildingPiece.BuildingType.HARPOON_DEF);

		UIRoomSpecsWindow specs = Make<UIRoomSpecsWindow>("RoomSpecs", views);
		specs.gameObject.AddComponent<Animator>();
		Transform s = specs.transform;
		specs.roomName = Label("Name", s);
		specs.roomDescription = Label("Description", s);
		specs.roomPrice = Label("Price", s);
		specs.roomTime = Label("Time", s);
		specs.availableCount = Label("Available", s);
		specs.roomSprite = Make<Image>("Picture", s);
		specs.goldIcon = Make<Image>("Gold", s);
		specs.manaIcon = Make<Image>("Mana", s);
		specs.roomIcons = new List<UIRoomSpecsWindow.RoomIcon>();
		specs.buyButton = Button("Buy", s, specs.Hide);
		Button("Close", s, specs.Hide);

		UIValidate validate = Make<UIValidate>("Validate", views);
		validate.gameObject.AddComponent<Animator>();
		Transform v = validate.transform;
		validate.progressSlider = Make<Image>("Progress", v);
		validate.waitingLabel = Label("Waiting", v);
		Button("Confirm", v, validate.ConfirmCastle);
		validate.successBackButton = Button("Back", v, validate.ConfirmAndBackToBuild);
	}

	/// <summary>A material button: selects the material, shows the free and used amounts and the cost; its highlight follows the selection.</summary>
	private static void BuildMaterial(Transform parent, UIBuild build, ConstructionPiece.PieceType type)
	{
		string name = type.ToString();
		GameObject go = Make(name.Substring(0, 1) + name.Substring(1).ToLower(), parent);
		go.AddComponent<Image>();
		go.AddComponent<Button>().onClick.AddListener(() => build.SetBuildMaterial(name));
		UIBuildMaterialToggle material = go.AddComponent<UIBuildMaterialToggle>();
		material.pieceType = type;
		material.inInventoryLabel = Label("Free", go.transform);
		material.usedLabel = Label("Used", go.transform);
		material.costLabel = Label("Cost", go.transform);
		Make<Image>("Selected", go.transform).gameObject.AddComponent<UIBuildMaterialSelection>().buildMaterial = (GameViewBehaviour.GameViewData.BuildMaterial)type;
	}

	/// <summary>A tab toggle and its content: a room button per type along the bottom of the screen, from x (pixels from the centre).</summary>
	private static Toggle RoomTab(Transform view, Transform rooms, string name, UnityEngine.Events.UnityAction<bool> pressed,
		out AnimatorMessageHelper content, float x, params BuildingPiece.BuildingType[] types)
	{
		Toggle tab = Make<Toggle>(name + "Tab", view);
		tab.onValueChanged.AddListener(pressed);
		GameObject go = Make(name, rooms);
		go.AddComponent<Animator>();
		content = go.AddComponent<AnimatorMessageHelper>();
		content.bool1 = "showing";
		foreach (BuildingPiece.BuildingType type in types)
		{
			GameObject b = Make(Prefabs.RoomName(type), go.transform);
			b.transform.localPosition = new Vector3(x, -300f, 0f);
			x += 80f;
			b.AddComponent<Image>();
			b.AddComponent<Animator>();
			b.AddComponent<CanvasGroup>();
			UIRoomButton button = b.AddComponent<UIRoomButton>();
			button.buildingType = type;
			button.roomName = Localized("Name", b.transform, "building." + type.ToString().ToLower() + ".name");
			button.price = Label("Price", b.transform);
			button.available = Label("Available", b.transform);
			button.goldIcon = Make<Image>("Gold", b.transform);
			button.manaIcon = Make<Image>("Mana", b.transform);
			Button("Info", b.transform, button.DisplayRoomInfo);
		}
		return tab;
	}
}
