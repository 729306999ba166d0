/*
 * Boots the game as a player made on a fresh local server and checks the main view. The checks
 * cover the castle restored from the seed and from a server save, level export and import, the
 * room inspect window, and resource consumption and caps. PastTheTutorial prepares the server
 * player and clears local state before each boot. Castle data is compared as XML text after Text
 * has reduced each piece's rotation to a rounded z angle.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MainViewTests
{
	/// <summary>The data as XML, each piece's rotation kept as its whole z angle (restoring turns it through euler angles).</summary>
	private static string Text(SaveGameStateManager.ConstructionData data)
	{
		// Text changes the pieces it is given, so the caller's data is altered too.
		foreach (PieceModel piece in data.pieces)
		{
			// A restored rotation reading 359.9999° rounds to 360, and % 360 makes it 0, matching
			// a seed angle of 0; x, y and w are then zeroed so only z is compared.
			piece.rotZ = Mathf.Round(new Quaternion(piece.rotX, piece.rotY, piece.rotZ, piece.rotW).eulerAngles.z) % 360;
			piece.rotX = piece.rotY = piece.rotW = 0;
		}
		return SaveGameStateManager.ParseData(data);
	}

	private static SaveGameStateManager.ConstructionData SeedData()
	{
		// Parsed afresh on each call, so edits to one copy do not reach the next.
		return SaveGameStateManager.ParseXMLData<SaveGameStateManager.ConstructionData>(Resources.Load<TextAsset>("InitialConstructionData").text);
	}

	private static string Seed()
	{
		return Text(SeedData());
	}

	private static string Castle()
	{
		// Serializes the castle that is live in the scene.
		return Text(ConstructionSingleton.GetSingleton().SerializeConstruction());
	}

	private static BuildingPiece Room(BuildingPiece.BuildingType type)
	{
		return System.Array.Find(Object.FindObjectsOfType<BuildingPiece>(), x => x.type == type);
	}

	/// <summary>A player with the seeded castle, past the tutorial on the server, to start on this machine without local saves.</summary>
	private static void PastTheTutorial()
	{
		// The server is started first so the player is registered on it; NewPlayer then drops the
		// local uid and saves, and the uid is set back so the boot starts as that player.
		long uid = GameTest.PlayerPastTheTutorial(GameTest.StartServer());
		GameTest.NewPlayer();
		ClientConfig.uid = uid;
	}

	[Fact]
	public void ANewPlayersSeededCastleSerializesBackTheSameAndComesBackFromTheServer()
	{
		PastTheTutorial();
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
		// Equal text means the seed survives restore and serialization, up to the rotation
		// rounding in Text.
		Assert.Equal(Seed(), Castle());
		Assert.Equal(6, ConstructionSingleton.GetSingleton().GetComponentsInChildren<BuildingPiece>().Length);

		Assert.Equal(1000, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.GOLD));

		// Saved with a joint from a wall point to the nest; the next start, without local saves, gets it from the server.
		SaveGameStateManager.ConstructionData saved = SeedData();
		// The joint goes onto connection point 3 of a seed copy, which is then saved to the
		// server; Run(1) lets the save complete.
		saved.connectionPoints[3].buildingJoints.Add(new ConnectionPointModel.BuildingJointModel { connectedBodyId = "nest", jointAnchorX = 3f });
		NetworkManager.GetSingleton().DoSaveCastle(SaveGameStateManager.ParseData(saved));
		EngineHost.Run(1);
		// Prefs are deleted and process state cleared, so the next boot can only get the castle
		// from the server.
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		GameTest.Boot(5);
		Assert.Equal(Text(saved), Castle());
		Assert.Equal(1000, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.GOLD));
	}

	[Fact]
	public void TenExportedLevelsImportByTheirNumbers()
	{
		PastTheTutorial();
		GameTest.Boot(5);
		// Level n is exported holding 1000 + n gold.
		for (int n = 1; n <= 10; n++)
		{
			// Gold goes up before each export, so importing number 2 picks the second export's
			// 1002, not the first or the last.
			ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.GOLD, 1, false);
			SaveGameStateManager.GetSingleton().Export();
		}
		SaveGameStateManager.importLvlNumber = 2;
		SaveGameStateManager.GetSingleton().Import();
		// Import writes the level into StaticGameUtility.economyData, which is read here rather
		// than the live resources.
		Assert.Equal(1002, StaticGameUtility.economyData.resourceMaterialModel.goldAmount);
	}

	[Fact]
	public void TappingARoomShowsItsNameLevelAndStatsAndCloseHidesIt()
	{
		PastTheTutorial();
		GameTest.Boot(5);
		Commands commands = new Commands(TextWriter.Null);
		// The tap at 3, -2.5 hits the gold generator and opens its inspect window.
		commands.Execute("tap 3 -2.5");
		UIRoomInspectWindow window = Object.FindObjectOfType<UIRoomInspectWindow>();
		Assert.True(window.GetComponent<Animator>().GetBool("showing"));
		Assert.Equal("Gold generator", window.roomName.text);
		Assert.Equal("1", window.roomLevel.text);
		Assert.Equal("Gold per hour:", window.currentLevelRows[0].description.text);
		// Level 1 yields 200 gold per hour and the next level 400; row 3 is hidden because this
		// room fills fewer rows than the window has.
		Assert.Equal("200", window.currentLevelRows[0].amount.text);
		Assert.Equal("400", window.nextLevelRows[0].amount.text);
		Assert.Equal("150", window.currentLevelRows[2].amount.text);
		Assert.False(window.currentLevelRows[3].gameObject.activeSelf);

		commands.Execute("click InspectRoom/Close");
		Assert.False(window.GetComponent<Animator>().GetBool("showing"));
	}

	[Fact]
	public void ConsumingTooMuchRefusesUnlessCrystalsPayAndCapsFollowTheStorages()
	{
		PastTheTutorial();
		GameTest.Boot(5);
		ResourceManager resources = ResourceManager.GetSingleton();
		ResourceManager.ResourceType gold = ResourceManager.ResourceType.GOLD;
		UIPromptyCrystalUse prompt = Object.FindObjectOfType<UIPromptyCrystalUse>();
		bool? paid = null;

		// Asking for 1050 is 50 more than the 1000 held: the callback is not called yet, and the
		// prompt asks 5 crystals at ten gold per crystal.
		resources.AsyncTryConsumeResource(gold, 1050, x => paid = x);
		Assert.Null(paid);
		Assert.Equal("5", prompt.crystalCountText.text);
		// Hiding the prompt declines, calling back false and keeping the gold.
		prompt.OnHideCrystalPrompt();
		Assert.False(paid);
		Assert.Equal(1000, resources.GetAmount(gold));

		// Asking for 26 crystals with 25 held is refused at once, with the callback already false.
		resources.AsyncTryConsumeResource(ResourceManager.ResourceType.CRYSTAL, 26, x => paid = x);
		Assert.False(paid);
		Assert.Equal(25, resources.GetAmount(ResourceManager.ResourceType.CRYSTAL));

		resources.AsyncTryConsumeResource(gold, 1050, x => paid = x);
		// Spending crystals pays the whole 1050: gold drops to 0 and crystals to 25 - 5 = 20.
		prompt.SpendCrystals();
		Assert.True(paid);
		Assert.Equal(0, resources.GetAmount(gold));
		Assert.Equal(20, resources.GetAmount(ResourceManager.ResourceType.CRYSTAL));

		// Throne room 1000 and builder 500; the throne room's next level stores 2500.
		Assert.Equal(1500, resources.GetResourceCap(gold));
		Assert.Equal(1000, resources.GetResourceCap(ResourceManager.ResourceType.MANA));
		// Adding 2000 gold pays for the throne room's upgrade, and InstantComplete finishes it
		// without waiting.
		resources.AddToResource(gold, 2000, false);
		BuildingPiece throne = Room(BuildingPiece.BuildingType.THRONE_ROOM);
		throne.Upgrade();
		throne.InstantComplete();
		Assert.Equal(2, throne.buildingLevel);
		// The gold cap is the new 2500 plus the builder's 500, while the mana cap is the throne
		// room's alone.
		Assert.Equal(3000, resources.GetResourceCap(gold));
		Assert.Equal(2500, resources.GetResourceCap(ResourceManager.ResourceType.MANA));
		EngineHost.Run(1);
		// The label is read after a one-second run, which gives the UI frames to show the new cap.
		Assert.Equal("3000", Commands.Find("GoldCap").GetComponent<UnityEngine.UI.Text>().text);
	}
}
