/*
 * Tests the tutorial end to end against a local test server. Each test seeds the server with a
 * player whose castle is saved at a chosen tutorial step, then boots a fresh client as that
 * player. It then drives the UI with text commands and steps the engine. Finally it checks the
 * tutorial state, the dialog text, local prefs or what the server now holds. Player must run
 * before Start, because Start uses the uid it returns; ServerCastle reads the saved castle back
 * afterwards.
 */
using System.IO;
using UnityEngine;
using Xunit;
using dtos.toClient;
using dtos.toServer;

public class TutorialTests
{
	/// <summary>
	/// Runs the UI commands ("click", "tap", "type"); its output goes to TextWriter.Null and is
	/// dropped.
	/// </summary>
	private Commands commands = new Commands(TextWriter.Null);

	/// <summary>A player on the server with the seeded castle at this point of the tutorial; returns the session's login.</summary>
	private static LoginDTO Player(int port, string tutorialProgress, string username = null, bool harpoonBuilt = true)
	{
		// Starts from the game's initial castle resource so the harpoon flag can be changed before
		// it is saved.
		SaveGameStateManager.ConstructionData castle = SaveGameStateManager.ParseStringToConstructionData(Resources.Load<TextAsset>("InitialConstructionData").text);
		// With the default true, the saved castle already holds a finished harpoon; false leaves
		// it to be built during the test.
		castle.buildings.Find(x => x.id == "harpoon").isBuilt = harpoonBuilt;
		// Register, Login and CastleLoad run in this order because each yields the uid, session or
		// castle id that the next request and CastleSave need.
		long uid = GameTest.Post<RegisterResultDTO>(port, "Register", new RegisterDTO { clientVersion = 1 }).uid;
		long session = GameTest.Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
		long cid = GameTest.Post<CastleLoadResultDTO>(port, "CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = uid, sessionId = session }).castleId;
		// The saved tutorialProgress string is the step the client resumes at when it boots.
		GameTest.Post<BaseToClientDTO>(port, "CastleSave", new CastleSaveDTO { clientVersion = 1, uid = uid, sessionId = session, castleId = cid,
			data = SaveGameStateManager.ParseData(castle), level = 1, tutorialProgress = tutorialProgress });
		// A name is only chosen when one is given, which lets a test make a name already taken.
		if (username != null)
			GameTest.Post<SelectUsernameResultDTO>(port, "SelectUsername", new SelectUsernameDTO { clientVersion = 1, uid = uid, sessionId = session, username = username });
		// Only the uid is returned, so callers log in again for a fresh session, as ServerCastle
		// does.
		return new LoginDTO { clientVersion = 1, uid = uid };
	}

	/// <summary>Starts the game as that player on a machine that has not seen it.</summary>
	private static void Start(LoginDTO player)
	{
		ClientConfig.uid = player.uid;
		// Clears the local prefs so no tutorial state stored on this machine overrides the
		// server's progress.
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		GameTest.Boot(6);
	}

	private static CastleLoadResultDTO ServerCastle(int port, LoginDTO player)
	{
		// Every call opens a new session with the player's login before loading the castle.
		long session = GameTest.Post<LoginResultDTO>(port, "Login", player).sessionId;
		return GameTest.Post<CastleLoadResultDTO>(port, "CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = player.uid, sessionId = session });
	}

	private static string DialogText()
	{
		return Object.FindObjectOfType<TutorialDialogController>().dialogLabel.text;
	}

	[Fact]
	public void ANewPlayerTapsTheGoldGeneratorToMeetTheBuilderAndTheHiddenCastleComesBackInPlace()
	{
		GameTest.StartServer();
		GameTest.NewPlayer();
		GameTest.Boot(6);
		Assert.Equal(TutorialManager.TutorialState.Welcome, TutorialManager.tutorialState);
		commands.Execute("click TutorialDialog/Continue");
		EngineHost.Run(2);
		commands.Execute("click TutorialDialog/Continue");
		EngineHost.Run(2);
		Assert.Equal("Tap the gold generator to collect its gold.", DialogText());
		Assert.Equal(new Vector3(0f, 0.5f, 0f), GameObject.Find("Construction").transform.position);
		// Two taps at the gold generator's position collect its gold and move the tutorial on to
		// the builder.
		commands.Execute("tap 3 -2");
		commands.Execute("tap 3 -2");
		EngineHost.Run(2);
		Assert.Equal(TutorialManager.TutorialState.IntroduceBuilder, TutorialManager.tutorialState);
		Assert.Equal("This is your builder. Every room needs a builder to be built.", DialogText());
		Assert.Equal(-4f, System.Array.Find(Object.FindObjectsOfType<BuildingPiece>(), x => x.type == BuildingPiece.BuildingType.GOLD_GENERATOR).transform.position.y);
	}

	[Fact]
	public void TheSeededHarpoonDoesNotFinishTheStepThatWaitsForTheNewHarpoon()
	{
		// The seeded harpoon is already built, so the step stays at CompleteHarpoon instead of
		// finishing.
		Start(Player(GameTest.StartServer(), "CompleteHarpoon"));
		EngineHost.Run(2);
		Assert.Equal(TutorialManager.TutorialState.CompleteHarpoon, TutorialManager.tutorialState);
	}

	[Fact]
	public void AHarpoonFinishedJustAfterATapEndsItsStepWithoutAnError()
	{
		Start(Player(GameTest.StartServer(), "CompleteHarpoon", harpoonBuilt: false));
		StringWriter log = new StringWriter();
		TextWriter stderr = System.Console.Error;
		// Redirects stderr so errors logged during the frames can be checked; it is restored
		// before the asserts.
		System.Console.SetError(log);
		commands.Execute("click TutorialDialog/Continue");
		// Moves the game clock forward by 181 just after the tap so the harpoon finishes on the
		// next frames.
		Helper.debugJumpedTime += 181;
		EngineHost.Run(2);
		System.Console.SetError(stderr);
		Assert.Equal(TutorialManager.TutorialState.HarpoonCompleted, TutorialManager.tutorialState);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void TheNestHousesTheTenWhelpsAndFiveStonesThatTheTrainingStepsAskFor()
	{
		Start(Player(GameTest.StartServer(), "GoToTrain"));
		// Adds 800 mana so every training click in the test is affordable.
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.MANA, 800, false);
		commands.Execute("tap -5 1.5");
		EngineHost.Run(1);
		commands.Execute("click InspectRoom/Train");
		EngineHost.Run(1);
		Assert.Equal(TutorialManager.TutorialState.TrainWhelps, TutorialManager.tutorialState);
		for (int i = 0; i < 10; i++)
			commands.Execute("click TrainWindow/Unit1/Train");
		EngineHost.Run(1);
		Assert.Equal(TutorialManager.TutorialState.TrainStones, TutorialManager.tutorialState);
		// Taken after the whelps, so only the stone cost is measured: five stones at 10 each, e.g.
		// 750 becomes 700.
		int mana = ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.MANA);
		for (int i = 0; i < 5; i++)
			commands.Execute("click TrainWindow/Unit2/Train");
		TroopTrainer nest = Object.FindObjectOfType<TroopTrainer>();
		// Stones are counted both in the queue and among housed troops, since some may finish
		// training within a frame.
		Assert.Equal(5, nest.trainingQueue.FindAll(x => x == AerialLauncher.AmmoType.AMMO_STONE).Count + nest.GetComponent<TroopHousing>().housedTroops.FindAll(x => x == AerialLauncher.AmmoType.AMMO_STONE).Count);
		Assert.Equal(mana - 5 * 10, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.MANA));
		EngineHost.Run(1);
		Assert.Equal(TutorialManager.TutorialState.CompleteTraining, TutorialManager.tutorialState);
	}

