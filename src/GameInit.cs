/*
 * The first Awake per process disables screen sleep and sets 60 fps in the editor or 30 elsewhere;
 * every Awake then loads the UI scene, queues the Start view for GameViewController and
 * initializes networking and logging.
 */
using UnityEngine;

public class GameInit : GameViewBehaviour
{
    private static bool isInitialized = false;

    private bool loadingObb;

	void Awake()
    {
        if(!isInitialized) {
            isInitialized = true;

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            if (Application.isEditor)
                Application.targetFrameRate = 60;
            else
                Application.targetFrameRate = 30;
        }

        Application.LoadLevel("UI");
        GameViewController.uiCreated = true;
        GameViewController.loadThisWhenYouCan = GameViewController.GameView.Start;

		NetworkManager.GetSingleton ();
		LoggingHelper.InitLogger();
	}
}
