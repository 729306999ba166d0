/*
 * Tests for choosing an attack target: a PvP opponent's display and next-castle cost, loading a
 * PvE level or the tutorial level, refusing an attack without troops, handling no opponent, and
 * the rule for unlocking PvE levels. Player creates a level-2 account through
 * GameTest.PlayerPastTheTutorial, with stone troops in a single quarters, and can report one
 * completed PvE level. SelectTargetAs boots as that account and opens SelectTarget. Tap sends a
 * click event straight to an object found by path.
 */
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using dtos.toClient;
using dtos.toServer;

public class TargetTests
{
	/// <summary>A player made on the server past the tutorial: a level-2 castle with sleeping quarters housing the given troops.</summary>
	private static long Player(int port, int gold, int troops, StaticGameUtility.CompletedPVELevel completed = null)
	{
		SaveGameStateManager.ConstructionData castle = new SaveGameStateManager.ConstructionData();
		castle.buildings.Add(new BuildingModel { id = "quarters", buildingType = BuildingPiece.BuildingType.SLEEPING_QUARTERS, isBuilt = true, posY = 1 });
		SaveGameStateManager.EconomyData economy = new SaveGameStateManager.EconomyData();
		// Each of the troops becomes one stone entry housed in the quarters.
		for (int i = 0; i < troops; i++)
			economy.troopHousings.Add(new TroopHousingModel { buildingId = "quarters", type = AerialLauncher.AmmoType.AMMO_STONE });
		// The gold amount is passed as both gold and mana, and the castle level is 2.
		long uid = GameTest.PlayerPastTheTutorial(port, gold, gold, 0, castle, economy, 2);
		if (completed != null)
		{
			// The completed level is reported under a fresh login, whose session id the post
			// needs.
			long session = GameTest.Post<LoginResultDTO>(port, "Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
			GameTest.Post<BaseToClientDTO>(port, "PVELevelCompleted", new PVELevelCompletedDTO { clientVersion = 1, uid = uid, sessionId = session,
				levelInfo = new CastleLoadResultDTO.PVELevelInfo { levelId = completed.levelId, stars = completed.stars, lootedGold = completed.lootedGold, lootedMana = completed.lootedMana } });
		}
		return uid;
	}

	/// <summary>Starts the game as that player on this machine and opens SelectTarget from Main.</summary>
	private static UISelectTarget SelectTargetAs(long uid)
	{
		ClientConfig.uid = uid;
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		// The castle list is static and carries over between tests, so it is cleared before the
		// boot that fills it.
		StaticGameUtility.attackCastles.Clear();
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
		Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.SelectTarget, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(3);
		Assert.Equal("SelectTarget", Application.loadedLevelName);
		return Object.FindObjectOfType<UISelectTarget>();
	}

	private static void Tap(string path)
	{
		// The click goes straight to the object's handlers, with no pointer position or raycast
		// involved.
		ExecuteEvents.Execute(Commands.Find(path), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	[Fact]
	public void AnOpponentShowsWithItsLootAndTheNextCastleCostsFiftyGold()
	{
		int port = GameTest.StartServer();
		long opponent = Player(port, 1000, 0);
		UISelectTarget select = SelectTargetAs(Player(port, 500, 1));

		// An opponent holding 1000 gold and mana shows 200 of each as loot, and the next castle
		// costs 50.
		Assert.Single(StaticGameUtility.attackCastles);
		Assert.Equal("Player" + opponent, select.playerName.text);
		Assert.Equal("2", select.playerLevel.text);
		Assert.Equal("200", select.availableGold.text);
		Assert.Equal("200", select.availableMana.text);
		Assert.Equal("50", select.nextCastlePrice.text);

		// A second tap before new opponents arrive has nothing to skip to and costs nothing.
		Tap("SelectTarget/NextCastle");
		Tap("SelectTarget/NextCastle");
		EngineHost.Run(1);
		Assert.Equal(450, StaticGameUtility.GetResource(ResourceManager.ResourceType.GOLD));
		Assert.Equal("Player" + opponent, select.playerName.text);
	}

	[Fact]
	public void APveLevelLoadsItsCastleLessWhatWasLootedAndRequestsTheAttack()
	{
		int port = GameTest.StartServer();
		// With 100 gold and 250 mana already looted from level 1, the reloaded level carries 200
		// gold and no mana.
		StaticGameUtility.CompletedPVELevel done = new StaticGameUtility.CompletedPVELevel { levelId = "pve_level_1", stars = 1, lootedGold = 100, lootedMana = 250 };
		SelectTargetAs(Player(port, 0, 1, done));
		// One star on level 1 unlocks level 2, while level 3 has no Play button, so Find throws.
		Assert.NotNull(Commands.Find("Level2/Play"));
		Assert.Throws<System.ArgumentException>(() => Commands.Find("Level3/Play"));

		Tap("Level1/Play");
		EngineHost.Run(5);
		StaticGameUtility.PveCastleToAttack target = Assert.IsType<StaticGameUtility.PveCastleToAttack>(StaticGameUtility.targetCastle);
		Assert.Equal("pve_level_1", target.levelId);
		Assert.Equal(200, target.gold);
		Assert.Equal(0, target.mana);
		Assert.Equal(GameViewController.GameView.Attack, GameViewBehaviour.currentGameView);
		// Every building in the level data is spawned as a BuildingPiece under the construction
		// root.
		Assert.Equal(target.data.buildings.Count, Object.FindObjectOfType<ConstructionSingleton>().GetComponentsInChildren<BuildingPiece>().Length);
	}

	[Fact]
	public void TheTutorialLevelHasNoConfigurationSoItsCastleComesWithoutLoot()
	{
		int port = GameTest.StartServer();
		ClientConfig.uid = Player(port, 0, 1);
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		GameTest.Boot(5);
		// The static fields pick a fixed level before FindOpponent is requested as a system
		// change, so SelectTarget is skipped.
		UIFindOpponent.randomOpponent = false;
		UIFindOpponent.levelToAttack = "pve_tutorial";
		Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.FindOpponent, GameViewController.GameViewChangeSource.System);
		EngineHost.Run(5);
		StaticGameUtility.PveCastleToAttack target = Assert.IsType<StaticGameUtility.PveCastleToAttack>(StaticGameUtility.targetCastle);
		Assert.Equal(0, target.gold);
		Assert.Equal(string.Empty, target.name);
		Assert.Equal(GameViewController.GameView.Attack, GameViewBehaviour.currentGameView);
		Assert.Equal(target.data.buildings.Count, Object.FindObjectOfType<ConstructionSingleton>().GetComponentsInChildren<BuildingPiece>().Length);
	}

	[Fact]
	public void WithNoTroopsHousedNoAttackStarts()
	{
		int port = GameTest.StartServer();
		// With no troops housed, pressing Play leaves the view at SelectTarget.
		SelectTargetAs(Player(port, 0, 0));
		Tap("Level1/Play");
		EngineHost.Run(3);
		Assert.Equal(GameViewController.GameView.SelectTarget, GameViewBehaviour.currentGameView);
	}

	[Fact]
	public void APlayerAloneOnTheServerIsToldNoOpponentWasFoundAndGoesBackToMain()
	{
		int port = GameTest.StartServer();
		UISelectTarget select = SelectTargetAs(Player(port, 0, 1));
		// The only player on the server gets no castles, so Attack leads to a not-found dialog,
		// and its button returns to Main.
		Assert.Empty(StaticGameUtility.attackCastles);

		Tap("SelectTarget/Attack");
		EngineHost.Run(3);
		Assert.Equal(GameViewController.GameView.FindOpponent, GameViewBehaviour.currentGameView);
		Assert.Equal(GameViewBehaviour.GetLocalizedText("find_opponent.opponent_not_found"), Object.FindObjectOfType<UIDialogWindow>().label.text);

		Tap("Dialog/Button1");
		EngineHost.Run(3);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
	}

	[Fact]
	public void APveLevelIsPlayableOnceEveryEarlierLevelHasAStar()
	{
		// Index 0 is always playable. A later index needs a record for each earlier level with
		// more than 0 stars, so a record with 0 stars does not count.
		StaticGameUtility.completedPVELevels.Clear();
		Assert.True(PVEProgressionHelper.IsPlayable(0));
		Assert.False(PVEProgressionHelper.IsPlayable(1));

		StaticGameUtility.completedPVELevels.Add(new StaticGameUtility.CompletedPVELevel { levelId = "pve_level_1", stars = 0 });
		Assert.False(PVEProgressionHelper.IsPlayable(1));

		StaticGameUtility.completedPVELevels[0].stars = 2;
		Assert.True(PVEProgressionHelper.IsPlayable(1));
		Assert.False(PVEProgressionHelper.IsPlayable(2));

		StaticGameUtility.completedPVELevels.Add(new StaticGameUtility.CompletedPVELevel { levelId = "pve_level_2", stars = 3 });
		Assert.True(PVEProgressionHelper.IsPlayable(2));
	}
}
