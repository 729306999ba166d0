/*
 * Told of a daily reward: the number of consecutive days and the gold, mana and gems.
 */
using UnityEngine.EventSystems;

public interface IDailyRewardHandler : IEventSystemHandler
{
	void OnGetDailyReward(int consecutiveDays, int gold, int mana, int gems);
}
