/*
 * Told when the tutorial manager enters a new tutorial state.
 */
using UnityEngine.EventSystems;

public interface IEnterTutorialStateHandler : IEventSystemHandler
{
	void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState);
}
