/*
 * End-to-end attack tests. Each test starts a local game server and creates an attacker through
 * server calls; for PvP it also creates a defender whose castle is PvE level 1. It then boots the
 * client as the attacker, goes through Main into the Attack scene, and drives the scene with
 * scripted input lines or direct HitDamage calls. Assertions cover building damage, loot, troop
 * counts, the results view and what the server returns afterwards. The static port and attacker
 * fields are set by PveAttack or PvpAttack and read by Post, Load and the assertions, so every
 * test calls one of those two first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using dtos.toClient;
using dtos.toServer;
using gameConfig;

public class AttackTests
{
	/// <summary>
	/// Port of the server from the latest GameTest.StartServer call; every helper below posts to
	/// it, and each test's setup overwrites it.
	/// </summary>
	private static int port;

	/// <summary>
	/// Serializes the request with the game's own JSON converter and posts it to the route on
	/// 127.0.0.1. It blocks on .Result for both the send and the body read, so a failed request
	/// surfaces as an AggregateException thrown here.
	/// </summary>
	private static T Post<T>(string route, object request)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent body = new StringContent(NetworkManager.objectToJSONString(request), Encoding.UTF8, "application/json");
			string reply = client.PostAsync("http://127.0.0.1:" + port + "/" + route, body).Result.Content.ReadAsStringAsync().Result;
			return NetworkManager.JsonToObject<T>(reply);
		}
	}

	/// <summary>A player on the server past the tutorial, with the castle and gold given and these troops housed in "quarters".</summary>
	private static long Player(SaveGameStateManager.ConstructionData castle, int gold, out long cid, params AerialLauncher.AmmoType[] troops)
	{
		// Adds to the ConstructionData passed in, so the caller's object is changed too; every
		// troop housing below names the id "quarters", so the two must match.
		castle.buildings.Add(new BuildingModel { id = "quarters", buildingType = BuildingPiece.BuildingType.SLEEPING_QUARTERS, isBuilt = true, posX = 20, posY = 1 });
		SaveGameStateManager.EconomyData economy = new SaveGameStateManager.EconomyData();
		// One housing entry per troop argument: a type given twice houses two of it, and no
		// arguments (the defender's case) houses none.
		foreach (AerialLauncher.AmmoType troop in troops)
			economy.troopHousings.Add(new TroopHousingModel { buildingId = "quarters", type = troop });
		// Only the uid comes back from registration, so the castle id is read back with a login
		// and a castle load.
		long uid = GameTest.PlayerPastTheTutorial(port, gold, gold, 0, castle, economy);
		cid = Load(uid).castleId;
		return uid;
	}

	private static SaveGameStateManager.ConstructionData Level1()
	{
		// Parsed afresh on each call, so the castle handed to Player for a defender and the one
		// used as a PvE target are separate objects.
		return SaveGameStateManager.ParseStringToConstructionData(Resources.Load("PvE castles/pve_level_1").ToString());
	}

	private static CastleLoadResultDTO Load(long uid)
	{
		// CastleLoad needs the session id that the login returns, so the two calls always go in
		// this order.
		long session = Post<LoginResultDTO>("Login", new LoginDTO { clientVersion = 1, uid = uid }).sessionId;
		return Post<CastleLoadResultDTO>("CastleLoad", new CastleLoadDTO { clientVersion = 1, uid = uid, sessionId = session });
	}

	/// <summary>Boots as that player into Main, finds the target (PvE: given; PvP: started on the server) and opens the Attack view.</summary>
	private static AttackManager AttackAs(long uid, StaticGameUtility.CastleToAttack target)
	{
		// Sets the uid the client will use, clears saved preferences and starts a fresh game
		// process, so nothing from an earlier test carries into this boot.
		ClientConfig.uid = uid;
		PlayerPrefs.DeleteAll();
		GameTest.NewProcess();
		// Clears any time jump left by an earlier test (RunningOutOfTimeEndsTheAttack sets 181),
		// which would otherwise carry into the new attack.
		Helper.debugJumpedTime = 0;
		GameTest.Boot(5);
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
		// A PvE target is set directly on the client; a PvP target is first started on the server
		// through DoStartAttack.
		if (target.isPve())
			StaticGameUtility.targetCastle = target;
		else
			NetworkManager.GetSingleton().DoStartAttack((StaticGameUtility.PlayerCastleToAttack)target);
		// One run of the engine between starting the target and requesting the Attack view.
		EngineHost.Run(1);
		Object.FindObjectOfType<GameViewController>().RequestView(GameViewController.GameView.Attack, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(4);
		// The scene name confirms that the view change really loaded the Attack scene.
		Assert.Equal("Attack", Application.loadedLevelName);
		return Object.FindObjectOfType<AttackManager>();
	}

	/// <summary>
	/// uid of the attacker from the latest PveAttack or PvpAttack; the victory test reloads this
	/// player from the server to check the saved loot.
	/// </summary>
	private static long attacker;

	private static AttackManager PveAttack(params AerialLauncher.AmmoType[] troops)
	{
		// The attacker has an empty castle and 0 gold, so any gold seen afterwards is loot. The
		// target holds 400 gold and 200 mana, and the loot tests below are worked from that 400.
		port = GameTest.StartServer();
		long cid;
		attacker = Player(new SaveGameStateManager.ConstructionData(), 0, out cid, troops);
		return AttackAs(attacker, new StaticGameUtility.PveCastleToAttack { levelId = "pve_level_1", data = Level1(), gold = 400, mana = 200 });
	}

	/// <summary>An attack on a player whose castle is PvE level 1 with 2000 gold and mana; gives the defender's uid.</summary>
	private static long PvpAttack(params AerialLauncher.AmmoType[] troops)
	{
		port = GameTest.StartServer();
		long defenderCid, cid;
		// The defender is created first and houses no troops; its 2000 gold is what
		// RetreatEndsThePvpAttack subtracts stolenGold from.
		long defender = Player(Level1(), 2000, out defenderCid);
		attacker = Player(new SaveGameStateManager.ConstructionData(), 0, out cid, troops);
		// The AttackManager returned here is not needed; the PvP tests find their objects in the
		// scene themselves.
		AttackAs(attacker, new StaticGameUtility.PlayerCastleToAttack { cid = defenderCid });
		return defender;
	}

	private static void Run(params string[] lines)
	{
		// All lines run in order on one Commands instance that writes its output to the console.
		Commands commands = new Commands(System.Console.Out);
		foreach (string line in lines)
			commands.Execute(line);
	}

	private static BuildingPiece Room(BuildingPiece.BuildingType type)
	{
		// LINQ First throws InvalidOperationException when the scene has no building of that type.
		return Object.FindObjectsOfType<BuildingPiece>().First(x => x.type == type);
	}

	/// <summary>The defender's last logged attack, once the attacker's game has sent it (the record is packed on another thread).</summary>
	private static ListAttacksResultDTO.AttackLog LastAttackOn(long defender)
	{
		// The loop treats a failed login as the record not being there yet. It polls every half
		// second of engine time, and the Stopwatch caps this at 10000 ms of real time, not engine
		// time.
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (true)
		{
			LoginResultDTO login = Post<LoginResultDTO>("Login", new LoginDTO { clientVersion = 1, uid = defender });
			if (!login.failed)
				return Post<ListAttacksResultDTO>("ListAttacks", new ListAttacksDTO { clientVersion = 1, uid = defender, sessionId = login.sessionId }).attacks.Last();
			Assert.True(clock.ElapsedMilliseconds < 10000, "the attack never ended on the server");
			EngineHost.Run(0.5f);
		}
	}

	[Fact]
	public void AStoneFlungFromTheLauncherHitsTheCastleAndLoots()
	{
		// One stone is housed. The script clicks the first ammo slot, presses near (-20, -2),
		// drags down and left to (-29, -7) and lets go. The hit must damage a building, raid gold
		// or mana, and leave a stone count of 0.
		AttackManager attack = PveAttack(AerialLauncher.AmmoType.AMMO_STONE);
		Run("click Attack/Ammo1", "wait 2", "press -20 -2", "move -20.4 -2.2", "move -29 -7", "release", "wait 3");
		Assert.Contains(Object.FindObjectsOfType<BuildingPiece>(), p => p.forceTaken > 0);
		Assert.True(attack.raidedGold > 0 || attack.raidedMana > 0);
		Assert.Equal(0, AttackInventory.GetSingleton().GetCurrentCount(AerialLauncher.AmmoType.AMMO_STONE));
	}

	[Fact]
	public void ABallStrikingARoomDamagesItByTheSpeedOfImpact()
	{
		PveAttack(AerialLauncher.AmmoType.AMMO_STONE);
		BuildingPiece room = Room(BuildingPiece.BuildingType.ARCHERS_TOWER);
		GameObject ball = Object.Instantiate(AttackPrefabs.Ammo(AerialLauncher.AmmoType.AMMO_STONE));
		// The ball starts 3.55 above the archers tower's position, falling at 12. The expected
		// force of 12 to 12.5 is that speed, with a little gained while it falls the short gap.
		ball.transform.position = room.transform.position + new Vector3(0, 3.55f, 0);
		ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -12);
		EngineHost.Run(0.1f);
		Assert.InRange(room.forceTaken, 12f, 12.5f);
	}

	[Fact]
	public void LootIsTheStoragesShareOfTheGoldInProportionToTheDamage()
	{
		AttackManager attack = PveAttack(AerialLauncher.AmmoType.AMMO_STONE);
		// 400 gold in two gold storages (the throne room and the gold storage): a quarter of one is 50.
		BuildingPiece storage = Room(BuildingPiece.BuildingType.GOLD_STORAGE);
		storage.HitDamage(storage.forceToEndure / 4, false);
		// Worked: the throne room and this storage each hold 200 of the 400 gold, and a quarter of
		// this storage's endurance gives 200 × 1/4 = 50.
		Assert.Equal(50f, attack.raidedGold, 3);
		// Damage past the room's endurance pays nothing more, and a further hit takes nothing back.
		storage.HitDamage(storage.forceToEndure, false);
		// After this hit the storage has taken 1.25 times its endurance, yet the loot stops at its
		// whole 200.
		Assert.Equal(200f, attack.raidedGold, 3);
		storage.HitDamage(storage.forceToEndure / 4, false);
		Assert.Equal(200f, attack.raidedGold, 3);
	}

	[Fact]
	public void AWarriorDroppedNearTheCastleWalksToARoomAndStrikesItWhileTheTowerShootsAtIt()
	{
		PveAttack(AerialLauncher.AmmoType.WARRIOR);
		// Troop1 is selected and a tap at (-8, 0) drops the warrior. After five more seconds it
		// must still exist, must have taken some damage, and must have damaged some building.
		Run("click Attack/Troop1", "wait 1", "tap -8 0", "wait 5");
		WarriorController warrior = Object.FindObjectOfType<WarriorController>();
		Assert.NotNull(warrior);
		Assert.True(warrior.forceTaken > 0);
		Assert.Contains(Object.FindObjectsOfType<BuildingPiece>(), p => p.forceTaken > 0);
	}

	[Fact]
	public void AWhelpDroppedNearTheCastleBreathesOnARoomWithTheDragonsSounds()
	{
		PveAttack(AerialLauncher.AmmoType.WHELP);
		Run("click Attack/Troop1", "wait 1", "tap -8 2", "wait 6");
		Assert.Contains(Object.FindObjectsOfType<BuildingPiece>(), p => p.forceTaken > 0);
		// The sound check reads the clips on the AudioManager's own AudioSource components; both
		// the attack clip and the hit clip must be present on one of them.
		AudioSource[] sounds = Object.FindObjectOfType<AudioManager>().GetComponents<AudioSource>();
		Assert.Contains(sounds, s => s.clip.name == "dragon_attack");
		Assert.Contains(sounds, s => s.clip.name == "dragon_hit");
	}

	[Fact]
	public void DestroyingEveryRoomWinsWithThreeStarsAndTheLootReachesTheServerAndMain()
	{
		AttackManager attack = PveAttack(AerialLauncher.AmmoType.AMMO_STONE);
		// Each room takes exactly its full endurance, so the whole 400 gold is looted.
		foreach (BuildingPiece room in Object.FindObjectsOfType<BuildingPiece>())
			room.HitDamage(room.forceToEndure, false);
		EngineHost.Run(2);
		Assert.Equal(GameViewController.GameView.AttackResults, GameViewBehaviour.currentGameView);
		Assert.Equal(GameViewBehaviour.GetLocalizedText("attack_results.victory"), Commands.Find("AttackResults/Result").GetComponent<UnityEngine.UI.Text>().text);
		// The results screen shows the full 400 loot as text.
		Assert.Equal("400", Commands.Find("AttackResults/Loot/Gold").GetComponent<UnityEngine.UI.Text>().text);

		Run("click AttackResults/Continue", "wait 4");
		Assert.Equal(GameViewController.GameView.Main, GameViewBehaviour.currentGameView);
		// The attacker started with 0 gold, so a balance of 400 is exactly the loot, applied on
		// the client after Continue.
		Assert.Equal(400, StaticGameUtility.GetResource(ResourceManager.ResourceType.GOLD));
		CastleLoadResultDTO saved = Load(attacker);
		// Single throws unless exactly one completed entry exists for pve_level_1. The server must
		// hold 3 stars, 400 looted gold, 400 as the player's gold and 400 in the economy XML.
		CastleLoadResultDTO.PVELevelInfo level = saved.completedPVELevels.Single(x => x.levelId == "pve_level_1");
		Assert.Equal(3, level.stars);
		Assert.Equal(400, level.lootedGold);
		Assert.Equal(400, saved.gold);
		Assert.Equal(400, SaveGameStateManager.ParseXMLData<SaveGameStateManager.EconomyData>(saved.economyData).resourceMaterialModel.goldAmount);
	}

	[Fact]
	public void RetreatEndsThePvpAttackAndTheDefenderLosesTheLoot()
	{
		long defender = PvpAttack(AerialLauncher.AmmoType.AMMO_STONE);
		BuildingPiece storage = Room(BuildingPiece.BuildingType.GOLD_STORAGE);
		// Half the storage's endurance makes the stolen gold positive before the retreat.
		storage.HitDamage(storage.forceToEndure / 2, false);
		Run("click Attack/Retreat", "wait 2");
		Assert.Equal(GameViewBehaviour.GetLocalizedText("attack_results.defeat"), Commands.Find("AttackResults/Result").GetComponent<UnityEngine.UI.Text>().text);
		EngineHost.Run(2);
		ListAttacksResultDTO.AttackLog log = LastAttackOn(defender);
		Assert.Equal(GameConfigs.Outcome.RETREAT, log.outcome);
		Assert.True(log.stolenGold > 0);
		// The defender began with 2000, so the server balance must drop by exactly the logged
		// stolenGold.
		Assert.Equal(2000 - log.stolenGold, Load(defender).gold);
		Assert.False(string.IsNullOrEmpty(log.attackData));
	}

	[Fact]
	public void RunningOutOfTimeEndsTheAttack()
	{
		long defender = PvpAttack(AerialLauncher.AmmoType.AMMO_STONE);
		// A jump of 181 is enough to end the attack for time, as the outcome assertion expects;
		// three engine seconds let the result reach the server.
		Helper.debugJumpedTime = 181;
		EngineHost.Run(3);
		Assert.Equal(GameConfigs.Outcome.OUT_OF_TIME, LastAttackOn(defender).outcome);
	}

	[Fact]
	public void SpendingEveryTroopEndsTheAttackFiveSecondsAfterTheLastIsGone()
	{
		long defender = PvpAttack(AerialLauncher.AmmoType.AMMO_STONE);
		Run("click Attack/Ammo1", "wait 2", "press -20 -2", "move -20.4 -2.2", "move -22 -8", "release", "wait 8");
		// After the only stone is spent and eight seconds pass, the attack is still running. The
		// jump of 6 then goes past the five seconds named in the test, giving FORCES_DEPLETED.
		Assert.Equal(GameViewController.GameView.Attack, GameViewBehaviour.currentGameView);
		Helper.debugJumpedTime = 6;
		EngineHost.Run(3);
		Assert.Equal(GameConfigs.Outcome.FORCES_DEPLETED, LastAttackOn(defender).outcome);
	}

	[Fact]
	public void AFloorPassesItsHitsToItsRoom()
	{
		PveAttack(AerialLauncher.AmmoType.AMMO_STONE);
		// The floor is found among the mana storage's children, and its 10 damage must show up
		// unchanged on the room.
		BuildingPiece room = Room(BuildingPiece.BuildingType.MANA_STORAGE);
		((ITargetHandler)room.GetComponentInChildren<FloorPiece>()).ApplyDamage(10);
		Assert.Equal(10f, room.forceTaken);
	}

	[Fact]
	public void AWalkingSoldierStrikesOncePerAttackTime()
	{
		PveAttack(AerialLauncher.AmmoType.WARRIOR);
		// The leftmost building is chosen. The warrior comes straight from the para-ammo's
		// soldierPrefab, 3 to the left of the building and 0.5 above it, without the drop.
		BuildingPiece room = Object.FindObjectsOfType<BuildingPiece>().OrderBy(x => x.transform.position.x).First();
		GameObject warrior = Object.Instantiate(AttackPrefabs.Ammo(AerialLauncher.AmmoType.WARRIOR).GetComponent<ParaAmmo>().soldierPrefab);
		warrior.transform.position = room.transform.position + new Vector3(-3, 0.5f, 0);
		// The range 8 to 32 means at least one strike, and at most four seconds × 8 a second.
		EngineHost.Run(4);
		// Warriors deal 8 a second (level 1): a few strikes in four seconds, not one per physics step.
		Assert.InRange(room.forceTaken, 8f, 32f);
	}

	[Fact]
	public void ACastleCharactersPartsAreMergedIntoOneMeshWithTheirOwnTexturesWhereTheyStood()
	{
		PveAttack(AerialLauncher.AmmoType.AMMO_STONE);
		GameObject model = Commands.Find("NPC Builder/Model");
		// The merged renderer lives on the Model child of the builder character.
		SkinnedMeshRenderer merged = model.GetComponent<SkinnedMeshRenderer>();
		Mesh mesh = merged.sharedMesh;
		// The packed texture holds the body's 32 pixels, then a blank one for the untextured head: the head's first corner maps there.
		Assert.Equal(32f / 33, mesh.uv[4].x, 3);
		// Skinned by its bone, that corner is where the head stood, one above the model's pivot.
		Vector3 skinned = (merged.bones[0].localToWorldMatrix * mesh.bindposes[0]).MultiplyPoint(mesh.vertices[4]);
		Assert.True(Vector3.Distance(model.transform.TransformPoint(Vector3.up), skinned) < 0.001f);
	}
}
