/*
 * Shows a tutorial character's dialog by language key, with flags for blocking interaction, task
 * completion, placement and keeping it afterwards; or hides it.
 */
using UnityEngine.EventSystems;

public interface IDisplayTutorialDialogHandler : IEventSystemHandler
{
	void OnDisplayTutorialDialog(TutorialDialogController.TutorialCharacter character, string dialogKey, bool blockInteraction, bool requireTaskCompletionToContinue, bool keepBlocking, bool displayOnTopLeft, bool displayOnBottomRight, bool keepAfterComplete);
	void OnHideTutorialDialog();
}
