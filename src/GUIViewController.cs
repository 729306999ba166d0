/*
 * Switches between whole scenes by ViewMode. Each To... method may first update shared
 * StaticGameUtility state, then starts the ChangeViewTo coroutine. Unless forced, that coroutine
 * saves the main camera's XY to PlayerPrefs, calls OnLeaveView and waits 0.15 s, then loads the
 * scene for the mode. Awake registers the instance as the singleton, logs the view and loads the
 * UI scene additively once, guarded by a flag shared with GameViewController.
 */
using UnityEngine;
using System.Collections;

public class GUIViewController : MonoBehaviour
{
    public enum ViewMode
    {
		MAIN,
        BUILD,
        ATTACK,
        VALIDATE,
		START,
		SERVER_SYNC_ERROR,
		SELECT_TARGET,
		FIND_OPPONENT,
		SERVER_BLOCKS,
		REPLAY
    }

    public const string cameraXPosPref = "camera_pos_x";
    public const string cameraYPosPref = "camera_pos_y";

    public ViewMode currentViewMode;

    private static GUIViewController singleton;

    /// <summary>
    /// Unity's null test also treats a destroyed instance as missing, so a stale singleton is
    /// replaced by a scene search.
    /// </summary>
    public static GUIViewController GetSingleton()
    {
        if (!singleton) {
            singleton = FindObjectOfType<GUIViewController>();
        }
        return singleton;
    }

	void Awake()
	{
		// A REPLAY instance returns before logging, claiming the singleton or loading the UI
		// scene.
		if (currentViewMode == ViewMode.REPLAY)
			return;
		LoggingHelper.Logger.LogView(currentViewMode.ToString());
		singleton = this;

        if(!GameViewController.uiCreated) {
            Application.LoadLevelAdditive("UI");
            GameViewController.uiCreated = true;
        }

		NetworkManager.GetSingleton();
	}
	
	protected virtual void Start()
	{
	}

	public void OnConstructionInitialized()
	{
		CenterCamera(true);
	}

	// Update is called once per frame
	void Update()
	{
	}

	IEnumerator ChangeViewTo(ViewMode mode, bool forceChange = false)
	{
		// A request for the mode this component already holds is refused with a warning and loads
		// nothing.
		if (currentViewMode == mode)
		{            
			Debug.LogWarning("Tried to change to same scene. From "+currentViewMode+" to "+mode);
			yield break;
		}
		// Forced changes (sync error, server blocks, ToStart(true)) skip saving the camera,
		// OnLeaveView and the wait, loading at once.
		if (!forceChange)
		{
			//saving camera position
			if (Camera.main != null)
			{
				PlayerPrefs.SetFloat(cameraXPosPref, Camera.main.transform.position.x);
				PlayerPrefs.SetFloat(cameraYPosPref, Camera.main.transform.position.y);
			}

			//wait for animation
			OnLeaveView();

			yield return new WaitForSeconds(0.15f);
		}

		// LoadLevel loads non-additively, replacing the current scene.
		switch (mode)
		{
			case ViewMode.ATTACK: Application.LoadLevel("Attack"); break;
			case ViewMode.BUILD: Application.LoadLevel("Build"); break;
			case ViewMode.MAIN: Application.LoadLevel("Main"); break;
			case ViewMode.VALIDATE: Application.LoadLevel("Validate"); break;
			case ViewMode.START: Application.LoadLevel("StartScreen"); break;
			case ViewMode.SERVER_SYNC_ERROR: Application.LoadLevel("SyncError"); break;
			case ViewMode.SELECT_TARGET: Application.LoadLevel("SelectTarget"); break;
			case ViewMode.FIND_OPPONENT: Application.LoadLevel("FindOpponent"); break;
			case ViewMode.SERVER_BLOCKS: Application.LoadLevel("ServerBlocks"); break;
			case ViewMode.REPLAY: Application.LoadLevel("Replay"); break;
		}

	}

	//there's probably a better place to put this function, but this is where it currently exists
	public void ToBuild()
	{
		// From Validate the sketch is left as is; otherwise the live construction and economy are
		// serialized, copied into the sketch and useSketch is set.
		if (currentViewMode != ViewMode.VALIDATE)
		{
			StaticGameUtility.castleData = ConstructionSingleton.GetSingleton().SerializeConstruction ();
			SaveGameStateManager.EconomyData economy = ConstructionSingleton.GetSingleton().SerializeEconomy ();
			// The scene holds no wall material or balances: they are kept from the saved economy.
			economy.resourceMaterialModel = StaticGameUtility.economyData.resourceMaterialModel;
			StaticGameUtility.economyData = economy;
			StaticGameUtility.CopyCastleToSketch();
			StaticGameUtility.useSketch = true;
		}
		StartCoroutine(ChangeViewTo(ViewMode.BUILD));
	}

	public void ToMain()
	{
		StaticGameUtility.useSketch = false;
		StartCoroutine(ChangeViewTo(ViewMode.MAIN));
	}

	public void ToAttack()
	{
		StartCoroutine(ChangeViewTo(ViewMode.ATTACK));
	}

	public void ToValidate()
	{
		StaticGameUtility.useSketch = true;
		StartCoroutine(ChangeViewTo(ViewMode.VALIDATE));
	}

	public void ToReplay()
	{
		StartCoroutine(ChangeViewTo(ViewMode.REPLAY));
	}

	public void ToStart(bool force = false)
	{
		StartCoroutine(ChangeViewTo(ViewMode.START, force));
	}

	public void ServerSyncError()
	{
		StartCoroutine (ChangeViewTo(ViewMode.SERVER_SYNC_ERROR, true));
	}

	public void ToServerBlocks(string message)
	{
		StartCoroutine(ChangeViewTo(ViewMode.SERVER_BLOCKS, true));
	}
	
	public void ToSelectTarget()
	{
		StartCoroutine(ChangeViewTo(ViewMode.SELECT_TARGET));
	}

	public void ToFindOpponent()
	{
		StartCoroutine(ChangeViewTo(ViewMode.FIND_OPPONENT));
	}

	/// <summary>
	/// Clearing the saved camera position on quit keeps it from carrying over into the next run.
	/// </summary>
	void OnApplicationQuit()
	{
		PlayerPrefs.DeleteKey(cameraXPosPref);
		PlayerPrefs.DeleteKey(cameraYPosPref);
	}

	protected virtual void OnLeaveView()
	{
		
	}

	public void CenterCamera(bool instant)
	{
		return;
	}
}
