/*
 * Runs one attack on a loaded target castle. OnCastleLoaded snapshots the castle's gold, mana and
 * trophy values, counts defender rooms and spreads each resource evenly over the rooms that hold a
 * matching storage. RoomDamaged then turns damage on those rooms into loot in proportion to their
 * endurance. Update checks stars, remaining rooms, elapsed time and spent forces each frame to
 * decide when to call EndAttack. EndAttack acts at most once, and half a second later it credits
 * the loot, notifies attack handlers and, for player castles, sends the result with the recorded
 * attack.
 */
using UnityEngine;
using gameConfig;
using System.Collections.Generic;
using System;

public class AttackManager : GameViewBehaviour, IRoomDamagedHandler, ICastleLoadedHandler
{
	public int battleLastsSeconds;
	public double startTime;
	private int availableGold;
	private int availableMana;
	private int availableTrophy;
	private bool isLoaded;
	private bool attackEnded;
	/// <summary>
	/// Time at which the inventory was found empty with no attacker troops or projectiles left. The
	/// attack ends more than five seconds after it, and nothing clears it once set.
	/// </summary>
	private double? forcesDepletedAt;
	private int initialBuildingCount;
	/// <summary>
	/// Star total from the previous frame, so OnStarAchieved fires only on an increase and carries
	/// the new total.
	/// </summary>
	private int oldStarCount;
	public static bool tutorialCinematic = false;
	public static bool tutorialFirstAttack = false;
	private bool tutorialFightEnded = false;
	[HideInInspector]
	public float raidedMana;
	[HideInInspector]
	public float raidedGold;
	/// <summary>
	/// Keys are room objects holding a gold storage. Values start at the even share and drop as
	/// RoomDamaged takes loot.
	/// </summary>
	Dictionary<GameObject, float> goldInRoom = new Dictionary<GameObject, float> ();
	Dictionary<GameObject, float> manaInRoom = new Dictionary<GameObject, float> ();
	private float avgGold;
	private float avgMana;

    /// <summary>
    /// Spawns two whelp ammo prefabs at fixed points high above the scene. OnCastleLoaded schedules
    /// it 3.5 seconds into the tutorial cinematic.
    /// </summary>
    private static System.Action tutoMakeWhelpBeat = delegate ()
    {
        AttackInventory.AmmoConfig whelpConfig = AttackInventory.GetSingleton().GetAmmoConfig(AerialLauncher.AmmoType.WHELP);
        GameObject whelp = (GameObject)Instantiate(whelpConfig.ammoPrefab);
        whelp.transform.position = new Vector3(2, 20, 0);

        whelp = (GameObject)Instantiate(whelpConfig.ammoPrefab);
        whelp.transform.position = new Vector3(-5, 20, 0);
    };

	public void OnCastleLoaded()
	{
		AttackInventory.GetSingleton().SetTroopHousings(StaticGameUtility.economyData.troopHousings);

		// Same debugged clock that GetTimeLeft and the tutorial 20-second check subtract from.
		this.startTime = Helper.GetDebuggedTimestamp();
		this.availableGold = StaticGameUtility.targetCastle.gold;
		this.availableMana = StaticGameUtility.targetCastle.mana;
		this.availableTrophy = StaticGameUtility.targetCastle.trophy;
		this.raidedMana = 0;
		this.raidedGold = 0;
		BroadcastToAllGameObjectsWithInterface<IAttackHandler>(delegate(IAttackHandler x, bool exists) {
			x.OnAttackStarted(this);
		});
		// Denominator of the half-destroyed star in GetStarCount.
		this.initialBuildingCount = Target.GetTargetsWithAllTags(Target.Team.Defender, new List<Target.TargetTag> { Target.TargetTag.Room }).Count;

		if (tutorialCinematic)
		{
			3.5f.DelayThenDo(tutoMakeWhelpBeat);
		}

		// estimate gold and mana per room
		foreach (var roomTarget in Target.GetTargetsWithAnyTag(Target.Team.Defender, new List<Target.TargetTag> { Target.TargetTag.Room }))
		{
			var room = roomTarget.GetGameObject();
			if (room == null)
				continue;
			
			foreach (var store in room.GetComponents<ResourceStorage>())
			{
				if (store.resourceType == ResourceManager.ResourceType.GOLD) goldInRoom[store.gameObject] = 0;
				else if (store.resourceType == ResourceManager.ResourceType.MANA) manaInRoom[store.gameObject] = 0;
			}
		}
		// Example: 3000 gold and three rooms with gold storages give avgGold 1000, which is
		// written to each key below.
		avgGold = (float) availableGold / goldInRoom.Count;
		avgMana = (float) availableMana / manaInRoom.Count;
		// The keys are copied into a list first, because assigning through the indexer while
		// enumerating Keys would invalidate the enumerator.
		foreach (var key in new List<GameObject> (goldInRoom.Keys))
		{
			goldInRoom[key] = avgGold;
		}
		foreach (var key in new List<GameObject> (manaInRoom.Keys))
		{
			manaInRoom[key] = avgMana;
		}

		// Until this is set, Update does nothing.
		this.isLoaded = true;
	}

