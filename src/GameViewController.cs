/*
 * Keeps a table of permitted view changes built in Awake and runs each accepted request as a
 * two-stage, delayed handover. RequestView refuses a request while one is pending, for the current
 * view, or without a matching entry; otherwise it broadcasts OnHideViewUI, waits, makes the new
 * view current in the shared static, notifies changed and hidden handlers, waits again, then
 * broadcasts OnDisplayNewUI and OnGameViewShown. A view queued in loadThisWhenYouCan before this
 * controller existed is requested from Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameViewController : GameViewBehaviour
{
	public enum GameView
	{
		None,
		Main,
		Build,
		Attack,
		Validate,
		Start,
		SelectTarget,
		FindOpponent,
		ServerBlocks,
		ServerSyncError,
		AttackResults,
        CheckServer,
        Replay,
    }

	public enum GameViewChangeSource
    {
        Testing,
        UI,
        System,
        GameViewController
    }

    /// <summary>
    /// One directed entry; with allowFromAny set it matches any current view.
    /// </summary>
    public class GameViewTransition
    {
        public GameView from;
        public GameView to;
        public bool allowFromAny;
        public bool showTransitionUIAtBegin = true;
        public bool hideTransitionUIAtEnd = true;
        public GameViewTransition(GameView from, GameView to, bool allowFromAny = false, bool showTransitionUIAtBegin = true, bool hideTransitionUIAtEnd = true)
        {
            this.from = from;
            this.to = to;
            this.allowFromAny = allowFromAny;
            this.showTransitionUIAtBegin = showTransitionUIAtBegin;
            this.hideTransitionUIAtEnd = hideTransitionUIAtEnd;
        }
    }

    /// <summary>
    /// Shared with GUIViewController and GameInit so the UI scene is not loaded again.
    /// </summary>
    public static bool uiCreated = false;
    /// <summary>
    /// Defaults to None; Start replays any other value once, with the System source, and resets it.
    /// </summary>
    public static GameView loadThisWhenYouCan;

    private List<GameViewTransition> transitions = new List<GameViewTransition>();

    /// <summary>
    /// Set from an accepted request until its view becomes current; checks against the old view
    /// would be stale meanwhile, so other requests are refused.
    /// </summary>
    private bool viewChangePending;

    void Awake()
    {
        base.Awake();
        
        // Lookups take the first matching entry, so the order here decides which flags apply if a
        // pair is ever listed twice.
        AddTransition(GameView.None, GameView.Main, false, true, true);
        AddTransition(GameView.None, GameView.Start, false, false, false);

        AddTransition(GameView.Start, GameView.Main, false, true, true);
        AddTransition(GameView.Start, GameView.CheckServer, false, false, false);

        AddTransition(GameView.CheckServer, GameView.Main, false, true, true);
        

        // allowInverse also adds Build to Main, with the same default flags.
        AddTransition(GameView.Main, GameView.Build, true);
        AddTransition(GameView.Build, GameView.Validate, true);

        AddTransition(GameView.Main, GameView.SelectTarget, true, true, true);
        AddTransition(GameView.SelectTarget, GameView.FindOpponent, false, true, false);

        AddTransition(GameView.FindOpponent, GameView.Attack, false, false, true);
        AddTransition(GameView.Attack, GameView.FindOpponent, false, true, false);
        AddTransition(GameView.FindOpponent, GameView.Main, false, true, true);
        
        AddTransition(GameView.Attack, GameView.AttackResults, false, false, false);

        AddTransition(GameView.Validate, GameView.Main);
        AddTransition(GameView.AttackResults, GameView.Main);
        AddTransition(GameView.Main, GameView.Attack, false, true, true);
        AddTransition(GameView.Attack, GameView.Main, false, true, true);
        AddTransition(GameView.Main, GameView.FindOpponent, false, true, false);

        // Reachable from any view; the transition UI is not shown at the start but, by default, is
        // hidden at the end.
        AddAnyTransition(GameView.ServerSyncError, false);
        AddAnyTransition(GameView.ServerBlocks, false);
        
        AddTransition(GameView.Main, GameView.Replay, true);

        // Published through the base class's static so every GameViewBehaviour's RequestGameView
        // reaches this controller.
        gameViewController = this;
        uiCreated = true;
    }

    void Start()
    {
        if (loadThisWhenYouCan != GameView.None)
        {
            RequestGameView(loadThisWhenYouCan, GameViewChangeSource.System);
            loadThisWhenYouCan = GameView.None;
        }
    }

    private void AddTransition(GameView from, GameView to, bool allowInverse = false, bool showTransitionUIAtBegin = true, bool hideTransitionUIAtEnd = true)
    {
        // The reverse entry copies the UI flags; neither entry matches from any source.
        transitions.Add(new GameViewTransition(from, to, false, showTransitionUIAtBegin, hideTransitionUIAtEnd));
        if (allowInverse)
            transitions.Add(new GameViewTransition(to, from, false, showTransitionUIAtBegin, hideTransitionUIAtEnd));

    }

    private void AddAnyTransition(GameView to, bool showTransitionUI = true)
    {
        transitions.Add(new GameViewTransition(GameView.None, to, true, showTransitionUI));
    }

    private bool AllowedTransition(GameView from, GameView to)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            // Scans in insertion order and stops at the first entry for the target whose source
            // matches or is any.
            if (transitions[i].to == to && (transitions[i].allowFromAny || transitions[i].from == from))
                return true;
        }
        return false;
    }

    private bool ShowTransitionUIAtBegin(GameView from, GameView to)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            if (transitions[i].to == to && (transitions[i].allowFromAny || transitions[i].from == from))
                return transitions[i].showTransitionUIAtBegin;
        }
        // RequestView calls this only after AllowedTransition found an entry, so this false is not
        // reached there.
        return false;
    }

    private bool HideTransitionUIAtEnd(GameView from, GameView to)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            if (transitions[i].to == to && (transitions[i].allowFromAny || transitions[i].from == from))
                return transitions[i].hideTransitionUIAtEnd;
        }
        return false;
    }

    public bool RequestView(GameView newGameView, GameViewChangeSource source)
    {
        if (viewChangePending)
        {
            Debug.LogWarning("Attempted transition to " + newGameView + " while a view change is pending");
            return false;
        }
        if (newGameView == currentGameView)
        {
            Debug.LogWarning("Trying to re-enter current game view: " + newGameView);
            return false;
        }
        bool allowed = AllowedTransition(currentGameView, newGameView);
        if (!allowed)
        {
            Debug.LogWarning("Attempted non-allowed transition " + currentGameView + " -> " + newGameView);
            return false;
        }
        bool showTransitionUIAtBegin = ShowTransitionUIAtBegin(currentGameView, newGameView);
        bool hideTransitionUIAtEnd = HideTransitionUIAtEnd(currentGameView, newGameView);

        // Set before the broadcasts so a request made by a handler during them is refused.
        viewChangePending = true;
        BroadcastToAllGameObjectsWithInterface<IViewTransitionHandler>((x, y) => x.OnHideViewUI(currentGameView, newGameView, showTransitionUIAtBegin));

        // First delay: 1 s only when leaving a real view with transition UI shown; for example
        // None to Start waits 0 s, Start to Main waits 1 s.
        DelayThenDo(currentGameView != GameView.None && showTransitionUIAtBegin == true ? 1f : 0f,
            () =>
            {
                GameView oldView = currentGameView;
                // currentGameView is the base class's static, so every behaviour sees the new view
                // here; clearing the pending flag now lets requests through during the second
                // delay.
                currentGameView = newGameView;
                viewChangePending = false;
                BroadcastToAllGameObjectsWithInterface<IGameViewChangedHandler>((x, y) => x.OnGameViewChanged(oldView, currentGameView, source));
                // Each view's script is named "UI" + its view (UIStart, UICheckServer, UIMain...).
                BroadcastToAllGameObjectsWithInterface<IUIGameViewHandler>((x, y) => { if (x.GetType().Name == "UI" + oldView) x.OnGameViewHidden(); });

                // Second delay: 1 s only when the old view was real and the entry hides the
                // transition UI at the end; Start to CheckServer, for example, waits 0 s.
                DelayThenDo(oldView != GameView.None && hideTransitionUIAtEnd == true ? 1f : 0f,
                    () => {
                        BroadcastToAllGameObjectsWithInterface<IViewTransitionHandler>((x, y) => x.OnDisplayNewUI(currentGameView, oldView, hideTransitionUIAtEnd));
                        BroadcastToAllGameObjectsWithInterface<IUIGameViewHandler>((x, y) => { if (x.GetType().Name == "UI" + currentGameView) x.OnGameViewShown(); });
                    });
                
            });

        // True means the change was scheduled; the view itself changes after the first delay.
        return true;
    }
}
