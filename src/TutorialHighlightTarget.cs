/*
 * Keeps a static registry of highlight targets so tutorial code can find one by its id string.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialHighlightTarget : GameViewBehaviour {

    static List<TutorialHighlightTarget> allTargets;

    public string id;

    protected override void Awake () {
        base.Awake();
        if (allTargets == null) allTargets = new List<TutorialHighlightTarget>();
        allTargets.Add(this);
    }

    public static TutorialHighlightTarget GetTarget (string id) {
        // Destroyed targets compare equal to null and are purged before searching. With duplicate
        // ids the earliest registered wins, and an unknown id logs an error and returns null.
        allTargets.RemoveAll(x => x == null);
        for (int i=0; i<allTargets.Count; i++) {
            if (allTargets[i].id == id) {
                return allTargets[i];
            }
        }
        Debug.LogError("no highlight target found: " + id);
        return null;
    }

}
