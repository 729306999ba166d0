/*
 * Tracks player-versus-environment progress by pairing the ordered level ids from Configurations
 * with the completed-level records in StaticGameUtility. Level indices map to ids through a lazily
 * built list, and stars, playability and configs are looked up by that id. CompletedLevel creates
 * or updates a record, saves it through NetworkManager and notifies listeners.
 */
using System.Collections.Generic;
using System.Linq;

public static class PVEProgressionHelper
{
	private static List<string> ids;

	static PVEProgressionHelper()
	{
		ids = new List<string>();
	}

	private static List<string> GetLevelIds()
	{
		// Built on first use; if the configs hold no levels, the list stays empty and is rebuilt
		// on each call.
		if (ids.Count == 0)
		{
			ids = (from x in Configurations.GetSingleton().GetLevelConfigs()
			select x.id).ToList();
		}
		return ids;
	}

	public static int GetStarsForLevel(int levelIndex)
	{
		foreach (StaticGameUtility.CompletedPVELevel level in StaticGameUtility.completedPVELevels)
		{
			if (level.levelId == GetLevelIds()[levelIndex])
			{
				return level.stars;
			}
		}
		return 0;
	}

	public static StaticGameUtility.CompletedPVELevel GetLevelProgressionInfo(string levelId)
	{
		return StaticGameUtility.completedPVELevels.Find(x => x.levelId == levelId);
	}

	public static bool IsPlayable(int levelIndex)
	{
		if (GameEditorSettings.ALL_PVE_LEVELS_PLAYABLE)
		{
			return true;
		}
		// Walks the levels in config order, so a level is playable only when every earlier level
		// has a record with at least one star. With levels a, b and c where only a is starred,
		// index 1 (b) is playable but index 2 (c) is not.
		foreach (string levelId in GetLevelIds())
		{
			if (levelId == GetLevelIds()[levelIndex])
			{
				return true;
			}
			if (GetLevelProgressionInfo(levelId) == null || GetLevelProgressionInfo(levelId).stars == 0)
			{
				return false;
			}
		}
		return false;
	}

	public static string GetLevelIdFor(int levelIndex)
	{
		return GetLevelIds()[levelIndex];
	}

	public static Configurations.LevelConfiguration GetLevelInfoFor(int levelIndex)
	{
		return Configurations.GetSingleton().GetLevelConfigs().Find(x => x.id == GetLevelIdFor(levelIndex));
	}

	private static void SetLevelInfo(StaticGameUtility.CompletedPVELevel info, int stars, int lootedMana, int lootedGold)
	{
		info.stars = stars;
		// Stars are overwritten by the latest result, while looted gold and mana add up across
		// plays.
		info.lootedGold += lootedGold;
		info.lootedMana += lootedMana;
	}

	public static void CompletedLevel(string levelId, int stars, int lootedGold, int lootedMana)
	{
		StaticGameUtility.CompletedPVELevel completedPVELevel = null;
		if (StaticGameUtility.completedPVELevels.Find(x => x.levelId == levelId) == null)
		{
			completedPVELevel = new StaticGameUtility.CompletedPVELevel()
			{
				levelId = levelId
			};
			StaticGameUtility.completedPVELevels.Add(completedPVELevel);
		}
		else
		{
			foreach (StaticGameUtility.CompletedPVELevel level in StaticGameUtility.completedPVELevels)
			{
				if (level.levelId == levelId)
				{
					completedPVELevel = level;
				}
			}
		}
		if (completedPVELevel != null)
		{
			SetLevelInfo(completedPVELevel, stars, lootedMana, lootedGold);
			NetworkManager.GetSingleton().DoSavePVEInformation(levelId);
		}
		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IPVELevelCompleted>((x, y) => x.PVELevelCompleted());
	}
}
