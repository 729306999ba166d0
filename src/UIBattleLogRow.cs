/*
 * One row of the battle log. It fills its labels from a log line and refreshes the "time ago" text
 * about once per second. Watch stores the line as replay data, switches to the Replay view and
 * broadcasts that the battle log should hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattleLogRow : GameViewBehaviour
{
	public Text attackerName;
	public Text stolenGold;
	public Text stolenMana;
	public Text attackHappenedAgo;
	public Image signVictory;
	public Image signLost;
	public GameObject notification;
	public GameObject watchButton;

	bool updateTimeStamp = true;
	public StaticGameUtility.BattleLogLine data;

	public void SetBattleLog(StaticGameUtility.BattleLogLine line)
	{
		data = line;
		attackerName.text = line.attackerName;
		stolenGold.text = line.stolenGold.ToString();
		stolenMana.text = line.stolenMana.ToString();
		notification.SetActive(line.isNew);
		// The outcome is the attacker's: its victory is this castle's loss.
		if (line.outcome == gameConfig.GameConfigs.Outcome.VICTORY)
		{
			signVictory.gameObject.SetActive(false);
			signLost.gameObject.SetActive(true);
		}
		else
		{
			signVictory.gameObject.SetActive(true);
			signLost.gameObject.SetActive(false);
		}
		// The watch button is hidden only when networking is enabled and the line has no attack
		// data. Otherwise it keeps its prefab state.
		if (data.attackData == null || data.attackData.Length == 0)
		{
			if (GameEditorSettings.NETWORKING_ENABLED)
			{
				watchButton.SetActive(false);
			}
		}
	}

	void Update()
	{
		if (data != null && updateTimeStamp)
		{
			// Clearing the flag and restoring it after 1 second limits the text refresh to about
			// once per second.
			DelayThenDo(1, () => updateTimeStamp = true);
			updateTimeStamp = false;
			// The value passed is the number of seconds since the attack. For example, a timestamp
			// of 880 read at 1000 passes 120.
			attackHappenedAgo.text = FormatTime((int)Helper.GetTimestamp() - (int)data.timestamp, true);
		}
	}

	public void Watch()
	{
		// The replay data is set before the view change is requested.
		StaticGameUtility.replayData = data;
		RequestGameView(GameViewController.GameView.Replay, GameViewController.GameViewChangeSource.UI);
		BroadcastToAllGameObjectsWithInterface<IDisplayBattleLog>((x, y) => x.OnBattleLogHide());
	}
}
