/*
 * A button in the attack bar that stands for a single ammo type. It shows the type's localized
 * name and, in the Attack view only, its remaining count and whether it can spawn. A click
 * broadcasts the selection to every ISelectAmmoHandler, and each button then sets its own
 * "selected" flag by comparing types. The first click can also complete a tutorial objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAmmoButton : GameViewBehaviour, ISelectAmmoHandler
{
	public AerialLauncher.AmmoType ammoType;
	public Text label;
	public Text count;
	public Image sprite;
	public Image selected;
	Button button;
	bool tutorialClickDone;

	void Start()
	{
		// Update dereferences this field every frame in the Attack view, so the object needs a
		// Button component.
		button = GetComponent<Button>();
	}

	public void SetAmmoType(AerialLauncher.AmmoType ammoType)
	{
		this.ammoType = ammoType;
		// The key is built from the lowercased enum name, so AMMO_STONE gives
		// "unit.ammo_stone.name".
		label.text = GetLocalizedText("unit." + ammoType.ToString().ToLower() + ".name");
		// When a button is assigned a new type, any highlight left from an earlier selection is
		// cleared.
		OnClearAmmoSelection();
		animator.SetTrigger("Normal");
	}

	void Update()
	{
		if (currentGameView != GameViewController.GameView.Attack) return;

		var inventory = AttackInventory.GetSingleton();
		if (inventory != null)
		{
			count.text = string.Empty + inventory.GetCurrentCount(ammoType);
		}
		// Without an inventory the button is disabled, and the count text keeps its last value.
		button.interactable = inventory != null && inventory.CanSpawn(ammoType);
	}

	public void OnAmmoSelected(AerialLauncher.AmmoType ammoType)
	{
		if(animator == null)
		{
			return;
		}

		if (ammoType == this.ammoType)
		{
			animator.SetBool("selected", true);
		}
		else
		{
			animator.SetBool("selected", false);
		}
	}

	public void OnClearAmmoSelection()
	{
		if(animator == null)
		{
			return;
		}

		animator.SetBool("selected", false);
	}

	public void OnClick()
	{
		BroadcastToAllGameObjectsWithInterface<ISelectAmmoHandler>((x, y) => x.OnAmmoSelected(ammoType));
		// The flag is set on the first click even when it does not match the tutorial step, so
		// later clicks on this button never complete an objective.
		if (!tutorialClickDone)
		{
			tutorialClickDone = true;
			if (TutorialManager.tutorialState == TutorialManager.TutorialState.SelectAmmo && ammoType == AerialLauncher.AmmoType.AMMO_STONE)
			{
				BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
			}
			else if (TutorialManager.tutorialState == TutorialManager.TutorialState.SelectWhelp && ammoType == TutorialManager.TutorialDragonType)
			{
				BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
			}
		}
	}
}