	[Fact]
	public void ProgressSavedInTheMiddleOfTheFirstAttackResumesAtTheEnemysArrival()
	{
		// Progress saved at SelectAmmo resumes at EnemyAttacks, and that state is written back to
		// the prefs.
		Start(Player(GameTest.StartServer(), "SelectAmmo"));
		Assert.Equal(TutorialManager.TutorialState.EnemyAttacks, TutorialManager.tutorialState);
		Assert.Equal("Ha! Your castle is mine!", DialogText());
		Assert.Equal("EnemyAttacks", PlayerPrefs.GetString("tutorial_state"));
	}

	[Fact]
	public void TappingOnAfterTrainingSavesTheNameChoiceToTheServerAndOpensIt()
	{
		int port = GameTest.StartServer();
		LoginDTO player = Player(port, "TrainingCompleted");
		Start(player);
		Assert.Equal("Your army is ready!", DialogText());
		commands.Execute("click TutorialDialog/Continue");
		EngineHost.Run(2);
		Assert.Equal(TutorialManager.TutorialState.SelectUsername, TutorialManager.tutorialState);
		Assert.True(Object.FindObjectOfType<UISelectUsername>().GetComponent<Animator>().GetBool("showing"));
		// The server's tutorialProgress already reads SelectUsername once the dialog opens.
		Assert.Equal("SelectUsername", ServerCastle(port, player).tutorialProgress);
	}

	[Fact]
	public void AnEmptyOrTakenNameIsRefusedAndAFreeOneNamesThePlayerAndEndsTheStep()
	{
		int port = GameTest.StartServer();
		// This player takes "Lancelot", so the later "lancelot" is expected to be refused despite
		// the different case.
		Player(port, "Done", "Lancelot");
		LoginDTO player = Player(port, "SelectUsername");
		Start(player);
		UIDialogWindow dialog = Object.FindObjectOfType<UIDialogWindow>();

		commands.Execute("click SelectUsername/Submit");
		EngineHost.Run(1);
		Assert.Equal("Please enter a name.", dialog.label.text);
		// Dismisses the error dialog before typing the next name.
		commands.Execute("click Dialog/Button1");
		commands.Execute("type SelectUsername/Name lancelot");
		commands.Execute("click SelectUsername/Submit");
		EngineHost.Run(1);
		Assert.Equal("That name is already taken.", dialog.label.text);
		Assert.Equal(TutorialManager.TutorialState.SelectUsername, TutorialManager.tutorialState);

		commands.Execute("click Dialog/Button1");
		commands.Execute("type SelectUsername/Name Galahad");
		commands.Execute("click SelectUsername/Submit");
		EngineHost.Run(2);
		Assert.Equal(TutorialManager.TutorialState.YoureDone, TutorialManager.tutorialState);
		Assert.False(Object.FindObjectOfType<UISelectUsername>().GetComponent<Animator>().GetBool("showing"));
		Assert.Equal("Galahad", Commands.Find("Main/PlayerName").GetComponent<UnityEngine.UI.Text>().text);
		// A fresh login returns the chosen name from the server.
		Assert.Equal("Galahad", GameTest.Post<LoginResultDTO>(port, "Login", player).username);
	}
}
