/*
 * Grants a daily login reward at start-up. Start loads the saved timestamps and combo count from
 * PlayerPrefs, checks whether enough time has passed since the last reward, pays out through
 * ResourceManager and notifies IDailyRewardHandler objects, then writes everything back. The three
 * calls must run in that order, because the check reads the fields loaded first and the save
 * writes what the check changed.
 */
using UnityEngine;

public class DailyRewardManager : GameViewBehaviour
{
	private int dailyLoginCombo;
	private double? lastLogin;
	private double? lastRewardedLogin;

	void Start()
	{
		CheckLocalLogins();
		CheckForDailyReward();
		SaveLoginInfo();
	}

	private void CheckLocalLogins()
	{
		string lastLoginString = PlayerPrefs.GetString("last_login", string.Empty);
		// An empty stored string means nothing was saved, and it maps to null.
		lastLogin = lastLoginString == string.Empty ? null : (double?)double.Parse(lastLoginString);

		string lastRewardedLoginString = PlayerPrefs.GetString("last_rewarded_login", string.Empty);
		lastRewardedLogin = lastRewardedLoginString == string.Empty ? null : (double?)double.Parse(lastRewardedLoginString);

		string tutorialStateString = PlayerPrefs.GetString("tutorial_state", string.Empty);
		// Until the tutorial_state pref reads Done, the reward clock is cleared, so it restarts
		// from now and nothing is paid.
		if (tutorialStateString != "Done")
		{
			lastRewardedLogin = null;
		}

		dailyLoginCombo = PlayerPrefs.GetInt("daily_login_combo", 0);
	}

	private void CheckForDailyReward()
	{
		var timeNow = Helper.GetDebuggedTimestamp();
		if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done)
		{
		}

		if (lastRewardedLogin == null)
		{
			// On a first run or an unfinished tutorial, the clock starts now without paying, so
			// the first reward comes a full 86400 later.
			lastRewardedLogin = timeNow;
		}
		else
		{
			var timeSinceLastLogin = timeNow - lastRewardedLogin.Value;
			if (timeSinceLastLogin >= 86400d)
			{
				TriggerDailyReward();
			}
		}

		lastLogin = timeNow;
	}

	private void TriggerDailyReward()
	{
		var timeNow = Helper.GetDebuggedTimestamp();
		var timeSinceLastLogin = timeNow - lastRewardedLogin.Value;
		// A gap above 172800 resets the streak to 1; e.g. combo 4 and a gap of 100000 give combo
		// 5, which pays 5 gems instead of 100 gold and 100 mana.
		if (timeSinceLastLogin > 172800d)
		{
			dailyLoginCombo = 1;
		}
		else
		{
			dailyLoginCombo++;
		}

		int goldReward = 100;
		int manaReward = 100;
		int gemsReward = 0;
		if (dailyLoginCombo % 5 == 0)
		{
			goldReward = 0;
			manaReward = 0;
			gemsReward = 5;
		}
		BroadcastToAllGameObjectsWithInterface<IDailyRewardHandler>(
			(x, _) => x.OnGetDailyReward(dailyLoginCombo, goldReward, manaReward, gemsReward));

		if (goldReward > 0)
		{
			ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.GOLD, goldReward, false);
		}
		if (manaReward > 0)
		{
			ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.MANA, manaReward, false);
		}
		if (gemsReward > 0)
		{
			ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.CRYSTAL, gemsReward, false);
		}

		lastRewardedLogin = timeNow;
		SaveGameStateManager.GetSingleton().OnEconomyChanged();
	}

	private void SaveLoginInfo()
	{
		PlayerPrefs.SetInt("daily_login_combo", dailyLoginCombo);
		PlayerPrefs.SetString("last_login", "" + (lastLogin == null ? string.Empty : lastLogin.Value.ToString()));
		PlayerPrefs.SetString("last_rewarded_login", "" + (lastRewardedLogin == null ? string.Empty : lastRewardedLogin.Value.ToString()));
		PlayerPrefs.Save();
	}
}
