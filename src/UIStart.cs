/*
 * Starts networking when the start view is shown, then switches to the main view after login, or
 * to the server check view when the server is unavailable.
 */
using UnityEngine;

public class UIStart : GameViewBehaviour, IGameLoginHandler, IUIGameViewHandler {

    public void OnGameViewShown() {
        NetworkManager.GetSingleton().InitNetworking();
    }

    public void OnGameViewHidden() {
    }

    public void OnLoginDone() {
        RequestGameView(GameViewController.GameView.Main);
    }

    public void OnServerNotAvailable() {
        RequestGameView(GameViewController.GameView.CheckServer);
    }
}
