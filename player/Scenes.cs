// The start's scenes: what the Unity scenes held, built with the project's components and the inspector's wiring. Art stays blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	/// <summary>
	/// Each name is handed to EngineHost.RegisterScene together with the method that builds that
	/// scene's objects; ServerBlocks and SyncError both go to ErrorScene and differ only in the
	/// view mode the lambda passes, and the names Main and Build map to methods called MainScene
	/// and BuildScene.
	/// </summary>
	public static void RegisterAll()
	{
		EngineHost.RegisterScene("Init", Init);
		EngineHost.RegisterScene("UI", UI);
		EngineHost.RegisterScene("StartScreen", StartScreen);
		EngineHost.RegisterScene("Main", MainScene);
		EngineHost.RegisterScene("ServerBlocks", () => ErrorScene(GUIViewController.ViewMode.SERVER_BLOCKS));
		EngineHost.RegisterScene("SyncError", () => ErrorScene(GUIViewController.ViewMode.SERVER_SYNC_ERROR));
		EngineHost.RegisterScene("SelectTarget", SelectTarget);
		EngineHost.RegisterScene("FindOpponent", FindOpponent);
		EngineHost.RegisterScene("Attack", Attack);
		EngineHost.RegisterScene("Build", BuildScene);
		EngineHost.RegisterScene("Validate", ValidateScene);
		EngineHost.RegisterScene("Replay", Replay);
	}

	public static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// With no parent the object stays at the scene root; SetParent with worldPositionStays
		// false keeps the new object's local position, rotation and scale as created instead of
		// recomputing them to hold its world pose.
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T Make<T>(string name, Transform parent = null) where T : Component
	{
		// Returns the added component, not the GameObject, so callers reach the object through its
		// gameObject or transform.
		return Make(name, parent).AddComponent<T>();
	}

	public static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Make<Text>(name, parent);
		label.text = text;
		return label;
	}

	/// <summary>A label whose text is a language key, as the scenes held them.</summary>
	public static Text Localized(string name, Transform parent, string key)
	{
		Text label = Label(name, parent, key);
		label.gameObject.AddComponent<LanguageLabel>();
		return label;
	}

	public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<Image>();
		Button button = go.AddComponent<Button>();
		// onClick may be null: then no listener is added here, which BattleLogRow uses to attach a
		// persistent listener itself.
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	public static Camera MainCamera(Vector3 position, float size)
	{
		Camera camera = Make<Camera>("Main Camera");
		// The tag lets Camera.main find this camera; orthographicSize is half the visible height,
		// so SelectTarget's size 5 shows 10 world units from top to bottom.
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = size;
		camera.transform.position = position;
		return camera;
	}

	private static void Init()
	{
		Make<GameInit>("GameInit");
	}

	/// <summary>The UI scene: kept across loads (UITester), with the view controller, the views, the dialog and the transition.</summary>
	private static void UI()
	{
		UITester tester = Make<UITester>("UI");
		Transform root = tester.transform;
		Make<GameViewController>("GameViewController", root);
		Make<LanguageController>("LanguageController", root);
		Make<InitializeHelper>("InitializeHelper", root);
		Make<EventSystem>("EventSystem", root);
		GameObject canvas = Make("Canvas", root);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<CanvasScaler>();
		tester.canvasRoot = canvas;
		Transform views = canvas.transform;

		Make<UIStart>("Start", views);
		UICheckServer checkServer = Make<UICheckServer>("CheckServer", views);
		Localized("Message", checkServer.transform, "checkserver.message");
		Button("Retry", checkServer.transform, checkServer.OnRetryClicked);

		OutOfSync(views);
		FindOpponentView(views);
		MainViewUI(root, views);
		AttackViews(views);
		ReplayViews(views);
		Dialog(views);
		// Added after the views above it, the transition comes later among the canvas's children
		// and so is drawn over them.
		GameObject transition = Make("Transition", views);
		transition.AddComponent<Animator>();
		transition.AddComponent<UITransition>();
		UIExtras(root, canvas);
		BuildViewUI(root, views);
		// Must stay after the other view builders: TutorialUI looks up paths such as Main/Build
		// with views.Find, and a path not yet built yields null and throws on .gameObject.
		TutorialUI(root, views);
	}

	/// <summary>
	/// The Blur button answers with DefaultAnswer, the input field reports every change and its end
	/// of editing to the dialog, and two UIDialogButton rows, Button1 and Button2, each get a child
	/// Label.
	/// </summary>
	private static void Dialog(Transform parent)
	{
		GameObject go = Make("Dialog", parent);
		go.AddComponent<Animator>();
		UIDialogWindow dialog = go.AddComponent<UIDialogWindow>();
		dialog.label = Label("Text", go.transform);
		dialog.field = Make<InputField>("Input", go.transform);
		dialog.field.onValueChanged.AddListener(dialog.OnInputChanged);
		dialog.field.onEndEdit.AddListener(dialog.OnInputEnd);
		dialog.blur = Button("Blur", go.transform, dialog.DefaultAnswer);
		dialog.dialogButtons = new List<UIDialogButton>();
		for (int i = 1; i <= 2; i++)
		{
			UIDialogButton button = Make<UIDialogButton>("Button" + i, go.transform);
			button.label = Label("Label", button.transform);
			dialog.dialogButtons.Add(button);
		}
	}

	private static void StartScreen()
	{
		MainCamera(new Vector3(0, 5, -10), 10);
		GUIViewController view = Make<GUIViewController>("GUIViewController");
		view.currentViewMode = GUIViewController.ViewMode.START;
	}
}
