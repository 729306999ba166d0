/*
 * Main-view controller. On Awake it activates a configured list of objects. When the view is
 * hidden it flushes pending save-state changes. It broadcasts battle-log show requests and turns
 * the current tutorial state into animator flags that reveal the build, attack, battle-log and
 * player-info controls.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMain : GameViewBehaviour, IEnterTutorialStateHandler, IUIGameViewHandler
{
	public List<GameObject> enableOnAwake;

	protected override void Awake ()
	{
		base.Awake ();

		foreach(var go in enableOnAwake)
		{
			go.SetActive(true);
		}
	}

	#region IGameViewHandler implementation
	/// <summary>
	/// Declared with new, so these hide the base class members of the same name.
	/// </summary>
	public new void OnGameViewShown ()
	{

	}
	
	public new void OnGameViewHidden ()
	{
		// The save manager may not exist, in which case nothing is flushed.
		if(SaveGameStateManager.GetSingleton() != null)
		{
			SaveGameStateManager.GetSingleton().FlushChanges();
		}
	}

	#endregion

	public void ShowBattleLog()
	{
		BroadcastToAllGameObjectsWithInterface<IDisplayBattleLog>((x,y) => x.OnBattleLogShow());
	}

	#region IEnterTutorialStateHandler implementation

	public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
	{
		animator.SetBool("tutorial_show_build", newState == TutorialManager.TutorialState.GoToBuild || 
		                                        newState == TutorialManager.TutorialState.GoToBuildAgain ||
		                                        newState == TutorialManager.TutorialState.Done);
		// Relies on tutorial state order: states from FirstAttackTutorial onward show the attack
		// and battle-log controls, except EnemyAttacks.
		animator.SetBool("tutorial_show_attack", newState != TutorialManager.TutorialState.EnemyAttacks && newState >= TutorialManager.TutorialState.FirstAttackTutorial);
		animator.SetBool("tutorial_show_battlelog", newState != TutorialManager.TutorialState.EnemyAttacks && newState >= TutorialManager.TutorialState.FirstAttackTutorial);
		animator.SetBool("tutorial_show_player_info", newState >= TutorialManager.TutorialState.FirstVictory);
	}
	#endregion
}