	void Update()
	{
		if (!isLoaded || attackEnded)
			return;

		// Counts attacker troops and projectiles still in play, for the tutorial end and the
		// forces-depleted check.
		int attackerTroopCount = Target.GetTargetsWithAnyTag(Target.Team.Attacker, new List<Target.TargetTag> { Target.TargetTag.Troop, Target.TargetTag.Projectile }).Count;

		if (tutorialCinematic)
		{
			// The cinematic fight finishes once more than 20 seconds have passed and nothing of
			// the attacker remains. The objective is completed now and again five seconds later,
			// and tutorialFightEnded stops a repeat. The return below skips every normal end
			// check.
			if (!tutorialFightEnded && Helper.GetDebuggedTimestamp() - startTime > 20 && attackerTroopCount == 0)
			{
				BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(delegate(ICompleteTutorialObjectiveHandler x, bool exists) {
					x.OnTutorialObjectiveCompleted();
				});
				5f.DelayThenDo(delegate {
					BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(delegate(ICompleteTutorialObjectiveHandler x, bool exists) {
						x.OnTutorialObjectiveCompleted();
					});
				});
				tutorialFightEnded = true;
			}
			return;
		}

		int starCount = GetStarCount();
		// Example: going from 0 to 2 stars in one frame sends a single OnStarAchieved(2).
		if (starCount > oldStarCount)
		{
			BroadcastToAllGameObjectsWithInterface<IAttackHandler>(delegate(IAttackHandler x, bool exists) {
				x.OnStarAchieved(starCount);
			});
		}
		
		// are you dead yet
		int defenderBuildingCount = Target.GetTargetsWithAllTags(Target.Team.Defender, new List<Target.TargetTag> { Target.TargetTag.Room }).Count;
		// Later checks in the same frame may call EndAttack again, but attackEnded makes those
		// calls return.
		if (defenderBuildingCount == 0) {
			EndAttack(GameConfigs.Outcome.VICTORY, starCount);
		}

		// The time limit does not apply during the first tutorial attack.
		if (GetTimeLeft() <= 0 && !tutorialFirstAttack) {
			LogResult("battle_out_of_time");
			EndAttack(GameConfigs.Outcome.OUT_OF_TIME, starCount);
		}

		// This is a two-stage check. One frame records when forces ran out (never in the editor or
		// the first tutorial attack), and a later frame ends the attack once more than five
		// seconds have passed since then.
		if (forcesDepletedAt.HasValue && forcesDepletedAt + 5 < Helper.GetDebuggedTimestamp())
		{
			LogResult("battle_forces_depleted");
			EndAttack(GameConfigs.Outcome.FORCES_DEPLETED, starCount);
		}
		else if (!GameEditorSettings.IS_EDITOR && !forcesDepletedAt.HasValue && AttackInventory.GetSingleton().IsDepleted() && attackerTroopCount == 0 && !tutorialFirstAttack)
		{
			forcesDepletedAt = Helper.GetDebuggedTimestamp();
		}

		oldStarCount = starCount;
	}

