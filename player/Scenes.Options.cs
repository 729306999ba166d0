// The start's additions to the UI scene (UI camera, options, sound, music, screenshots, debug panel) and the castle scenes' extras.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The UI scene's camera, options panel, sound, music and small helpers; called from UI().</summary>
	public static void UIExtras(Transform root, GameObject canvas)
	{
		// GetComponent returns null when the canvas has no CanvasScaler, so the canvas must carry
		// one; its reference resolution becomes the screen size at this moment.
		CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
		scaler.referenceResolution = new Vector2(Screen.width, Screen.height);
		Camera uiCam = Make<Camera>("UICamera", root);
		uiCam.orthographic = true;
		// Half the screen height makes one world unit one pixel: on a 1080-high screen the size is
		// 540, the same formula BuildViewUI applies later.
		uiCam.orthographicSize = Screen.height / 2f;
		UICameraController uiCamera = uiCam.gameObject.AddComponent<UICameraController>();
		uiCamera.canvasScaler = scaler;
		// A half-size snapshot target with a 24-bit depth buffer; integer division drops odd
		// pixels, so 1921 by 1081 gives 960 by 540.
		uiCamera.snapshotTarget = new RenderTexture(Screen.width / 2, Screen.height / 2, 24);
		uiCam.gameObject.AddComponent<FPS>();

		Options(canvas.transform);
		DebugPanel(canvas.transform);
		// Clouds are added only when the canvas already has a direct child named Start;
		// Transform.Find with a plain name looks at direct children only.
		Transform start = canvas.transform.Find("Start");
		if (start != null)
			Make<Image>("Clouds", start).gameObject.AddComponent<UIScroller>().offset = new Vector2(0.1f, 0);

		AudioManager audio = Make("AudioManager").AddComponent<AudioManager>();
		audio.falloffCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
		GameObject music = Make("Music");
		music.AddComponent<AudioSource>().loop = true;
		MusicPlayer player = music.AddComponent<MusicPlayer>();
		// The Build state has two themes and Combat one; a missing clip loads as null and is still
		// added by Music.
		player.configurations = new List<MusicPlayer.MusicConfiguration> {
			Music(MusicPlayer.MusicState.Build, "build_theme_1", "build_theme_2"),
			Music(MusicPlayer.MusicState.Combat, "combat_theme")
		};
		Make<ScreenshotGrabber>("ScreenshotGrabber");

		GameObject startSfx = Make("StartSFX", root);
		startSfx.AddComponent<AudioSource>();
		startSfx.AddComponent<StartSFXPlayer>();
		RandomSFXPlayer sfx = startSfx.AddComponent<RandomSFXPlayer>();
		sfx.clips = new[] { Resources.Load<AudioClip>("Sound effects/start_jingle") };
		sfx.playOnAwake = true;
		Make<StoreManager>("Store", root);
		Make<PlayerManager>("PlayerManager", root).level = 1;

		// Resources.Load gives null when no asset of that name exists; only then is a GAv3 object
		// made through EngineHost and registered under that name.
		if (Resources.Load("GAv3") == null)
		{
			GameObject ga = EngineHost.CreatePrefab("GAv3");
			ga.AddComponent<GoogleAnalyticsV3>();
			EngineHost.RegisterResource("GAv3", ga);
		}
	}

	/// <summary>
	/// Each song name becomes a path under Music/, so "combat_theme" loads Music/combat_theme; the
	/// list keeps the given order.
	/// </summary>
	private static MusicPlayer.MusicConfiguration Music(MusicPlayer.MusicState state, params string[] songs)
	{
		MusicPlayer.MusicConfiguration config = new MusicPlayer.MusicConfiguration { musicState = state, songs = new List<AudioClip>() };
		foreach (string song in songs)
			config.songs.Add(Resources.Load<AudioClip>("Music/" + song));
		return config;
	}

	/// <summary>The options popup: volume (0-10), UI scale (0-4) and camera tilt (0-1); moving the volume plays a sample sound.</summary>
	private static void Options(Transform parent)
	{
		GameObject go = Make("Options", parent);
		go.AddComponent<Animator>();
		go.AddComponent<BlockingGUI>();
		UIOptions options = go.AddComponent<UIOptions>();
		Localized("Title", go.transform, "options.title");
		Button("Open", go.transform, options.TogglePop);
		// Sliders keep the default minimum of 0: volume steps from 0 to 10 and UI scale from 0 to
		// 4 in whole numbers, while tilt moves freely from 0 to 1.
		options.audioVolumeSlider = OptionSlider(go.transform, "Volume", "options.audio_volume", 10, true, options.OnAudioVolumeChanged);
		options.uiScaleSlider = OptionSlider(go.transform, "UIScale", "options.ui_scale", 4, true, options.OnUIScaleChanged);
		options.tiltSlider = OptionSlider(go.transform, "Tilt", "options.camera_tilt", 1, false, options.OnCameraTiltChanged);
		// The sample player lives on the volume slider's object, and its sound key is held in a
		// UIStringParameter beside it.
		WorldSoundPlayer sample = options.audioVolumeSlider.gameObject.AddComponent<WorldSoundPlayer>();
		UIStringParameter sampleKey = sample.gameObject.AddComponent<UIStringParameter>();
		sampleKey.value = "room.build_complete";
		// The lambda reads sampleKey.value on each change, and since it is added after
		// OptionSlider's listener, OnAudioVolumeChanged runs before the sample plays.
		options.audioVolumeSlider.onValueChanged.AddListener(v => sample.PlaySoundEvent(sampleKey.value));
	}

	/// <summary>
	/// A slider with the given maximum, stepping and change listener, plus a localized label under
	/// it.
	/// </summary>
	private static Slider OptionSlider(Transform parent, string name, string key, float max, bool whole, UnityEngine.Events.UnityAction<float> onChanged)
	{
		Slider slider = Make<Slider>(name, parent);
		slider.maxValue = max;
		slider.wholeNumbers = whole;
		slider.onValueChanged.AddListener(onChanged);
		Localized("Label", slider.transform, key);
		return slider;
	}

	/// <summary>The debug panel; DebugFeatures removes it unless debugging is on.</summary>
	private static void DebugPanel(Transform parent)
	{
		GameObject go = Make("Debug", parent);
		DebugFeatures debug = go.AddComponent<DebugFeatures>();
		DebugScripts scripts = go.AddComponent<DebugScripts>();
		// DebugFeatures, DebugScripts and ClosableDialog share one object, so the Toggle and Close
		// buttons act on the same panel.
		ClosableDialog dialog = go.AddComponent<ClosableDialog>();
		Button("Toggle", go.transform, debug.ToggleDebugFeatures);
		Button("Close", go.transform, dialog.Close);
		debug.buttonsRoot = Make("Buttons", go.transform);
		debug.currentLevelLabel = Label("Level", go.transform);
		Transform buttons = debug.buttonsRoot.transform;
		// Each entry becomes one button under Buttons, named by its key and calling its action.
		var actions = new Dictionary<string, UnityEngine.Events.UnityAction> {
			{ "ResetCastle", debug.ResetCastle }, { "ResetTutorialAndCastle", debug.ResetTutorialAndCastle },
			{ "TestYourCastle", debug.TestYourCastle }, { "AddGold", debug.AddGold }, { "AddMana", debug.AddMana },
			{ "AddCrystal", debug.AddCrystal }, { "WarpTime", debug.WarpTime }, { "NextLevel", debug.NextLevel },
			{ "PrevLevel", debug.PrevLevel }, { "Import", debug.Import }, { "Export", debug.Export }
		};
		foreach (var action in actions)
			Button(action.Key, buttons, action.Value);
		// Beside its call, the train button carries three parameters: WARRIOR as ammo type and as
		// soldier type, and the int 1.
		GameObject train = Button("TrainBarbarian", buttons, scripts.TrainBarbarian).gameObject;
		train.AddComponent<UIAmmoTypeParameter>().value = AerialLauncher.AmmoType.WARRIOR;
		train.AddComponent<UISoldierTypeParameter>().value = SoldierBaseController.SoldierType.WARRIOR;
		train.AddComponent<UIIntParameter>().value = 1;
	}

	/// <summary>
	/// The castle scenes' extras: the camera rig under PinchZoom (RotateAround swing, AccelerationPanning tilt,
	/// the camera itself, its snapshot camera and the sky wheel), the wind, ambient particles and the NPCs.
	/// </summary>
	public static void CastleExtras(PinchZoom zoom)
	{
		// The camera CastleCamera put on the PinchZoom object, or null if there is none.
		Camera old = zoom.GetComponent<Camera>();
		// The rig nests as PinchZoom, then Rotator, then Tilt, which carries the working camera.
		RotateAround rotator = Make<RotateAround>("Rotator", zoom.transform);
		rotator.range = 15;
		// The path rises from 0 at time 0 to 1 at time 5, then PingPong runs it back down: time 7
		// gives the value at time 3.
		rotator.path = new AnimationCurve(new Keyframe(0, 0), new Keyframe(5, 1)) { postWrapMode = WrapMode.PingPong };
		AccelerationPanning tilt = Make<AccelerationPanning>("Tilt", rotator.transform);
		tilt.panEnabled = true;
		tilt.horizontalScale = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		Camera camera = tilt.gameObject.AddComponent<Camera>();
		camera.tag = "MainCamera";
		// With no old camera the new one keeps Camera defaults; otherwise its settings are copied
		// and it is destroyed at once rather than at the end of the frame.
		if (old != null)
		{
			camera.fieldOfView = old.fieldOfView;
			camera.orthographic = old.orthographic;
			camera.orthographicSize = old.orthographicSize;
			UnityEngine.Object.DestroyImmediate(old);
		}
		// From here zoom.camera is the Tilt camera, so the EditGrid in BuildScene follows this
		// one.
		zoom.camera = camera;

		Camera snapshot = Make<Camera>("Snapshot", tilt.transform);
		// FindObjectOfType finds the UICameraController made by UIExtras when the UI scene is
		// loaded; with none, the snapshot camera's target is null and it renders to the screen.
		UICameraController ui = UnityEngine.Object.FindObjectOfType<UICameraController>();
		snapshot.targetTexture = ui != null ? ui.snapshotTarget : null;
		snapshot.gameObject.AddComponent<SetLocalPositionToZeroOnAwake>();
		snapshot.gameObject.AddComponent<CopyCameraFeatures>().targetCamera = camera;
		snapshot.gameObject.AddComponent<SnapshotCamera>();

		GameObject sky = Make("Sky", zoom.transform);
		sky.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		sky.AddComponent<MeshRenderer>();
		sky.AddComponent<SkyWheel>();
		sky.AddComponent<DisableFrustumCulling>();

		GameObject wind = Make("Wind");
		wind.AddComponent<WindZone>();
		wind.AddComponent<WindZoneAdjuster>();

		ParticleAnimationPlayer ambient = Make<ParticleAnimationPlayer>("Ambient");
		ambient.particleSystems = new List<ParticleSystem>();
		foreach (string name in new[] { "Leaves", "Dust" })
		{
			GameObject go = Make(name, ambient.transform);
			go.AddComponent<Renderer>();
			ambient.particleSystems.Add(go.AddComponent<ParticleSystem>());
			go.AddComponent<ParticlesOnTop>();
		}

		// Spawn points run from x -12 to 12 in steps of 3, nine in all, at y -4 on top of the
		// ground.
		for (int x = -12; x <= 12; x += 3)
			Make<NPCSpawn>("NPCSpawn", null).transform.position = new Vector3(x, -4, 0);
		// The three NPCs start at x -6, 3 and 9, each matching a spawn point's x.
		NPC(NPCCharacter.NPCType.Builder, -6);
		NPC(NPCCharacter.NPCType.Miner, 3);
		NPC(NPCCharacter.NPCType.Generic, 9);
	}

	/// <summary>A walking character: idle, walk and jump clips, a model of parts merged into one (a textured body, an untextured head above it), a marker above it.</summary>
	private static void NPC(NPCCharacter.NPCType type, float x)
	{
		GameObject go = Make("NPC " + type);
		go.transform.position = new Vector3(x, -4, 0);
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "walk", "jump" })
			anim.AddClip(new AnimationClip { legacy = true, wrapMode = WrapMode.Loop }, clip);
		Transform model = Make("Model", go.transform).transform;
		Transform bone = Make("Root", model).transform;
		foreach (string part in new[] { "Body", "Head" })
		{
			SkinnedMeshRenderer smr = Make<SkinnedMeshRenderer>(part, model);
			// The head sits one unit above the body; both parts share one bone, and each gets its
			// own four-vertex mesh with UVs matching the vertex corners.
			smr.transform.localPosition = new Vector3(0, part == "Head" ? 1 : 0, 0);
			smr.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.one }, uv = new[] { Vector2.zero, Vector2.right, Vector2.up, Vector2.one } };
			smr.bones = new[] { bone };
			// Only the body gets a texture, a blank 32 by 32 one; the head's material has none.
			smr.sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = part == "Head" ? null : new Texture2D(32, 32) };
		}
		model.gameObject.AddComponent<SkinnedMeshCombiner>();
		Make<AlwaysAbove>("Marker", go.transform).localPosition = new Vector3(0, 2, 0);
		NPCCharacter npc = go.AddComponent<NPCCharacter>();
		npc.anim = anim;
		npc.npcType = type;
		npc.jumpDelay = 0.3f;
	}

	/// <summary>The spot on a connection point that NPCs walk through; for the point template.</summary>
	public static void AddNPCWaypoint(GameObject point)
	{
		// The waypoint is a child of the point, so it moves with it.
		Make("NPCWaypoint", point.transform).AddComponent<NPCWaypoint>();
	}
}
