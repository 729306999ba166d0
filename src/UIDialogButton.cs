/*
 * Connects one on-screen dialog button to a DialogButton: SetButton shows its label, and a click
 * runs its onButtonPressed callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameViewData = GameViewBehaviour.GameViewData;

public class UIDialogButton : GameViewBehaviour, IPointerClickHandler
{
	public Text label;

	private DialogButton button;
	
	public void SetButton (DialogButton button)
	{
		this.button = button;
		label.text = button.label;
	}
	
	#region IPointerClickHandler implementation
	public void OnPointerClick (PointerEventData data)
	{
		if(button == null)
		{
			Debug.LogError("No button?");
			return;
		}

		// A button without a callback does nothing when clicked.
		if(button.onButtonPressed != null)
		{
			button.onButtonPressed();
		}
	}
	#endregion

	public DialogButton GetButton()
	{
		return button;
	}
}
