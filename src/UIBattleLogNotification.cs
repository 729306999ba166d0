/*
 * A badge that appears when the BattleLogNotification player info holds a value. Its animator
 * shows it once the tutorial reaches the Done state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattleLogNotification : GameViewBehaviour, IPlayerInfoChangedHandler, IDisplayBattleLog, IEnterTutorialStateHandler
{
	public Image image;
	bool logLoaded;

	void Awake()
	{
		base.Awake();
		// If no image is assigned, the object's own Image is used.
		if (image == null)
			image = GetComponent<Image>();
	}

	public bool AmIInterestedIn(GameViewData.PlayerInfo playerInfo)
	{
		return playerInfo == GameViewData.PlayerInfo.BattleLogNotification;
	}

	public void OnPlayerInfoChanged(GameViewData.PlayerInfo infoType, string oldValue, string newValue)
	{
		// Any non-empty value shows the badge, and null or "" hides it.
		var hasNotification = !string.IsNullOrEmpty(newValue);
		image.gameObject.SetActive(hasNotification);
	}

	public void OnBattleLogLoaded()
	{
		logLoaded = true;
	}

	public void OnBattleLogShow()
	{
	}

	public void OnBattleLogHide()
	{
	}

	public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
	{
		if (newState == TutorialManager.TutorialState.Done)
		{
			animator.SetBool("showing", true);
		}
	}
}
