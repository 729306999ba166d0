/*
 * Runs a modal dialog from a pool of UI buttons. OnDialogWindowShown shows the text and one pooled
 * button for each supplied DialogButton. It remembers the default answer that the blur triggers
 * when the dialog is cancellable. It shows the input field only when an input callback is given.
 * OnDialogWindowHidden closes the dialog only for the matching window id.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using System;
public class UIDialogWindow : GameViewBehaviour, IDialogWindowHandler
{
	public Text label;
	public InputField field;
	
	public List<UIDialogButton> dialogButtons;
	
	private int windowID;
	
	private DialogButton.OnButtonPressed defaultAnswer;
	
	public Button blur;
	
	private Action<string> inputCallback;
	
	private bool cancellable;
	
	public void DefaultAnswer()
	{
		if(cancellable && defaultAnswer != null)
		{
			defaultAnswer();
		}
	}
	
	public void OnDialogWindowShown(int windowID, string text, List<DialogButton> buttons, bool cancellable, Action<string> inputCallback)
	{
		this.windowID = windowID;
		animator.SetBool("showing", true);
		label.text = text;
		
		defaultAnswer = null;
		// Surplus pooled buttons are hidden, so 4 pooled buttons with 2 given show slots 0 and 1
		// and hide slots 2 and 3; given buttons beyond the pool size are dropped.
		for(int i = 0; i < dialogButtons.Count; i++)
		{
			if(buttons.Count > i)
			{
				dialogButtons[i].gameObject.SetActive(true);
				dialogButtons[i].SetButton(buttons[i]);
				
				// If several buttons are marked default, the last one wins; with none marked the
				// blur does nothing.
				if(buttons[i].defaultAnswer)
				{
					defaultAnswer = buttons[i].onButtonPressed;
				}
			}
			else
			{
				dialogButtons[i].gameObject.SetActive(false);
			}
		}
		
		// The blur only takes taps in cancellable dialogs, and DefaultAnswer checks the same flag.
		blur.interactable = cancellable;
		
		this.cancellable = cancellable;
		
		this.inputCallback = inputCallback;
		
		field.gameObject.SetActive(inputCallback != null);
		
		BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x,y) => x.OnTakeBlurSnapshot());
	}
	
	public void OnDialogWindowHidden(int windowID)
	{
		// A hide request for an older window id is ignored, so a newer dialog stays open.
		if(this.windowID == windowID)
		{
			animator.SetBool("showing", false);
		}
	}
	
	public void OnInputChanged(string content)
	{
		if(inputCallback != null)
		{
			inputCallback(content);
		}
	}
	
	public void OnInputEnd(string content)
	{
		
	}
}
