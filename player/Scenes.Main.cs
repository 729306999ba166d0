// The start's Main scene (the player's castle) and the Main view's part of the UI scene. Art stays blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The castle, its camera and the managers of the player's own castle view.</summary>
	private static void MainScene()
	{
		// The scene's ResourceManager is made before EconomyScene adds the DailyRewardManager that
		// pays through it; the ground and the castle come last.
		CastleCamera();
		Make<MainGUIView>("MainGUIView").currentViewMode = GUIViewController.ViewMode.MAIN;
		Make<SaveGameStateManager>("SaveGameStateManager");
		Make<TogglePhysics>("TogglePhysics");
		Make<UpgradeManager>("UpgradeManager");
		Make<ResourceManager>("ResourceManager");
		EconomyScene();
		Ground();
		Construction();
	}

	/// <summary>The PinchZoom camera (tagged MainCamera), seeing the castle from the front.</summary>
	public static PinchZoom CastleCamera()
	{
		// This first camera is temporary: CastleExtras copies its field of view, projection and
		// size onto a new camera deeper in the rig, destroys it and points zoom.camera at the new
		// one, so the assignment below is overwritten before the method returns.
		Camera camera = Make<Camera>("Main Camera");
		// The tag stays on this GameObject after its Camera is destroyed; the rig camera is tagged
		// MainCamera as well.
		camera.tag = "MainCamera";
		camera.fieldOfView = 45f;
		camera.transform.position = new Vector3(0f, 2f, -40f);
		PinchZoom zoom = camera.gameObject.AddComponent<PinchZoom>();
		zoom.camera = camera;
		CastleExtras(zoom);
		return zoom;
	}

	/// <summary>The ground: its top is the land level (y = -4); saved joints name it by its id "ground".</summary>
	public static GroundPiece Ground()
	{
		// With its centre at y -5 and a box 2 high, the top lands at -5 + 1 = -4; the 400-wide box
		// covers x -200 to 200, and CastleExtras stands NPCs and spawn points on y -4.
		GameObject go = Make("Ground");
		go.layer = LayerMask.NameToLayer("Ground");
		go.transform.position = new Vector3(0f, -5f, 0f);
		// Kinematic, so gravity and collisions never move it, while other bodies still collide
		// with it.
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		go.AddComponent<BoxCollider2D>().size = new Vector2(400f, 2f);
		GroundPiece ground = go.AddComponent<GroundPiece>();
		ground.id = "ground";
		return ground;
	}

	/// <summary>The "Construction" object that holds the castle, with the castle templates.</summary>
	public static ConstructionSingleton Construction()
	{
		ConstructionSingleton construction = Make<ConstructionSingleton>("Construction");
		// Where the tutorial's welcome puts it back after hiding it.
		construction.transform.position = new Vector3(0f, 0.5f, 0f);
		// The templates are built under the Construction object's transform.
		construction.templates = Prefabs.CastleTemplates(construction.transform);
		return construction;
	}

	/// <summary>
	/// What the UI scene holds for the castle views (its UI camera comes with UIExtras): effects, room HUDs, the Main view
	/// (buttons, resources, player name, battle log notice), the room inspect window and the crystal prompt.
	/// </summary>
	public static void MainViewUI(Transform root, Transform views)
	{
		Prefabs.Effects();
		Prefabs.Huds(views);

		UIMain main = Make<UIMain>("Main", views);
		main.gameObject.AddComponent<Animator>();
		main.enableOnAwake = new List<GameObject>();
		Transform t = main.transform;
		Button("Build", t, () => main.RequestGameViewByName("Build"));
		// The Attack button asks for the SelectTarget view, not the attack view itself.
		Button("Attack", t, () => main.RequestGameViewByName("SelectTarget"));
		Button battleLog = Button("BattleLog", t, main.ShowBattleLog);
		// The notice hangs under the battle log button, and its New image starts hidden.
		UIBattleLogNotification notification = Make<UIBattleLogNotification>("Notification", battleLog.transform);
		notification.gameObject.AddComponent<Animator>();
		notification.image = Make<Image>("New", notification.transform);
		notification.image.gameObject.SetActive(false);

		// Gold and Mana each get a value label, a cap label and a bar, while Crystal gets only a
		// value label.
		Transform resources = Make("Resources", t).transform;
		ResourceLabel("Gold", resources, GameViewBehaviour.GameViewData.Resource.Gold);
		ResourceLabel("GoldCap", resources, GameViewBehaviour.GameViewData.Resource.GoldCap);
		ResourceBar("GoldBar", resources, GameViewBehaviour.GameViewData.Resource.Gold);
		ResourceLabel("Mana", resources, GameViewBehaviour.GameViewData.Resource.Mana);
		ResourceLabel("ManaCap", resources, GameViewBehaviour.GameViewData.Resource.ManaCap);
		ResourceBar("ManaBar", resources, GameViewBehaviour.GameViewData.Resource.Mana);
		ResourceLabel("Crystal", resources, GameViewBehaviour.GameViewData.Resource.Crystal);
		UIPlayerInfoLabel playerName = Make<UIPlayerInfoLabel>("PlayerName", t);
		playerName.infoType = GameViewBehaviour.GameViewData.PlayerInfo.PlayerName;
		// The Text sits on the same object as UIPlayerInfoLabel, not on a child.
		playerName.label = playerName.gameObject.AddComponent<Text>();

		// The windows go under views, while EconomyUI gets the Main view's transform, so the
		// builder display lives inside the Main view.
		InspectRoom(views);
		TrainWindow(views);
		CrystalPrompt(views);
		EconomyUI(t, views);
	}

	private static void ResourceLabel(string name, Transform parent, GameViewBehaviour.GameViewData.Resource resource)
	{
		UIResourceLabel label = Make<UIResourceLabel>(name, parent);
		label.resource = resource;
		label.label = label.gameObject.AddComponent<Text>();
		label.gameObject.AddComponent<Animator>();
		// Every resource label gets the same maxDeltaPerSecond of 5000.
		label.maxDeltaPerSecond = 5000;
	}

	private static void ResourceBar(string name, Transform parent, GameViewBehaviour.GameViewData.Resource resource)
	{
		UIResourceBar bar = Make<UIResourceBar>(name, parent);
		bar.resource = resource;
		bar.image = bar.gameObject.AddComponent<Image>();
		bar.gameObject.AddComponent<Animator>();
		// A child image named Full is kept as the bar's capped sprite.
		bar.cappedSprite = Make<Image>("Full", bar.transform);
	}

	/// <summary>The room inspect window; it shows and hides through its Animator's "showing".</summary>
	private static void InspectRoom(Transform parent)
	{
		UIRoomInspectWindow w = Make<UIRoomInspectWindow>("InspectRoom", parent);
		w.gameObject.AddComponent<Animator>();
		Transform t = w.transform;
		w.roomName = Label("Name", t);
		w.roomLevel = Label("Level", t);
		w.roomDescription = Label("Description", t);
		w.sprite = Make<Image>("Picture", t);
		// Assigning a tag not defined in the project's tag settings throws, so "inspect 3d target"
		// must exist there.
		Make("Target3D", t).tag = "inspect 3d target";
		w.problemLabel = Label("Problem", t);

		w.upgradeRoot = Make("UpgradeInfo", t);
		w.upgradeCost = Label("Cost", w.upgradeRoot.transform);
		w.upgradeTime = Label("Time", w.upgradeRoot.transform);
		w.goldIcon = Make<Image>("Gold", w.upgradeRoot.transform);
		w.manaIcon = Make<Image>("Mana", w.upgradeRoot.transform);
		w.crystalIcon = Make<Image>("Crystal", w.upgradeRoot.transform);
		w.upgradeButton = Button("Upgrade", t, w.Upgrade);
		w.trainButton = Button("Train", t, w.Train);
		w.speedUpBuildingRoot = Make("SpeedUpBuilding", t);
		w.speedUpBuildingCost = Label("Cost", w.speedUpBuildingRoot.transform);
		// Both speed-up buttons share the name SpeedUp; only their parent roots tell them apart.
		Button("SpeedUp", w.speedUpBuildingRoot.transform, w.SpeedUpBuilding);
		w.speedUpTrainingRoot = Make("SpeedUpTraining", t);
		w.speedUpTrainingCost = Label("Cost", w.speedUpTrainingRoot.transform);
		Button("SpeedUp", w.speedUpTrainingRoot.transform, w.SpeedUpTraining);
		w.buildingBar = Make<Image>("Bar", t);
		w.buildingLabel = Label("BarLabel", t);
		w.timeLabel = Label("TimeLeft", t);

		w.normalDescriptionRoot = Make("Stats", t);
		// The current and the next level stats each get four rows.
		w.currentLevelRows = Rows("Now", w.normalDescriptionRoot.transform);
		w.nextLevelRows = Rows("Next", w.normalDescriptionRoot.transform);
		w.housingRoot = Make("Housing", t);
		w.housingCapacity = Label("Capacity", w.housingRoot.transform);
		w.housingUnits = Units("Housed", w.housingRoot.transform);
		w.queueUnits = Units("Queued", w.housingRoot.transform);
		Button("Close", t, () => w.Hide(false));
	}

	/// <summary>
	/// Builds a named column object with Row1 to Row4 inside it, each inactive, and returns them in
	/// that order.
	/// </summary>
	private static List<UIRoomStatisticsRow> Rows(string name, Transform parent)
	{
		Transform column = Make(name, parent).transform;
		List<UIRoomStatisticsRow> rows = new List<UIRoomStatisticsRow>();
		for (int i = 1; i <= 4; i++)
		{
			UIRoomStatisticsRow row = Make<UIRoomStatisticsRow>("Row" + i, column);
			row.image = Make<Image>("Icon", row.transform);
			row.description = Label("Stat", row.transform);
			row.amount = Label("Amount", row.transform);
			row.gameObject.SetActive(false);
			rows.Add(row);
		}
		return rows;
	}

	/// <summary>
	/// Unlike Rows there is no column object: Housed1 to Housed4 or Queued1 to Queued4 go straight
	/// under the parent, each inactive and with an empty picture list.
	/// </summary>
	private static List<UIQueueUnit> Units(string name, Transform parent)
	{
		List<UIQueueUnit> units = new List<UIQueueUnit>();
		for (int i = 1; i <= 4; i++)
		{
			UIQueueUnit unit = Make<UIQueueUnit>(name + i, parent);
			unit.unitName = Label("Name", unit.transform);
			unit.countLabel = Label("Count", unit.transform);
			unit.troopPicture = Make<Image>("Picture", unit.transform);
			unit.pictures = new List<UIQueueUnit.TroopPicture>();
			unit.gameObject.SetActive(false);
			units.Add(unit);
		}
		return units;
	}

	/// <summary>The prompt to pay a lacking amount of gold or mana with crystals.</summary>
	private static void CrystalPrompt(Transform parent)
	{
		// The gold and mana amounts each sit under their own object, kept in coinObject and
		// manaObject.
		UIPromptyCrystalUse prompt = Make<UIPromptyCrystalUse>("CrystalPrompt", parent);
		prompt.gameObject.AddComponent<Animator>();
		Transform t = prompt.transform;
		prompt.crystalCountText = Label("Crystals", t);
		prompt.coinObject = Make("Gold", t);
		prompt.coinCount = Label("Amount", prompt.coinObject.transform);
		prompt.manaObject = Make("Mana", t);
		prompt.manaCount = Label("Amount", prompt.manaObject.transform);
		Button("Spend", t, prompt.SpendCrystals);
		Button("Cancel", t, prompt.OnHideCrystalPrompt);
	}
}
