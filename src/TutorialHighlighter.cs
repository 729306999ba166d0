/*
 * Moves a highlighter object over whatever transform the tutorial currently points at. The anchor
 * is static, so a call on any instance changes what every highlighter follows. Update then shows
 * or hides the highlighter to match and repositions it each frame.
 */
using UnityEngine;

public class TutorialHighlighter : GameViewBehaviour, ICompleteTutorialObjectiveHandler, ITutorialHighlightHandler {

    public GameObject highlighter;

    public static Transform currentAnchor;

    bool world;

    protected override void Awake () {
        base.Awake();
        transform.localPosition = Vector3.zero;
    }

    void Update () {
        // A destroyed anchor compares equal to null, so the highlighter also hides once its target
        // is gone.
        if (highlighter.activeSelf && currentAnchor == null) {
            highlighter.SetActive(false);
        }
        if (!highlighter.activeSelf && currentAnchor != null) {
            highlighter.SetActive(true);
        }
        if (currentAnchor != null) {
            if (world) {
                AnchorUIElementToWorldSpace(highlighter.transform, currentAnchor, 0, float.PositiveInfinity, 1, 1);
            }
            else {
                // Screen mode copies only x and y, keeping the highlighter's own depth.
                highlighter.transform.position = new Vector3(currentAnchor.transform.position.x, currentAnchor.transform.position.y, highlighter.transform.position.z);
            }
        }
    }

    #region ITutorialHighlightHandler implementation

    public void OnTutorialHighlight (Transform t, bool world) {
        currentAnchor = t;
        this.world = world;
    }

    /// <summary>
    /// The argument is not compared, so any clear removes whichever anchor is set.
    /// </summary>
    public void OnClearTutorialHighlight (Transform t) {
        currentAnchor = null;
    }

    /// <summary>
    /// Targets found by id are followed in screen mode, never through world anchoring.
    /// </summary>
    public void OnTutorialHighlightTarget (string highlightID) {
        TutorialHighlightTarget target = TutorialHighlightTarget.GetTarget(highlightID);
        currentAnchor = target.transform;
        world = false;
    }

    #endregion

    #region ICompleteTutorialObjectiveHandler implementation

    /// <summary>
    /// Completing an objective or a phase both drop the highlight.
    /// </summary>
    public void OnTutorialObjectiveCompleted () {
        currentAnchor = null;
    }

    public void OnCompletePhase () {
        OnClearTutorialHighlight(null);
    }

    public void OnTutorialCounterUpdated (int count) {
    }

    #endregion

}
