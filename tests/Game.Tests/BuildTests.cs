/*
 * Build-scene tests. Each test starts a local server, creates a player past the tutorial, boots
 * the client as that player, sets the wood stock and switches to Build. Input arrives as press,
 * move, release, tap, click, drag and set lines on one Commands instance whose output is
 * discarded. The tests check wood charged, upgraded and refunded for walls, refusal of bad walls,
 * the mana cost of a placed room, failed and successful validation with the castle saved on the
 * server, a defence's range display, and how wall segments are stretched.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using dtos.toClient;
using dtos.toServer;

public class BuildTests
{
	/// <summary>
	/// An instance field, so each test gets its own Commands instance, since xUnit creates a new
	/// class instance per test.
	/// </summary>
	private readonly Commands commands = new Commands(TextWriter.Null);

	/// <summary>A player past the tutorial with the seeded castle (40 wood, 800 mana), started on this machine and taken to Build.</summary>
	private static long InBuild(int port, int wood = 40)
	{
		long uid = GameTest.PlayerPastTheTutorial(port);
		ClientConfig.uid = uid;
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		GameTest.Boot(5);
		// The wood stock is overwritten on the client after boot, so the drawing tests start from
		// a known FreeWood (40 by default).
		StaticGameUtility.economyData.resourceMaterialModel.woodCount = wood;
		Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.Build, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(3);
		Assert.Equal("Build", Application.loadedLevelName);
		return uid;
	}

	private static int FreeWood()
	{
		return ConstructionInventory.GetSingleton().GetFreeMaterialCount(ConstructionPiece.PieceType.WOOD);
	}

	private static int Pieces()
	{
		// GetComponentsInChildren without includeInactive leaves inactive pieces uncounted.
		return ConstructionSingleton.GetSingleton().GetComponentsInChildren<ConstructionPiece>().Length;
	}

	private void Wall(float x1, float y1, float x2, float y2)
	{
		// One wall is drawn as a press at the start, a move to the end and a release.
		commands.Execute("press " + x1 + " " + y1);
		commands.Execute("move " + x2 + " " + y2);
		commands.Execute("release");
		// Longer than a double tap, so the next press on the same point draws again.
		EngineHost.Run(0.4f);
	}

	[Fact]
	public void AWallDrawnFromAPointIsChargedByLengthUpgradedWhenRedrawnAndRefundedWhenDeleted()
	{
		InBuild(GameTest.StartServer());
		Assert.Equal(40, FreeWood());
		int pieces = Pieces();

		Wall(8, 4, 8, 8);
		Assert.Equal(pieces + 1, Pieces());
		// The wall from (8, 4) to (8, 8) is 4 long, so it costs 4 wood: 40 becomes 36.
		Assert.Equal(36, FreeWood());

		// The same line drawn again adds no piece; it upgrades the wall centred at (8, 6) to level
		// 2 for another 4 wood (36 becomes 32).
		Wall(8, 4, 8, 8);
		Assert.Equal(pieces + 1, Pieces());
		Assert.Equal(32, FreeWood());
		Assert.Equal(2, System.Array.Find(Object.FindObjectsOfType<ConstructionPiece>(), p => p.transform.position == new Vector3(8, 6, 0)).pieceLevel);

		// A double tap on the wall's centre deletes it and refunds both levels, 8 wood, back to
		// 40.
		commands.Execute("tap 8 6");
		commands.Execute("tap 8 6");
		EngineHost.Run(0.2f);
		Assert.Equal(pieces, Pieces());
		Assert.Equal(40, FreeWood());
	}

	[Fact]
	public void AWallLongerThanTheStockTakesWhatIsLeftAndADeleteGivesBackOnlyThat()
	{
		InBuild(GameTest.StartServer(), wood: 6);
		ConstructionInventory inventory = ConstructionInventory.GetSingleton();
		Wall(8, 4, 8, 8);
		// With 6 wood, the first 4-long wall leaves 2 free. total is that free wood plus the
		// inventory's count, and the capacity must keep equalling it.
		int total = FreeWood() + inventory.GetCount(ConstructionPiece.PieceType.WOOD);

		// The second 4-long wall takes only the 2 left, so free wood is 0.
		Wall(8, 8, 8, 12);
		Assert.Equal(0, FreeWood());
		Assert.Equal(total, inventory.GetCapacity(ConstructionPiece.PieceType.WOOD));

		commands.Execute("tap 8 10");
		commands.Execute("tap 8 10");
		EngineHost.Run(0.2f);
		// Deleting that wall returns only the 2 it took.
		Assert.Equal(2, FreeWood());
		Assert.Equal(total, inventory.GetCapacity(ConstructionPiece.PieceType.WOOD));
	}

	[Fact]
	public void AWallTooShortCrossingAnotherOrThroughARoomIsRefusedWithNothingSpent()
	{
		InBuild(GameTest.StartServer());
		int pieces = Pieces(), points = Object.FindObjectsOfType<ConnectionPoint>().Length;

		// The three walls follow the order in the test name: the first, from (8, 4) to (8.8, 4.8),
		// is about 1.13 long and counts as too short. None of the three may add a piece or a
		// connection point or spend wood.
		Wall(8, 4, 8.8f, 4.8f);
		Wall(-8, 0, -4, 6);
		Wall(-8, 0, 0, 4);
		EngineHost.Run(0.2f);
		Assert.Equal(pieces, Pieces());
		Assert.Equal(points, Object.FindObjectsOfType<ConnectionPoint>().Length);
		Assert.Equal(40, FreeWood());
	}

	[Fact]
	public void ARoomDraggedIntoTheCastleIsPaidOnceAndAfterValidationTheConfirmedCastleIsWhatTheServerReturns()
	{
		int port = GameTest.StartServer();
		long uid = InBuild(port);
		commands.Execute("set Build/Rooms on");
		commands.Execute("drag RoomList/Resource/GoldStorage -3.2 -3.2");
		EngineHost.Run(0.2f);
		BuildingPiece storage = System.Array.Find(Object.FindObjectsOfType<BuildingPiece>(), b => b.type == BuildingPiece.BuildingType.GOLD_STORAGE);
		// Dropped at (-3.2, -3.2), the room lands at (-3, -4), and the 800 mana becomes 600.
		Assert.Equal(new Vector3(-3, -4, 0), storage.transform.position);
		Assert.Equal(600, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.MANA));

		// Held, then moved past the middle wall: no second charge.
		commands.Execute("press -3 -2.5");
		// Holding for 0.7 picks the room up, as in the defence test below; moving 3.5 to the right
		// then lands it at x = 1.
		EngineHost.Run(0.7f);
		commands.Execute("move 0.5 -2.5");
		commands.Execute("release");
		EngineHost.Run(0.2f);
		Assert.Equal(new Vector3(1, -4, 0), storage.transform.position);
		Assert.Equal(600, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.MANA));
		// This wall spends 4 of the 40 wood, which is why the saved economy must hold a woodCount
		// of 36.
		Wall(8, 4, 8, 8);

		commands.Execute("click Build/Validate");
		// Validation runs in its own scene; Confirm returns to Main.
		EngineHost.Run(9);
		Assert.Equal("Validate", Application.loadedLevelName);
		commands.Execute("click Validate/Confirm");
		EngineHost.Run(5);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);

		long session = GameTest.Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
		CastleLoadResultDTO saved = GameTest.Post<CastleLoadResultDTO>(port, "CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = uid, sessionId = session });
		// The server's saved castle must equal the client's castle as ParseData serializes it,
		// including the moved storage at (1, -4).
		Assert.Equal(SaveGameStateManager.ParseData(StaticGameUtility.castleData), saved.data);
		SaveGameStateManager.ConstructionData castle = SaveGameStateManager.ParseStringToConstructionData(saved.data);
		Assert.Contains(castle.buildings, b => b.buildingType == BuildingPiece.BuildingType.GOLD_STORAGE && b.posX == 1 && b.posY == -4);
		Assert.Equal(11, castle.pieces.Count);
		Assert.Equal(600, saved.mana);
		Assert.Contains("<woodCount>36</woodCount>", saved.economyData);
	}

	[Fact]
	public void ARoomWhoseFloorIsDeletedFailsPrevalidationAndLeavingBuildKeepsTheWood()
	{
		InBuild(GameTest.StartServer());
		// The double tap at (-2, 0) deletes a room's floor; its refund raises free wood from 40 to
		// 48.
		commands.Execute("tap -2 0");
		commands.Execute("tap -2 0");
		EngineHost.Run(0.2f);
		Assert.Equal(48, FreeWood());
		commands.Execute("click Build/Validate");
		EngineHost.Run(1);
		Assert.Equal("Build", Application.loadedLevelName);
		Assert.Equal("Some rooms are not properly placed. Fix them before validating.", Commands.Find("Dialog/Text").GetComponent<UnityEngine.UI.Text>().text);
		// The first click closes the refusal dialog. After Back, the second click answers a
		// further dialog, which leads back to Main.
		commands.Execute("click Dialog/Button1");

		commands.Execute("click Build/Back");
		commands.Execute("click Dialog/Button1");
		EngineHost.Run(4);
		Assert.Equal("Main", Application.loadedLevelName);
		// Leaving Build drops the floor's refund, so the stock is back at 40.
		Assert.Equal(40, FreeWood());
	}

	[Fact]
	public void ADefenceHeldToMoveShowsItsRangeUntilItIsLetGo()
	{
		InBuild(GameTest.StartServer());
		commands.Execute("press 5 1.5");
		// A hold of 0.7 on the defence at (5, 1.5) shows the range HUD, and the release hides it
		// again.
		EngineHost.Run(0.7f);
		UIDefenseHud range = Object.FindObjectOfType<UIDefenseHud>();
		Assert.True(range.gameObject.activeSelf);
		commands.Execute("release");
		EngineHost.Run(0.2f);
		Assert.False(range.gameObject.activeSelf);
	}

	[Fact]
	public void EachSegmentOfADrawnWallIsStretchedOnceFromItsOwnMeshToTheFinalLength()
	{
		InBuild(GameTest.StartServer());
		// The drag ends at (12, 8), and the wall checked is centred at (10, 6), the midpoint of
		// (8, 4) and (12, 8): one straight wall of length √32 ≈ 5.66.
		commands.Execute("press 8 4");
		commands.Execute("move 10 8");
		commands.Execute("move 12 8");
		commands.Execute("release");
		EngineHost.Run(0.4f);
		ConstructionPiece wall = System.Array.Find(Object.FindObjectsOfType<ConstructionPiece>(), p => p.transform.position == new Vector3(10, 6, 0));
		// 5.66 long, so the 6 model stretched by 5.66 / 6.
		float stretch = wall.pieceLength / 6f;
		// Both arrays include inactive children, so index i refers to the matching child in the
		// prefab and in the placed wall.
		MeshFilter[] model = Prefabs.Piece(ConstructionPiece.PieceType.WOOD).GetComponentsInChildren<MeshFilter>(true);
		MeshFilter[] segments = wall.GetComponentsInChildren<MeshFilter>(true);
		Assert.Equal(2, segments.Length);
		for (int i = 0; i < segments.Length; i++)
		{
			// Each segment's local y and its mesh's vertex 1 z must be the prefab's value scaled
			// once by stretch; a second stretch would give the prefab's value × stretch² and fail.
			Assert.Equal(model[i].transform.localPosition.y * stretch, segments[i].transform.localPosition.y, 4);
			Assert.Equal(model[i].sharedMesh.vertices[1].z * stretch, segments[i].sharedMesh.vertices[1].z, 4);
		}
	}

	[Fact]
	public void ARoomButtonLetGoNearItsPlaceIsNotDraggedLaterWhenItsRoomCannotBeBuilt()
	{
		InBuild(GameTest.StartServer());
		commands.Execute("set Build/Rooms on");
		int rooms = Object.FindObjectsOfType<BuildingPiece>().Length;
		// Let go 50 UI units from its place: no room.
		Vector3 place = Object.FindObjectOfType<UICameraController>().cam.WorldToScreenPoint(Commands.Find("RoomList/Resource/ManaStorage").transform.position);
		Ray ray = Camera.main.ScreenPointToRay(place + new Vector3(50f, 0f));
		// GetPoint at distance -origin.z / direction.z reaches the z = 0 plane; for example,
		// origin z -10 and direction z 1 give a distance of 10.
		Vector3 near = ray.GetPoint(-ray.origin.z / ray.direction.z);
		commands.Execute("drag RoomList/Resource/ManaStorage " + near.x + " " + near.y);

		// The gold storage takes the only builder.
		commands.Execute("drag RoomList/Resource/GoldStorage -3.2 -3.2");
		EngineHost.Run(0.2f);
		// The room list is closed and reopened before the second drag of the mana storage.
		commands.Execute("set Build/Rooms off");
		commands.Execute("set Build/Rooms on");
		Assert.Equal(ConstructionSingleton.BuildAttemptResult.NoBuilders, ConstructionSingleton.GetSingleton().CanIBuild(BuildingPiece.BuildingType.MANA_STORAGE));
		commands.Execute("drag RoomList/Resource/ManaStorage 3 -3.2");
		// The list must still be shown, and the count rises only by the gold storage, so neither
		// mana storage drag placed a room.
		Assert.True(Object.FindObjectOfType<UIBuild>().GetComponent<Animator>().GetBool("show_rooms"));
		Assert.Equal(rooms + 1, Object.FindObjectsOfType<BuildingPiece>().Length);
	}
}
