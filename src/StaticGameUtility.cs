/*
 * Holds game-wide state in static fields: the castle to attack, the player's castle and economy
 * data, a sketch copy of them, resource counts, the battle log and completed PvE levels. Accessors
 * choose which set to use. In ATTACK view mode, construction data comes from the target castle;
 * otherwise useSketch picks the sketch or the real data. CopyCastleToSketch and ApplySketch move
 * whole states between the two sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class StaticGameUtility {
	
	/// <summary>
	/// Read by GetCurrentConstructionData in ATTACK view mode, so it must be set before then.
	/// </summary>
	public static CastleToAttack targetCastle;
	/// <summary>
	/// Switches construction data outside ATTACK mode, economy data, and all resource reads and
	/// writes to the sketch set.
	/// </summary>
	public static bool useSketch = false;
	public static SaveGameStateManager.ConstructionData sketchData;
	public static SaveGameStateManager.EconomyData sketchEconomyData;
	public static SaveGameStateManager.ConstructionData castleData;
	public static SaveGameStateManager.EconomyData economyData;
	public static List<PlayerCastleToAttack> attackCastles = new List<PlayerCastleToAttack> ();
	public static double opponentCastlesUpdated = 0;
	public static bool dataLoaded = false;
	public static string username;
	public static double lastLogin;

	/// <summary>
	/// Counts for the real castle; sketchResources holds the sketch counts.
	/// </summary>
	private static Dictionary<ResourceManager.ResourceType, int> resources = new Dictionary<ResourceManager.ResourceType, int>();
	private static Dictionary<ResourceManager.ResourceType, int> sketchResources = new Dictionary<ResourceManager.ResourceType, int>();

	public static int castleLevel = 0;
	public static bool newBattleLog = false;
	public static List<BattleLogLine> battleLog = new List<BattleLogLine>();
	public static BattleLogLine replayData = null;

	public static List<CompletedPVELevel> completedPVELevels = new List<CompletedPVELevel>();
	
	
	public abstract class CastleToAttack {
		public string	name = String.Empty;
		public SaveGameStateManager.ConstructionData data;
		public int		gold;
		public int		mana;
		public int		crystal;
		public int		trophy;
		public int		castleLevel;

		protected CastleToAttack() {
		}

		/// <summary>
		/// True unless a subclass overrides it; PlayerCastleToAttack does, returning false.
		/// </summary>
		public virtual bool isPve() {
			return true;
		}

		public abstract string GetHumanReadableName();
	}

	public class PveCastleToAttack : CastleToAttack {

		public string		levelId;

		public PveCastleToAttack() {
		}

		public override string GetHumanReadableName() {
			// The name is passed through localization, unlike player castle names, which are shown
			// as stored.
			return GameViewBehaviour.GetLocalizedText(name);
		}
	}

	public class PlayerCastleToAttack : CastleToAttack {

		public long		cid;

		public PlayerCastleToAttack() {
		}

		public override bool isPve() {
			return false;
		}

		public override string GetHumanReadableName() {
			return name;
		}
	}

	public class BattleLogLine {
		public string	attackerName;
		public long		attackerUid;
		public gameConfig.GameConfigs.Outcome outcome;
		public double	timestamp;
		public int		stolenGold;
		public int		stolenMana;
		public bool		isNew;
		public Byte[]	attackData;
		public BattleLogLine() {
		}
	}

	public class CompletedPVELevel {
		public string	levelId;
		public int		lootedGold;
		public int		lootedMana;
		public int		stars;

		public CompletedPVELevel() {
		}	
	}
	
	public static bool IsOpponentsCastle () {
		return (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK);
	}
	
	public static SaveGameStateManager.ConstructionData GetCurrentConstructionData () {
		if (IsOpponentsCastle()) {
			return targetCastle.data;
		} else if (useSketch) {
			return sketchData;
		} else {
			return castleData;
		}
	}
	
	public static SaveGameStateManager.EconomyData GetCurrentEconomyData () {
		// Ignores ATTACK mode and depends only on useSketch.
		return useSketch ? sketchEconomyData : economyData;
	}
	
	public static int GetResource (ResourceManager.ResourceType resourceType) {
		Dictionary<ResourceManager.ResourceType, int> dic = useSketch ? sketchResources : resources;
		// A type with no entry reads as 0.
		return dic.ContainsKey(resourceType) ? dic[resourceType] : 0;
	}
	
	public static void SetResource (ResourceManager.ResourceType resourceType, int amount) {
		Dictionary<ResourceManager.ResourceType, int> dic;
		dic = useSketch ? sketchResources : resources;
		// Creates the entry or overwrites it.
		dic[resourceType] = amount;
	}
	
	public static void AddResource (ResourceManager.ResourceType resourceType, int amount) {
		Dictionary<ResourceManager.ResourceType, int> dic;
		dic = useSketch ? sketchResources : resources;
		// A resource with no entry yet in the active dictionary starts from 0, as GetResource reads it.
		dic[resourceType] = GetResource(resourceType) + amount;
	}

	public static void CopyCastleToSketch () {
		// The sketch is replaced by clones of the castle data, and its resources are refilled
		// entry by entry, so later sketch count changes leave the real counts alone.
		sketchData = castleData.Clone() as SaveGameStateManager.ConstructionData;
		sketchEconomyData = economyData.Clone() as SaveGameStateManager.EconomyData;
		sketchResources.Clear();
		foreach (KeyValuePair<ResourceManager.ResourceType, int> kv in resources) {
			sketchResources.Add(kv.Key, kv.Value);
		}
	}

	public static void ApplySketch () {
		// Same copy in reverse: clones of the sketch replace the castle data, and the real
		// resources are rebuilt from the sketch counts.
		castleData = sketchData.Clone() as SaveGameStateManager.ConstructionData;
		economyData = sketchEconomyData.Clone() as SaveGameStateManager.EconomyData;
		resources.Clear();

		foreach (KeyValuePair<ResourceManager.ResourceType, int> kv in sketchResources) {
			resources.Add(kv.Key, kv.Value);
		}
	}

}
