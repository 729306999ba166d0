/*
 * Drives the username registration screen. Input updates username, and submit disables the
 * register button and broadcasts the name to IGameRegisterHandler objects. The outcome returns
 * through OnSelectUsernameFailed or OnSelectUsernameSuccessful. On failure a dialog opens, and its
 * OK button re-enables the register button, so the button stays disabled from submit until a
 * failure is acknowledged. On success the screen hides and a tutorial objective completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISelectUsername : GameViewBehaviour, ISelectUsernameHandler {
    [HideInInspector]
    public string username;

    public Button registerButton;

    /// <summary>
    /// Id returned by ShowDialogWindow, kept so that CloseDialog hides that same dialog.
    /// </summary>
    private int dialogId;

    public void OnSelectUsernameShown() {
        BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x, y) => x.OnTakeBlurSnapshot());
        animator.SetBool("showing", true);
    }

    public void OnUserNameChanged(string name) {
        username = name;
    }

    public void OnSubmit() {
        registerButton.interactable = false;
        BroadcastToAllGameObjectsWithInterface<IGameRegisterHandler>((x, y) => x.OnUsernameSelected(username));
    }

    public void OnSelectUsernameFailed(string message) {
        LoggingHelper.Logger.Log("register_failed", new Dictionary<string, object> { { "message", message } });

        // The failure message is used as a localization key, not as display text.
        dialogId = ShowDialogWindow(GetLocalizedText(message), new List<DialogButton> {
            new DialogButton(GetLocalizedText("start.register.fail.ok"), CloseDialog, true)
        });
    }

    private void CloseDialog() {
        registerButton.interactable = true;
        HideDialogWindow(dialogId);
    }

    public void OnSelectUsernameSuccessful() {
        LoggingHelper.Logger.Log("register_done");
        animator.SetBool("showing", false);

        BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
    }
}
