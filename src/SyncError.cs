/*
 * Restarts the game as soon as this component starts: clears the logging session, destroys the
 * game objects found, resets the current view and loads the Init scene.
 */
using UnityEngine;

public class SyncError : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		RestartGame();
	}

	public static void RestartGame ()
	{
		LoggingHelper.ClearSessionId ();
		foreach (GameObject currentEntity in GameObject.FindObjectsOfType<GameObject>()) 
		{
			// Unity defers Destroy to the end of the frame, so the loop finishes before any object
			// disappears.
			GameObject.Destroy(currentEntity);
		}
		GameViewBehaviour.currentGameView = GameViewController.GameView.None;
		Application.LoadLevel("Init");
	}
}
