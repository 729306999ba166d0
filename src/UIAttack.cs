/*
 * The attack-screen HUD. When an attack starts, it sorts the inventory's ammo types into launcher
 * ammo and troops using each type's config, and fills the two button lists in order. It then
 * stores the AttackManager, which drives a countdown every frame and sets the star flags. When the
 * attack ends, it requests the results view and clears the manager, which stops the countdown. A
 * tutorial refresh runs the start setup again with the stored manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAttack : GameViewBehaviour, IAttackHandler, INoAmmoSelectedHandler,
						ITutorialRefreshAttackInventoryHandler, IUIGameViewHandler
{
	public List<UIAmmoButton> ammoButtons;
	public List<UIAmmoButton> troopButtons;
	AttackManager attackManager;
	public Text timeRemaining;
	bool cinematic;

	public void OnAttackEnded(AttackManager attackManager, bool victory)
	{
		RequestGameView(GameViewController.GameView.AttackResults, GameViewController.GameViewChangeSource.UI);
		// With attackManager null, Update returns early, so the timer stops.
		this.attackManager = null;
		timeRemaining.text = string.Empty;
		animator.SetBool("bronze", false);
		animator.SetBool("silver", false);
		animator.SetBool("gold", false);
		animator.SetBool("show_opponent_info", false);
	}

	void Update()
	{
		if (attackManager == null) return;

		// For example, with battleLastsSeconds at 180 and 65.4 s elapsed, the elapsed time rounds
		// to 65 and leaves 115, which shows as "1:55".
		var battleTimeLeft = attackManager.battleLastsSeconds - Mathf.RoundToInt((float)(Helper.GetDebuggedTimestamp() - attackManager.startTime));
		if (this.timeRemaining != null)
		{
			// Seconds under 10 get a leading zero, so 65 gives "1:05".
			timeRemaining.text = string.Empty + battleTimeLeft / 60 + ":" + (battleTimeLeft % 60 < 10 ? "0" : string.Empty) + battleTimeLeft % 60;
		}
	}

	public void OnAttackStarted(AttackManager attackManager)
	{
		var ammoTypes = AttackInventory.GetSingleton().GetAllAvailableAmmoTypes();

		foreach (var type in ammoTypes)
		{
			Debug.Log(type.ToString());
		}

		var launchers = new List<AerialLauncher.AmmoType>();
		var troops = new List<AerialLauncher.AmmoType>();

		// Inventory order is kept, so the i-th launcher type goes to the i-th ammo button.
		for(int i = 0; i < ammoTypes.Count;i++)
		{
			if(AttackInventory.GetSingleton().GetAmmoConfig(ammoTypes[i]).useLauncher)
			{
				launchers.Add(ammoTypes[i]);
			}
			else
			{
				troops.Add(ammoTypes[i]);
			}
		}
		for (int i = 0; i < ammoButtons.Count; i++)
		{
			// Buttons beyond the number of types are hidden, and types beyond the number of
			// buttons get no button.
			if (launchers.Count > i)
			{
				ammoButtons[i].gameObject.SetActive(true);
				ammoButtons[i].SetAmmoType(launchers[i]);
			}
			else
			{
				ammoButtons[i].gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < troopButtons.Count; i++)
		{
			// Null entries in troopButtons are skipped. ammoButtons has no such check, so every
			// entry in it must be set.
			if (troopButtons[i] == null)
			{
				continue;
			}
			if (troops.Count > i)
			{
				troopButtons[i].gameObject.SetActive(true);
				troopButtons[i].SetAmmoType(troops[i]);
			}
			else
			{
				troopButtons[i].gameObject.SetActive(false);
			}
		}

		// The manager is stored only after the buttons are set up, so the countdown starts from
		// this point.
		this.attackManager = attackManager;
		animator.SetBool("bronze", false);
		animator.SetBool("silver", false);
		animator.SetBool("gold", false);
		animator.SetBool("hide_time_and_retreat", AttackManager.tutorialFirstAttack);
		// Opponent info is shown only when the target castle has a non-empty readable name.
		animator.SetBool("show_opponent_info", !string.IsNullOrEmpty(StaticGameUtility.targetCastle.GetHumanReadableName()));
	}

	public void OnTutorialRefreshAttackInventory()
	{
		OnAttackStarted(attackManager);
	}

	public void Retreat()
	{
		// This is only valid while an attack runs, because OnAttackEnded sets attackManager to
		// null.
		attackManager.Retreat();
	}

	public void OnStarAchieved(int stars)
	{
		Debug.Log("Stars achieved: " + stars);
		// The flags add up, so 2 stars set both bronze and silver, and 0 stars clears all three.
		animator.SetBool("bronze", stars >= 1);
		animator.SetBool("silver", stars >= 2);
		animator.SetBool("gold", stars >= 3);
	}

	public void OnNoAmmoSelected()
	{
		animator.SetTrigger("no_ammo");
	}

	public void HideForCinematic()
	{
		// The flag only affects the next OnGameViewShown, which sets "showing" to false once and
		// then clears the flag.
		cinematic = true;
	}

	public void OnGameViewShown()
	{
		if (cinematic)
		{
			animator.SetBool("showing", false);
		}
		cinematic = false;
	}

	public void OnGameViewHidden()
	{
	}
}