	private int GetStarCount()
	{
		int achievedStar = 0;

		// Destroy 50% of defender's base.
		int defenderBuildingCount = Target.GetTargetsWithAllTags(Target.Team.Defender, new List<Target.TargetTag> { Target.TargetTag.Room }).Count;
		// Example: 10 initial rooms with 5 left gives 0.5, which earns the star. The three stars
		// are independent, so destroying every room including the HQ yields 3.
		if ((float)defenderBuildingCount / initialBuildingCount <= 0.5f)
		{
			achievedStar++;
		}

		// Destroy all defender's base.
		if (defenderBuildingCount == 0) {
			achievedStar++;
		}

		// Destroy Town hall.
		bool castleHqAlive = Target.GetTargetsWithAllTags(Target.Team.Defender, new List<Target.TargetTag> { Target.TargetTag.Room_HQ }).Count > 0;
		if (!castleHqAlive)
		{
			achievedStar++;
		}

		return achievedStar;
	}

	private double GetTimeLeft()
	{
		// Goes negative once battleLastsSeconds has elapsed.
		return battleLastsSeconds - (Helper.GetDebuggedTimestamp() - this.startTime);
	}

	private void EndAttack(GameConfigs.Outcome outcome, int starCount)
	{
		if (tutorialCinematic)
			return;

        if (this.attackEnded)
        {
            return;
        }

		// Set before the delayed work, so calls from Update or Retreat during the half-second wait
		// are ignored.
		attackEnded = true;

		if (TutorialManager.tutorialState == TutorialManager.TutorialState.FinishAttack)
		{
			BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(delegate(ICompleteTutorialObjectiveHandler x, bool exists) {
				x.OnTutorialObjectiveCompleted();
			});
		}

		// Wait for half-second before transition to let things settle down
		0.5f.DelayThenDo(delegate {

			// Truncates the loot once, so resources, PvE progress and the network report all get
			// the same whole numbers.
			this.raidedGold = (int)this.raidedGold;
			this.raidedMana = (int)this.raidedMana;

			// Any star turns a time-out, forces-depleted or retreat outcome into a victory.
			if (starCount > 0)
				outcome = GameConfigs.Outcome.VICTORY;

			StaticGameUtility.AddResource (ResourceManager.ResourceType.GOLD, (int)this.raidedGold);
			StaticGameUtility.AddResource (ResourceManager.ResourceType.MANA, (int)this.raidedMana);

			SaveGameStateManager.GetSingleton().SaveTroopHousingDataAfterAttack();

			if (TutorialManager.tutorialState == TutorialManager.TutorialState.Done && StaticGameUtility.targetCastle.isPve())
			{
				var castle = (StaticGameUtility.PveCastleToAttack) StaticGameUtility.targetCastle;

				PVEProgressionHelper.CompletedLevel(castle.levelId, starCount, (int)this.raidedGold, (int)this.raidedMana);
			}

			BroadcastToAllGameObjectsWithInterface<IAttackHandler>(delegate(IAttackHandler x, bool exists) {
				// AttackRecordManager handles this callback by closing its record, so the record
				// is complete before the clone below.
				x.OnAttackEnded(this, outcome == GameConfigs.Outcome.VICTORY);
			});

			if (!StaticGameUtility.targetCastle.isPve()) {
				var castle = (StaticGameUtility.PlayerCastleToAttack) StaticGameUtility.targetCastle;
				// Clone is a memberwise copy that shares the recordObjects list. Setting data to
				// null afterwards leaves the sent copy intact.
				NetworkManager.GetSingleton().AsyncEndAttack(outcome, castle.cid, starCount, (int)this.raidedGold, (int)this.raidedMana, AttackRecordManager.data.Clone());
				AttackRecordManager.data = null;
			} else if (!GameEditorSettings.NETWORKING_ENABLED) {
				AttackRecordManager.GetSingleton().SerializeData();
			}

			// Cleared last, because the steps above read targetCastle.
			StaticGameUtility.targetCastle = null;
		});
	}

