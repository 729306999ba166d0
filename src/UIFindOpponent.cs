/*
 * Prepares an attack and switches to the Attack view. Callers set the static fields before this
 * view is shown. A random opponent is requested from the network manager, and OnOpponentFound
 * continues from there. A PvE level is instead built from a castle file under Resources, and its
 * loot is reduced by what was already looted. The switch always comes at least three seconds after
 * the view appeared. If no opponent is found, a dialog offers a way back to the Main view.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UIFindOpponent : GameViewBehaviour, IFindOpponentHandler, IUIGameViewHandler
{
	/// <summary>
	/// Minimum seconds the search screen stays up before the attack starts.
	/// </summary>
	private const float waitForAtlest = 3.0f;

	public static StaticGameUtility.PlayerCastleToAttack castleToTarget;
	public static bool randomOpponent;
	public static string levelToAttack;

	private float started;

	private int dialogId;

	#region IGameViewHandler implementation

	public void OnGameViewShown ()
	{
		this.started = Time.time;

		if(randomOpponent) 
		{
			NetworkManager.GetSingleton().DoStartAttack(castleToTarget);
		} 
		else 
		{
			var config = Configurations.GetSingleton().GetLevelConfigs().Find(x => x.id == levelToAttack);

			// Without a matching level config, the level id itself is used as the castle file
			// name.
			var file = config == null ? levelToAttack : config.fileName;

			var levelAsset = Resources.Load("PvE castles/" + file);
			
			var constructionData = SaveGameStateManager.ParseXMLData<SaveGameStateManager.ConstructionData>(levelAsset.ToString());

			var pve = new StaticGameUtility.PveCastleToAttack();

			pve.levelId = levelToAttack;
			pve.data = constructionData;

			if(config != null)
			{
				// Subtract already looted resources from pickable loot:

				var plunderedGold = 0;
				var plunderedMana = 0;

				var progress = PVEProgressionHelper.GetLevelProgressionInfo(levelToAttack);

				if(progress != null)
				{
					plunderedGold = progress.lootedGold;
					plunderedMana = progress.lootedMana;
				}

				// Clamped at zero, so 1000 configured gold with 1200 already looted leaves 0, not
				// -200.
				pve.gold = Mathf.Max(0, config.gold - plunderedGold);
				pve.mana = Mathf.Max(0, config.mana - plunderedMana);
				pve.name = config.name;
				pve.castleLevel = config.castleLevel;
			} 
			else 
			{
				pve.gold = 0;
				pve.mana = 0;
				pve.name = string.Empty;
				pve.castleLevel = 0;
			}

			pve.trophy = 0;

			StaticGameUtility.targetCastle = pve;
			
			ReadyToAttack();
		}
	}

	public void OnGameViewHidden ()
	{

	}

	#endregion

	public void OnOpponentFound()
	{
		ReadyToAttack();
	}

	public void OnOpponentNotFound()
	{
		// Reset so any later delay is measured from time zero, which makes it practically zero.
		started = 0.0f;

		dialogId = ShowDialogWindow(GetLocalizedText("find_opponent.opponent_not_found"), new List<GameViewBehaviour.DialogButton> {
			new GameViewBehaviour.DialogButton(GetLocalizedText("find_opponent.go_back"), GoBack, true) }, true, null);
	}

	void GoBack()
	{
		HideDialogWindow(dialogId);

		RequestGameView(GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);
	}

	void ReadyToAttack()
	{
		StartCoroutine(StartAttackAfterDelay());
	}

	IEnumerator StartAttackAfterDelay()
	{
		// Remaining wait time: if the view opened at 10.0 s and the opponent arrives at 11.5 s,
		// the wait is 1.5 s; arriving after 13.0 s gives 0.
		var wait = Mathf.Max(0.0f, waitForAtlest - (Time.time - started));

		yield return new WaitForSeconds(wait);

		RequestGameView(GameViewController.GameView.Attack, GameViewController.GameViewChangeSource.System);
	}
}
