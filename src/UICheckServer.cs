/*
 * Login screen listener. After a completed login it logs register_done and switches to the Main
 * view, and the retry button restarts the game through SyncError. View show and hide callbacks do
 * nothing, nor does server-unavailable.
 */
using UnityEngine;

public class UICheckServer : GameViewBehaviour, IGameLoginHandler, IUIGameViewHandler
{
    private int dialogId;

    public void OnGameViewShown()
    {
    }

    public void OnGameViewHidden()
    {
    }

    // IGAMELOGINHANDLER
    public void OnLoginDone()
    {
        LoggingHelper.Logger.Log("register_done");
        RequestGameView(GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);
    }

    public void OnServerNotAvailable() 
    { 
    }

    public void OnRetryClicked()
    {
        SyncError.RestartGame();
    }
}
