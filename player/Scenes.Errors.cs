// The start's error scenes (ServerBlocks, SyncError) and the out-of-sync panel of the UI scene.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The castle-less scenes that GUIViewController loads for the two server error views.</summary>
	private static void ErrorScene(GUIViewController.ViewMode mode)
	{
		MainCamera(new Vector3(0, 5, -10), 10);
		Make<GUIViewController>("GUIViewController").currentViewMode = mode;
	}

	private static void OutOfSync(Transform views)
	{
		UIOutOfSync outOfSync = Make<UIOutOfSync>("OutOfSync", views);
		outOfSync.title = Label("Title", outOfSync.transform);
		outOfSync.description = Label("Description", outOfSync.transform);
		outOfSync.timeRemaining = Label("TimeRemaining", outOfSync.transform);
		outOfSync.timeRemaining.enabled = false;
		Button("Continue", outOfSync.transform, outOfSync.Continue);
	}
}
