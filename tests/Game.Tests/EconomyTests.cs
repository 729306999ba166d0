/*
 * Drives the booted game through its economy: building and upgrading rooms, generator output,
 * crystal speed-ups and the daily reward. Each test first makes a player on a fresh local server
 * with Player. It then boots the game as that player with BootAs, and checks both the live scene
 * and, through Load, what the server kept. Player stores the server's port in a shared static
 * field, so Load talks to the server of the last Player call. Game time is pushed forward by
 * setting Helper.debugJumpedTime and then running the engine host.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using dtos.toClient;
using dtos.toServer;

public class EconomyTests
{
	/// <summary>
	/// Port of the server started by the latest Player call; Load reads it, so a test must call
	/// Player before Load.
	/// </summary>
	private static int port;

	/// <summary>A player made on the server past the tutorial with the seeded castle (changed as asked) and the seeded economy.</summary>
	private static long Player(Action<SaveGameStateManager.ConstructionData> change = null, int gold = 1000, int crystal = 25, Action<SaveGameStateManager.EconomyData> economyChange = null)
	{
		// Each call starts a new server and points the game at it, replacing the port used by
		// earlier calls.
		port = GameTest.StartServer();
		// The seeded castle is parsed afresh from the resource on every call, so one test's change
		// never reaches another test's castle.
		SaveGameStateManager.ConstructionData castle = SaveGameStateManager.ParseStringToConstructionData(Resources.Load<TextAsset>("InitialConstructionData").text);
		if (change != null)
			change(castle);
		SaveGameStateManager.EconomyData economy = SaveGameStateManager.ParseXMLData<SaveGameStateManager.EconomyData>(Resources.Load<TextAsset>("InitialEconomyData").text);
		if (economyChange != null)
			economyChange(economy);
		// Mana is fixed at 800 here; only gold and crystal vary per test.
		long uid = GameTest.PlayerPastTheTutorial(port, gold, 800, crystal, castle, economy);
		return uid;
	}

	/// <summary>Starts the game as that player (no local saves) and runs it into Main.</summary>
	private static void BootAs(long uid, Action prefs = null)
	{
		// The uid set before boot is the server's player that the game is expected to start as.
		ClientConfig.uid = uid;
		// Prefs are deleted before the prefs callback runs, so a test can seed values that the
		// boot then sees, with no other local saves left over.
		PlayerPrefs.DeleteAll();
		if (prefs != null)
			prefs();
		GameTest.NewProcess();
		// Reset because tests leave a jumped time behind; without it a later boot would start with
		// time already skipped.
		Helper.debugJumpedTime = 0;
		// Five seconds of game time is what the boot gets to reach Main, which the assert then
		// requires.
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
	}

	private static CastleLoadResultDTO Load(long uid)
	{
		// Logs in as a separate client to get its own session and reads the castle the server
		// holds, independent of the game's session.
		long session = GameTest.Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
		return GameTest.Post<CastleLoadResultDTO>(port, "CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = uid, sessionId = session });
	}

	private static BuildingPiece Room(BuildingPiece.BuildingType type)
	{
		// First room of that type in the scene, or null when there is none.
		return Array.Find(UnityEngine.Object.FindObjectsOfType<BuildingPiece>(), x => x.type == type);
	}

	private static UIRoomHud Hud(BuildingPiece room)
	{
		// Matches the HUD by the room it belongs to.
		return Array.Find(UnityEngine.Object.FindObjectsOfType<UIRoomHud>(), x => x.GetBuildingPiece() == room);
	}

	private static string Text(string path)
	{
		return Commands.Find(path).GetComponent<Text>().text;
	}

	private static int Gold
	{
		get { return ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.GOLD); }
	}

	[Fact]
	public void ARoomUnderConstructionIsBuiltAfterItsTimeFreesItsBuilderAndTheServerKeepsIt()
	{
		// The seeded harpoon is marked unbuilt, so the game starts with it under construction and
		// its one builder busy.
		long uid = Player(castle => castle.buildings.Find(x => x.id == "harpoon").isBuilt = false);
		BootAs(uid);
		BuildingPiece harpoon = Room(BuildingPiece.BuildingType.HARPOON_DEF);
		Assert.False(harpoon.isBuilt);
		Assert.Equal("0/1", Text("Builders/Count"));
		Assert.Equal("Building", Hud(harpoon).buildingLabel.text);
		// The boot has used about five seconds of the three-minute build, so the label shows 3m,
		// or 2m with leftover seconds such as 2m 55s.
		Assert.Matches("^(3m|2m( [1-5]?[0-9]s)?)$", Hud(harpoon).timeLabel.text);
		Assert.Equal("building", Hud(harpoon).legacyAnimation.currentState.key);
		Assert.False(Builder.HasBuilderFree());

		// 181 s passes the three-minute build; Run(2) gives the game frames to finish it, free the
		// builder and save to the server.
		Helper.debugJumpedTime = 181;
		EngineHost.Run(2);
		Assert.True(harpoon.isBuilt);
		Assert.Equal("1/1", Text("Builders/Count"));
		Assert.Equal("", Hud(harpoon).timeLabel.text);
		// Reading back through Load shows the finished state reached the server, not just the
		// scene.
		SaveGameStateManager.ConstructionData saved = SaveGameStateManager.ParseStringToConstructionData(Load(uid).data);
		Assert.True(saved.buildings.Find(x => x.id == "harpoon").isBuilt);
	}

	[Fact]
	public void AnUpgradeTakesItsCostAndRaisesTheLevelAfterItsTimeOrAsksForCrystalsWhenGoldIsShort()
	{
		BootAs(Player());
		Commands commands = new Commands(System.IO.TextWriter.Null);
		// The tap at -1, -2.5 opens the builder's inspect window, as the upgraded builder below
		// shows.
		commands.Execute("tap -1 -2.5");
		EngineHost.Run(1);
		Assert.Equal("300", Text("InspectRoom/UpgradeInfo/Cost"));
		commands.Execute("click InspectRoom/Upgrade");
		BuildingPiece builder = Room(BuildingPiece.BuildingType.BUILDER);
		// 1000 gold minus the 300 upgrade cost leaves 700, taken at the click while the level is
		// still 1.
		Assert.Equal(700, Gold);
		Assert.True(builder.isUpgrading);
		Assert.Equal(1, builder.buildingLevel);
		// An 11 s jump outruns the builder upgrade, which raises its level to 2 and the builder
		// count to 2.
		Helper.debugJumpedTime = 11;
		EngineHost.Run(1);
		Assert.Equal(2, builder.buildingLevel);
		Assert.Equal(2, Builder.GetTotalBuilderCount());

		// The throne room's next level costs 2000: the prompt offers the 1300 lacking for 130 crystals.
		commands.Execute("tap -5 -2.5");
		EngineHost.Run(1);
		commands.Execute("click InspectRoom/Upgrade");
		// With only 700 gold the click opens the crystal prompt and flags the gold display as
		// insufficient instead of starting the upgrade.
		Assert.True(Commands.Find("CrystalPrompt").GetComponent<Animator>().GetBool("showing"));
		// 1300 gold lacking costs 130 crystals, ten gold per crystal.
		Assert.Equal("130", Text("CrystalPrompt/Crystals"));
		Assert.Equal("1300", Text("CrystalPrompt/Gold/Amount"));
		Assert.True(Commands.Find("Resources/Gold").GetComponent<Animator>().GetBool("insufficient"));
		// The player holds only 25 crystals, so spending 130 fails: the throne room does not
		// upgrade and gold stays at 700.
		commands.Execute("click CrystalPrompt/Spend");
		Assert.False(Room(BuildingPiece.BuildingType.THRONE_ROOM).isUpgrading);
		Assert.Equal(700, Gold);
	}

	[Fact]
	public void AnUpgradeIsRefusedAtTheMaximumLevel()
	{
		// The builder is set to level 3 and gold to 5000, so only the level can stop the upgrade.
		BootAs(Player(castle => castle.buildings.Find(x => x.id == "builder").level = 3, 5000));
		BuildingPiece builder = Room(BuildingPiece.BuildingType.BUILDER);
		Assert.False(builder.CanUpgrade());
		// Upgrade is called anyway and must neither start an upgrade nor take any gold.
		builder.Upgrade();
		Assert.False(builder.isUpgrading);
		Assert.Equal(5000, Gold);
	}

	[Fact]
	public void AGeneratorGathersItsHourlyRateUpToItsCapacityAndATapCollectsWithinTheStorageCap()
	{
		long uid = Player();
		BootAs(uid);
		ResourceGenerator generator = Room(BuildingPiece.BuildingType.GOLD_GENERATOR).GetComponent<ResourceGenerator>();
		// At 200 gold per hour, 1800 s gives 100, while 10 h would give 2000 and is held to the
		// generator's capacity of 500.
		Assert.Equal(200, generator.resourcesPerHour);
		Helper.debugJumpedTime = 1800;
		// GetGatheredAmount reads the jumped time directly, so no engine run is needed between
		// these checks.
		Assert.Equal(100, generator.GetGatheredAmount());
		Helper.debugJumpedTime = 10 * 3600;
		Assert.Equal(500, generator.GetGatheredAmount());

		// Gold 1000 of a 1500 cap: the tap takes 500, the storages hold 1500.
		new Commands(System.IO.TextWriter.Null).Execute("tap 3 -2.5");
		Assert.Equal(1500, Gold);
		// The HUD shows the collected 500 and plays its collect animation.
		Assert.Equal("500", Hud(generator.GetComponent<BuildingPiece>()).resourceAmountLabel.text);
		Assert.Equal("collect_resource", Hud(generator.GetComponent<BuildingPiece>()).legacyAnimation.currentState.key);
		// Collecting resets the gathered amount, so the jumped ten hours no longer count.
		Assert.Equal(0, generator.GetGatheredAmount());
		// Three seconds give the save time to reach the server before Load.
		EngineHost.Run(3);
		SaveGameStateManager.EconomyData saved = SaveGameStateManager.ParseXMLData<SaveGameStateManager.EconomyData>(Load(uid).economyData);
		// The saved gather timestamp must match the generator's to three decimal places.
		Assert.Equal(generator.gatheredTimestamp, saved.generators.Find(x => x.buildingId == "goldgenerator").gatherTimestamp, 3);
		// A second Load logs in again; the gold kept is the capped 1500.
		Assert.Equal(1500, Load(uid).gold);
	}

	[Fact]
	public void CrystalsBuyTimeAtOnePerStartedMinuteAndFinishTheRoom()
	{
		// One crystal per started minute: 0 s costs 0, 60 s is one minute so 1, and 61 s starts a
		// second minute so 2.
		Assert.Equal(0, ResourceManager.GetCrystalCostForTime(0));
		Assert.Equal(1, ResourceManager.GetCrystalCostForTime(60));
		Assert.Equal(2, ResourceManager.GetCrystalCostForTime(61));

		// The nest trains two whelps of 5 s.
		BootAs(Player(castle => castle.buildings.Find(x => x.id == "harpoon").isBuilt = false, crystal: 0, economyChange: economy =>
		{
			// Two whelps are queued with training started at the current timestamp, so they are
			// still training after the boot.
			economy.troopTrainings[0].queuedTroops.AddRange(new[] { AerialLauncher.AmmoType.WHELP, AerialLauncher.AmmoType.WHELP });
			economy.troopTrainings[0].trainingStarted = Helper.GetTimestamp();
		}));
		BuildingPiece harpoon = Room(BuildingPiece.BuildingType.HARPOON_DEF);
		Commands commands = new Commands(System.IO.TextWriter.Null);
		// The tap at 5, 1.5 opens the unbuilt harpoon; with about 175 s left after the boot, three
		// minutes are started, hence a cost of 3.
		commands.Execute("tap 5 1.5");
		EngineHost.Run(1);
		Assert.Equal("3", Text("InspectRoom/SpeedUpBuilding/Cost"));
		// With zero crystals the speed-up is refused and the harpoon stays unbuilt.
		commands.Execute("click InspectRoom/SpeedUpBuilding/SpeedUp");
		Assert.False(harpoon.isBuilt);
		// Adding exactly the 3 crystals lets the second click finish the room and leaves 0.
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.CRYSTAL, 3, false);
		commands.Execute("click InspectRoom/SpeedUpBuilding/SpeedUp");
		Assert.True(harpoon.isBuilt);
		Assert.Equal(0, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL));

		// The whelps still in training: one crystal houses both at once.
		commands.Execute("click InspectRoom/Close");
		EngineHost.Run(1);
		TroopTrainer nest = Room(BuildingPiece.BuildingType.NEST).GetComponent<TroopTrainer>();
		// Both whelps are still queued, since BootAs left the jumped time at 0.
		Assert.Equal(2, nest.trainingQueue.Count);
		commands.Execute("tap -5 1.5");
		EngineHost.Run(1);
		// Ten seconds of training with about five gone fit in one started minute, so the cost is
		// 1.
		Assert.Equal("1", Text("InspectRoom/SpeedUpTraining/Cost"));
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.CRYSTAL, 1, false);
		commands.Execute("click InspectRoom/SpeedUpTraining/SpeedUp");
		Assert.Empty(nest.trainingQueue);
		// The speed-up empties the queue and puts both whelps into the nest's housing.
		Assert.Equal(2, nest.GetComponent<TroopHousing>().GetHousedCount());
		Assert.Equal(0, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL));
	}

	[Fact]
	public void TheDailyRewardIsPaidAfterADayWithItsComboAndShownOnce()
	{
		long uid = Player();
		BootAs(uid, () =>
		{
			// These prefs are set after BootAs deletes prefs, so the boot sees a finished tutorial
			// and a combo of 4 last paid 25 hours ago.
			PlayerPrefs.SetString("tutorial_state", "Done");
			PlayerPrefs.SetInt("daily_login_combo", 4);
			PlayerPrefs.SetString("last_rewarded_login", "" + (Helper.GetTimestamp() - 25 * 3600));
		});
		// Past a day, the combo rises from 4 to 5 and pays 5 crystals: 25 + 5 = 30.
		Assert.Equal(30, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL));
		Assert.Equal(5, PlayerPrefs.GetInt("daily_login_combo", 0));
		UIDailyReward popup = UnityEngine.Object.FindObjectOfType<UIDailyReward>();
		Assert.True(popup.GetComponent<Animator>().GetBool("showing"));
		Assert.Equal("5", Text("DailyReward/Reward1/Amount"));
		Assert.Equal("5", Text("DailyReward/Days"));
		new Commands(System.IO.TextWriter.Null).Execute("click DailyReward/OK");
		Assert.False(popup.GetComponent<Animator>().GetBool("showing"));

		// Another view and back: no second popup, no second payment.
		UnityEngine.Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.SelectTarget, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(3);
		UnityEngine.Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(4);
		Assert.False(popup.GetComponent<Animator>().GetBool("showing"));
		Assert.Equal(30, ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL));
		// The server holds the same 30 crystals, so the payment was saved once.
		Assert.Equal(30, Load(uid).crystal);
	}
}
