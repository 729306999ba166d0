/*
 * The results screen shown after an attack. It picks the loot or no-loot dialog from the raided
 * amounts and fills in the amounts. It also sets the victory and defeat animator flags, the
 * localized heading and the star flags.
 */
using UnityEngine.UI;

public class UIAttackResults : GameViewBehaviour, IAttackHandler
{
	public Text resultLabel;
	public Text descriptionLabel;
	public UnityEngine.GameObject victoryLootDialog;
	public UnityEngine.GameObject victoryNoLootDialog;
	public Text coinCount;
	public Text manaCount;

	int stars;

	public void OnAttackStarted(AttackManager attackManager)
	{
	}

	public void OnAttackEnded(AttackManager attackManager, bool victory)
	{
		victoryNoLootDialog.SetActive(false);
		victoryLootDialog.SetActive(false);
		// The no-loot dialog appears only when both amounts are 0. With 0 gold and 50 mana, the
		// loot dialog shows "0" and "50".
		if (attackManager.raidedGold == 0 && attackManager.raidedMana == 0)
		{
			victoryNoLootDialog.SetActive(true);
		}
		else
		{
			victoryLootDialog.SetActive(true);
			coinCount.text = attackManager.raidedGold.ToString();
			manaCount.text = attackManager.raidedMana.ToString();
		}
		animator.SetBool("victory", victory);
		animator.SetBool("defeat", !victory);
		resultLabel.text = !victory ? GetLocalizedText("attack_results.defeat") : GetLocalizedText("attack_results.victory");
		descriptionLabel.text = string.Empty;
	}

	public void OnStarAchieved(int stars)
	{
		this.stars = stars;
		// Only silver and gold are set here, so a single star sets neither flag.
		animator.SetBool("silver", stars >= 2);
		animator.SetBool("gold", stars >= 3);
	}

	public void TutorialContinue()
	{
		// A continue press counts as an objective only in the AttackResult tutorial state.
		if (TutorialManager.tutorialState == TutorialManager.TutorialState.AttackResult)
		{
			BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
		}
	}
}