	public void Retreat()
	{
		EndAttack(GameConfigs.Outcome.RETREAT, this.GetStarCount());
		// Logged after EndAttack has scheduled its work, so the logged loot still has its
		// fractional values.
		this.LogResult("battle_retreat");
	}

	public void Return() {
		Time.timeScale = 1;
		GUIViewController.GetSingleton().ToMain();
	}

	private void LogResult(string message)
	{
		LoggingHelper.Logger.Log(message, new Dictionary<string, object> {
			{ "time_left", this.GetTimeLeft() },
			{ "loot_gold", this.raidedGold },
			{ "loot_mana", this.raidedMana },
		});
	}

	public void RoomDamaged(BuildingPiece piece, float damage)
	{
		// Only damage within forceToEndure counts. Example: forceToEndure 100, forceTaken 110 and
		// damage 20 leave 20 − 10 = 10 lootable.
		if (piece.forceTaken > piece.forceToEndure) 
			damage = Mathf.Max(0, damage - (piece.forceTaken - piece.forceToEndure));

		if (goldInRoom.ContainsKey(piece.gameObject))
		{
			float curAmount = goldInRoom[piece.gameObject];
			// Loot is proportional to the damage fraction: avg 1000 and 10/100 damage gives 100
			// gold.
			float goldGot = this.avgGold * (damage / piece.forceToEndure);
			goldInRoom[piece.gameObject] = curAmount - goldGot;
			this.raidedGold += goldGot;
			// One particle per 5 gold. Example: 100 gold gives 20 particles, while under 5 gold
			// spawns no effect and records no event.
			float particlesToSpawn = goldGot / 5;
			if (particlesToSpawn >= 1)
			{
				BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>(delegate(ISpawnEffectHandler x, bool exists) {
					x.SpawnEffect(EffectManager.EffectType.GoldLooted, piece.transform.position, particlesToSpawn);
				});
				// Sends a RESOURCE_LOOTED event to IRecordEventHandler components in the piece's
				// hierarchy, with the particle count as the amount and the piece position.
				BroadcastToHierarchy<IRecordEventHandler>(piece.gameObject, delegate(IRecordEventHandler x, UnityEngine.EventSystems.BaseEventData y) {
					x.OnEventTriggered("RESOURCE_LOOTED", new Dictionary<string, string> {
						{ "amount", (goldGot / 5).ToString() },
						{ "type", ResourceManager.ResourceType.GOLD.ToString() },
						{ "spawnPosX", piece.transform.position.x.ToString() },
						{ "spawnPosY", piece.transform.position.y.ToString() },
					});
				});
			}
		}
		if (manaInRoom.ContainsKey(piece.gameObject))
		{
			float curAmount = manaInRoom[piece.gameObject];
			// Same proportional formula as gold, using the mana average.
			float manaGot = this.avgMana * (damage / piece.forceToEndure);
			manaInRoom[piece.gameObject] = curAmount - manaGot;
			this.raidedMana += manaGot;
			float particlesToSpawn = manaGot / 5;
			if (particlesToSpawn >= 1)
			{
				BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>(delegate(ISpawnEffectHandler x, bool exists) {
					x.SpawnEffect(EffectManager.EffectType.ManaLooted, piece.transform.position, particlesToSpawn);
				});
				BroadcastToHierarchy<IRecordEventHandler>(piece.gameObject, delegate(IRecordEventHandler x, UnityEngine.EventSystems.BaseEventData y) {
					x.OnEventTriggered("RESOURCE_LOOTED", new Dictionary<string, string> {
						{ "amount", (manaGot / 5).ToString() },
						{ "type", ResourceManager.ResourceType.MANA.ToString() },
						{ "spawnPosX", piece.transform.position.x.ToString() },
						{ "spawnPosY", piece.transform.position.y.ToString() },
					});
				});
			}
		}
	}
}
