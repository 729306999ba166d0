/*
 * Shows and hides dialog windows by ID; a shown window has text, buttons, a cancellable flag and
 * an input callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public interface IDialogWindowHandler : IEventSystemHandler
{
	void OnDialogWindowShown(int windowID, string text, List<GameViewBehaviour.DialogButton> buttons, bool cancellable, Action<string> inputCallback);
	void OnDialogWindowHidden(int windowID);
}
