/*
 * Shows a daily reward popup once the next view is displayed, not at the moment the reward
 * arrives. OnGetDailyReward only stores a deferred action. OnDisplayNewUI takes that action and
 * runs it two seconds later. The action fills label and icon slots with the nonzero amounts in the
 * order gold, mana, gems. It clears the unused slots, writes the consecutive day count and raises
 * the animator's "showing" flag. OK lowers that flag again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyReward : GameViewBehaviour, IViewTransitionHandler, IDailyRewardHandler
{
	public List<Text> resourceLabels;
	public List<Image> resourceIcons;
	public Sprite goldSprite;
	public Sprite manaSprite;
	public Sprite gemSprite;

	/// <summary>
	/// Pending popup setup, or null when no reward is waiting; set by OnGetDailyReward and cleared
	/// by OnDisplayNewUI.
	/// </summary>
	System.Action getReward;

	public Text consecutiveDaysLabel;
	
	public void OnGetDailyReward(int consecutiveDays, int gold, int mana, int gems)
	{
		getReward = () =>
		{
			BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x,y) => x.OnTakeBlurSnapshot());

			// Next free slot; zero amounts take no slot, so with gold 0, mana 50 and gems 3 the
			// mana fills slot 0, the gems fill slot 1 and the rest are cleared.
			int resourceIndex = 0;

			if (gold > 0)
			{
				resourceLabels[resourceIndex].text = string.Empty + gold;
				
				resourceIcons[resourceIndex].sprite = goldSprite;
				resourceIcons[resourceIndex].color = Color.white;
				
				resourceIndex++;
			}
			
			if (mana > 0)
			{
				resourceLabels[resourceIndex].text = string.Empty + mana;
				
				resourceIcons[resourceIndex].sprite = manaSprite;
				resourceIcons[resourceIndex].color = Color.white;
				
				resourceIndex++;
			}
			
			if (gems > 0)
			{
				resourceLabels[resourceIndex].text = string.Empty + gems;
				
				resourceIcons[resourceIndex].sprite = gemSprite;
				resourceIcons[resourceIndex].color = Color.white;
				
				resourceIndex++;
			}

			// Unused slots get empty text and a clear colour so no earlier reward stays visible.
			for (int i = resourceIndex; i < resourceLabels.Count; i++)
			{
				resourceLabels[i].text = string.Empty;
				resourceIcons[i].color = Color.clear;
			}

			consecutiveDaysLabel.text = string.Empty + consecutiveDays;

			animator.SetBool("showing", true);
		};
	}

	public void OK()
	{
		animator.SetBool("showing", false);
	}

	public void OnHideViewUI(GameViewController.GameView view, GameViewController.GameView nextView, bool showTransitionUI) {}
	
	public void OnDisplayNewUI(GameViewController.GameView view, GameViewController.GameView oldView, bool showTransitionUI)
	{
		if (getReward != null)
		{
			// Taken once, so later view changes do not show the same reward again.
			System.Action reward = getReward;
			getReward = null;
			DelayThenDo(2.0f, () => reward());
		}
	}
}
