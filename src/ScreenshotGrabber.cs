using UnityEngine;

/// <summary>
/// Runs in the editor too and survives scene loads, so the key works everywhere.
/// </summary>
[ExecuteInEditMode]
public class ScreenshotGrabber : MonoBehaviour 
{
	void Awake () 
	{
		// Outside play mode the engine refuses it.
		if(Application.isPlaying)
		{
			DontDestroyOnLoad(gameObject);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.S))
		{
			// Saves at four times the screen resolution, overwriting the same file each time.
			Application.CaptureScreenshot(Application.dataPath + "/skrenari.png", 4);
		}
	}
}
