using System.Collections.Generic;

/// <summary>
/// Follows the player's shots during the tutorial.
/// </summary>
public class AttackTutorial
{
	private static AttackTutorial singleton;

	/// <summary>
	/// Ammo launched while the tutorial was running.
	/// </summary>
	public int ammoLaunched;

	public static AttackTutorial GetSingleton()
	{
		if (singleton == null)
		{
			singleton = new AttackTutorial();
		}
		return singleton;
	}

	public void AmmoLaunched()
	{
		if (TutorialManager.tutorialState == TutorialManager.TutorialState.Done)
		{
			return;
		}
		ammoLaunched++;
		LoggingHelper.Logger.Log("tutorial_ammo_launched", new Dictionary<string, object> {
			{ "state", TutorialManager.tutorialState.ToString() },
			{ "count", ammoLaunched }
		});
	}
}
