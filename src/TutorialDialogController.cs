/*
 * Drives the tutorial dialog box. Each displayed line sets the text key, speaker, layout and
 * whether input is blocked, and the player either taps to continue or must finish a task first.
 * Continue and objective completion both clear the task gate and lift the blocker unless the line
 * asked to keep it. Continue then broadcasts a hide to every dialog handler, this one included. A
 * line marked keepAfterComplete makes the next line skip the intro and suppresses the hide
 * animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class TutorialDialogController : GameViewBehaviour, ICompleteTutorialObjectiveHandler, IDisplayTutorialDialogHandler, IEnterTutorialStateHandler {

	public enum TutorialCharacter {
		Advisor,
		EnemyLeader,
		Builder
	}

    public Text dialogLabel;
	public List<GameObject> characters;
	public Image interactionBlocker;
    public GameObject dialogButton;

    /// <summary>
    /// Set per line; when true the blocker stays up after the line is continued or its task
    /// completes.
    /// </summary>
    bool keepBlocking;

    bool taskRequiredToContinue = true;
    /// <summary>
    /// Set true on each new line and cleared after DelayThenDo's 0.5 wait, so Continue ignores taps
    /// that arrive right after a line appears.
    /// </summary>
    bool continued = true;

    string dialogTextKey;

    public GameObject tapToContinue;
    Animator currentCharacter;
    bool characterTop;

    bool keepAfterComplete;

    /// <summary>
    /// Pushes characterTop to the selected character's animator every frame rather than once per
    /// line.
    /// </summary>
    void Update () {
        if (currentCharacter != null) {
            currentCharacter.SetBool("top", characterTop);
        }
    }

    public void Continue () {
		if (taskRequiredToContinue) return;
		if (continued) return;

		continued = true;

		if (!keepBlocking) interactionBlocker.gameObject.SetActive(false);
		taskRequiredToContinue = false;

        BroadcastToAllGameObjectsWithInterface<IDisplayTutorialDialogHandler>((x, y) => {
            x.OnHideTutorialDialog();
        });
    }

    #region IDisplayTutorialDialogHandler implementation

	public void OnDisplayTutorialDialog (TutorialCharacter character, string dialogKey, bool blockInteraction, bool requireTaskCompletionToContinue, bool keepBlockingAfterLine, bool displayOnTopLeft, bool displayOnBottomRight, bool keepAfterComplete) {
        dialogTextKey = dialogKey;
        animator.SetBool("small", requireTaskCompletionToContinue);

        // Reads the previous line's keepAfterComplete; it is overwritten only further down, so
        // this order must be kept.
        if (!this.keepAfterComplete) {
            animator.SetBool("top", displayOnTopLeft);
            animator.SetBool("right", displayOnBottomRight);
            foreach (GameObject go in characters) {
                // Characters are matched by object name ignoring case, e.g. EnemyLeader selects a
                // child named enemyleader; all others are deactivated.
                bool isSelected = (go.name.ToLower() == character.ToString().ToLower());
                go.SetActive(isSelected);
                if (isSelected && go.GetComponent<Animator>() != null) {
                    currentCharacter = go.GetComponent<Animator>();
                }
            }
            // Nested waits put the text change 0.1 after the talk trigger, 0.43 after the call in
            // total.
            DelayThenDo(0.33f, () => {
                DelayThenDo(0.1f, () => {
                    dialogLabel.text = GetLocalizedText(dialogTextKey);
                });
                animator.SetTrigger("talk");
            });
        }
        else {
            DelayThenDo(0.1f, () => {
                dialogLabel.text = GetLocalizedText(dialogTextKey);
            });
            animator.SetTrigger("continue_talk");
        }
        this.keepAfterComplete = keepAfterComplete;

		interactionBlocker.gameObject.SetActive(blockInteraction);
		taskRequiredToContinue = requireTaskCompletionToContinue;
		keepBlocking = keepBlockingAfterLine;

        tapToContinue.SetActive(!requireTaskCompletionToContinue);
        dialogButton.SetActive(!requireTaskCompletionToContinue);

		characterTop = displayOnTopLeft;
		// Opens a 0.5 window in which Continue is refused.
		continued = true;
		DelayThenDo(0.5f, () => {
			continued = false;
		});
    }

	public void OnHideTutorialDialog () {
        if (keepAfterComplete) return;
        animator.SetTrigger("hide");
    }

    #endregion

    #region ICompleteTutorialObjectiveHandler implementation

    public void OnTutorialObjectiveCompleted () {
		if (!keepBlocking) interactionBlocker.gameObject.SetActive(false);
		taskRequiredToContinue = false;
    }

    public void OnCompletePhase () {
    }

    /// <summary>
    /// Stores the count in the shared text variables and re-localizes the current key with it.
    /// </summary>
    public void OnTutorialCounterUpdated (int count) {
        LanguageController.textVariables["%TUTORIAL_COUNTER"] = count.ToString();
        dialogLabel.text = GetLocalizedText(dialogTextKey);
    }

    #endregion

    #region IEnterTutorialStateHandler implementation

    /// <summary>
    /// Finishing the tutorial removes the blocker and the tap button regardless of keepBlocking.
    /// </summary>
    public void OnEnterTutorialState (TutorialManager tutorialManager, TutorialManager.TutorialState newState) {
        if (newState == TutorialManager.TutorialState.Done) {
            interactionBlocker.gameObject.SetActive(false);
            dialogButton.SetActive(false);
        }
    }

    #endregion

}
