/*
 * Drives the validation screen. It takes start and end notices from a ConstructionValidator, shows
 * that validator's progress each frame, and plays a success or failure animator trigger when
 * validation ends. After a successful run, ConfirmCastle applies the sketch, saves castle and
 * economy, and requests the Main view, while ConfirmAndBackToBuild requests the Build view.
 * Tutorial state notices set two flags and the back button's interactable state; the flags decide
 * when validation or confirmation reports a tutorial objective as completed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIValidate : GameViewBehaviour, IValidationHandler, IEnterTutorialStateHandler
{
    public Image progressSlider;
    public Text waitingLabel;

    /// <summary>
    /// Set by OnValidationStarted; Update reads its progressDone only while validating is true.
    /// </summary>
    ConstructionValidator validator;
    bool validating;

    public Button successBackButton;

    bool tutorialReturnToMain = false;
    bool tutorialAttemptNest = false;

    /// <summary>
    /// Result of the latest validation; false until one ends, so ConfirmCastle does nothing before
    /// a successful run.
    /// </summary>
    bool successful;

    #region IValidationHandler implementation

    public void OnValidationEnded (ConstructionValidator validator, bool successful)
    {
        this.successful = successful;

        validating = false;

        animator.SetTrigger(successful ? "success" : "failure");

        // In the ReturnToMain tutorial state, any validation outcome completes an objective.
        if (tutorialReturnToMain)
        {
            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }

		// In the nest step, only success completes the objective; it also locks the back button
		// and arms tutorialReturnToMain so the next ConfirmCastle completes another objective. A
		// failure re-enables the button so the player can go back and rebuild.
		if (tutorialAttemptNest && successful != false)
		{
			GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());

            successBackButton.interactable = false;

            tutorialReturnToMain = true;
		}
		else if (tutorialAttemptNest)
		{
			successBackButton.interactable = true;
		}

	    LoggingHelper.Logger.Log("validation_ended", new Dictionary<string, object> {{"outcome", successful}});
	}

	public void OnValidationStarted (ConstructionValidator validator)
	{
		LoggingHelper.Logger.Log("validation_started");
		validating = true;
		this.validator = validator;
	}

	#endregion

	void Update ()
	{
		if (validating)
		{
			progressSlider.fillAmount = validator.progressDone;

            waitingLabel.enabled = false;
		}
		else
		{
			progressSlider.fillAmount = 0;

            waitingLabel.enabled = true;
		}
	}

	public void ConfirmCastle ()
	{
	    if (!successful)
	    {
	        return;
	    }

		LoggingHelper.Logger.Log("validation_confirmed_and_save");

		StaticGameUtility.ApplySketch ();

		SaveGameStateManager.GetSingleton ().OnCastleChanged (true);
		SaveGameStateManager.GetSingleton ().OnEconomyChanged (true);

		RequestGameView(GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);

        // The flag is cleared after broadcasting so that a later confirmation does not complete a
        // second objective.
        if (tutorialReturnToMain)
        {
            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());

            tutorialReturnToMain = false;
        }
	}

	public void ConfirmAndBackToBuild ()
	{
		LoggingHelper.Logger.Log("validation_confirmed_back_to_build");

		RequestGameView(GameViewController.GameView.Build, GameViewController.GameViewChangeSource.UI);
	}

    #region IEnterTutorialStateHandler implementation

    /// <summary>
    /// ReturnToMain, BuildManaGenerator and VerifyAgain lock the success back button; every other
    /// state unlocks it.
    /// </summary>
    public void OnEnterTutorialState (TutorialManager tutorialManager, TutorialManager.TutorialState newState)
    {
        if (newState == TutorialManager.TutorialState.ReturnToMain)
        {
            successBackButton.interactable = false;

            tutorialReturnToMain = true;
        }
        else if (newState == TutorialManager.TutorialState.BuildManaGenerator)
        {
            tutorialAttemptNest = true;

            successBackButton.interactable = false;
        }
        else if (newState == TutorialManager.TutorialState.VerifyAgain)
        {
            successBackButton.interactable = false;
        }
        else
        {
            successBackButton.interactable = true;
        }
    }

    #endregion
}
