/*
 * Turns a Button component on or off as the tutorial enters each state, allowing it in Done and in
 * the states listed in usableInStates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class TutorialButtonEnabler : GameViewBehaviour, IEnterTutorialStateHandler {

    public List<TutorialManager.TutorialState> usableInStates;
    Button button;

    protected override void Awake () {
        base.Awake();
        button = GetComponent<Button>();
    }

    #region IEnterTutorialStateHandler implementation

    public void OnEnterTutorialState (TutorialManager tutorialManager, TutorialManager.TutorialState newState)
    {
        // This toggles the component's enabled flag, not interactable; until a state is entered
        // the button keeps its authored setting.
        button.enabled = (newState == TutorialManager.TutorialState.Done || usableInStates.Contains(newState));
    }

    #endregion

}
