/*
 * Shows a pointing hand during the tutorial: hidden on awake, shown on entering FireAtCastle,
 * hidden again on entering SelectWhelp.
 */
using UnityEngine;

public class TutorialAttackGuide : GameViewBehaviour, IEnterTutorialStateHandler {

    public GameObject hand;

    protected override void Awake () {
        base.Awake();
        hand.SetActive(false);
    }

    #region IEnterTutorialStateHandler implementation

    public void OnEnterTutorialState (TutorialManager tutorialManager, TutorialManager.TutorialState newState)
    {
        // Any other state leaves the hand as it was.
        if (newState == TutorialManager.TutorialState.FireAtCastle) {
            hand.SetActive(true);
        }
        else if (newState == TutorialManager.TutorialState.SelectWhelp) {
            hand.SetActive(false);
        }
    }

    #endregion

}
