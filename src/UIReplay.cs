/*
 * Runs the replay screen. When the view is shown, it resets the speed cycle to 1, 2, 4 and applies
 * 1X. It also tells every pan-camera handler to zoom out to the whole castle, and fills the loot
 * texts and the outcome sign from StaticGameUtility.replayData. The speed button rotates the
 * factor list. Closing the replay, or reaching the end of the record, puts playback speed back to
 * 1 and requests the Main view.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIReplay : GameViewBehaviour, IReplayHandler, IUIGameViewHandler
{
    private int[] speedUpFactors;
    public Text speedUpFactor;
    public Text stolenGold;
    public Text stolenMana;
    public Image signVictory;
    public Image signLost;

    /// <summary>
    /// Applies the head of the list and moves it to the back. For example, {1,2,4} applies 1 and
    /// becomes {2,4,1}, so the next press applies 2. Union drops duplicates, so the factors must be
    /// distinct or the cycle shrinks.
    /// </summary>
    public void ToogleReplaySpeed()
    {
        var firstFactor = speedUpFactors[0];
        speedUpFactors = speedUpFactors.Skip(1).Union(new int[] { firstFactor }).ToArray();
        AttackRecordManager.SetSpeed(firstFactor);
        speedUpFactor.text = firstFactor + "X";
    }

    public void OnCloseReplay() {
        AttackRecordManager.SetSpeed(1);
        RequestGameView(GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);
    }

    /// <summary>
    /// The end of the record closes the replay.
    /// </summary>
    public void OnReplayEnd()
    {
        animator.SetTrigger("replay_ended");
        OnCloseReplay();
    }

    public void OnGameViewShown()
    {
        // Reset before the toggle, so that each showing starts at 1X.
        speedUpFactors = new int[] { 1, 2, 4 };
        ToogleReplaySpeed();

        BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => { x.OnZoomToViewEntireCastle(true); });

        var replay = StaticGameUtility.replayData;
        stolenGold.text = replay.stolenGold.ToString();
        stolenMana.text = replay.stolenMana.ToString();
        // The outcome is the attacker's: its victory is this castle's loss.
        if (replay.outcome == gameConfig.GameConfigs.Outcome.VICTORY)
        {
            signVictory.gameObject.SetActive(false);
            signLost.gameObject.SetActive(true);
        }
        else
        {
            signVictory.gameObject.SetActive(true);
            signLost.gameObject.SetActive(false);
        }
    }

    public void OnGameViewHidden()
    {

    }
}
