/*
 * Shows one player-info value: the broadcaster asks AmIInterestedIn, and matching changes write
 * the new value into the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerInfoLabel : GameViewBehaviour, IPlayerInfoChangedHandler 
{
	public GameViewData.PlayerInfo infoType;
	public Text label;

	protected override void Awake()
	{
		base.Awake ();

		// Falls back to a Text on the same object when none is assigned.
		if (label == null) 
		{
			label = GetComponent<Text> ();
		}
	}

	#region IPlayerInfoChangedHandler implementation

	public bool AmIInterestedIn (GameViewData.PlayerInfo playerInfo)
	{
		return playerInfo == infoType;
	}

	public void OnPlayerInfoChanged (GameViewData.PlayerInfo infoType, string oldValue, string newValue)
	{
		label.text = newValue;
	}

	#endregion
}
