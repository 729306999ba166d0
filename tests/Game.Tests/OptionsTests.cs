/*
 * Xunit tests boot the game under an engine host and check that options persist across restarts,
 * that labels are localized, that music fades between views, that sound effects use a bounded
 * source pool, and that camera pan, zoom, inspect and tilt behave. Each test begins with
 * FirstStart, which either starts a server or points the client at a closed port, then makes a
 * fresh player and boots for a set number of seconds. After that, frames are driven through
 * EngineHost.Run or Step. Components are fetched by type and asserted on, so each test assumes one
 * instance of each.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests
{
	/// <summary>
	/// Returns the first loaded object of type T, or null if there is none, so a test that expects
	/// a component fails at its first member access.
	/// </summary>
	private static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>A first start; with no server to reach the UI scene stays on its own.</summary>
	private static void FirstStart(float seconds, bool online = false)
	{
		// Offline, the client is pointed at a port nobody listens on, so its server calls fail and
		// only the local UI scene comes up.
		if (online)
			GameTest.StartServer();
		else
			GameTest.PointAt(GameTest.ClosedPort);
		// A new player is made before Boot so that the boot sees no earlier player state.
		GameTest.NewPlayer();
		GameTest.Boot(seconds);
	}

	[Fact]
	public void OptionsAreSavedAndRestoredAtTheNextStart()
	{
		FirstStart(1);
		UIOptions options = Find<UIOptions>();
		// Defaults on a first start are 5 for audio volume and 2 for UI scale.
		Assert.Equal(5, options.audioVolumeSlider.value);
		Assert.Equal(2, options.uiScaleSlider.value);
		options.audioVolumeSlider.value = 8;
		options.uiScaleSlider.value = 4;
		options.tiltSlider.value = 0.25f;
		// The stored volume is the slider value over ten, so the slider at 8 is saved as 0.8.
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("options.audio_volume"));

		// A new process keeps PlayerPrefs, so the next boot has to restore every slider from them.
		GameTest.NewProcess();
		GameTest.Boot(1);
		options = Find<UIOptions>();
		Assert.Equal(8, options.audioVolumeSlider.value);
		Assert.Equal(4, options.uiScaleSlider.value);
		Assert.Equal(0.25f, options.tiltSlider.value);
		// The one audio slider drives both the effect volume and the music volume.
		Assert.Equal(0.8f, AudioManager.effectVolume);
		Assert.Equal(0.8f, MusicPlayer.globalMusicVolume);
		Assert.Equal(0.25f, AccelerationPanning.tiltFactor);
		// UI scale 4 is checked as a canvas reference resolution of 1.75 times the screen size.
		Assert.Equal(new Vector2(Screen.width, Screen.height) * 1.75f, Find<UICameraController>().canvasScaler.referenceResolution);
	}

	[Fact]
	public void LabelsShowTextsWithVariablesSubstitutedAndFollowTheLanguage()
	{
		FirstStart(1);
		// The variable is set before the lookup, so the tutorial text comes back with its counter
		// filled in as 4.
		LanguageController.textVariables["%TUTORIAL_COUNTER"] = "4";
		Assert.Equal("Train 10 whelps. (4/10)", GameViewBehaviour.GetLocalizedText("tutorial.22_train_whelps"));
		// An unknown key comes back unchanged rather than empty.
		Assert.Equal("no.such.key", GameViewBehaviour.GetLocalizedText("no.such.key"));
		// No label may still show its raw key, and no building type may fall back to its
		// key-shaped name.
		foreach (LanguageLabel label in UnityEngine.Object.FindObjectsOfType<LanguageLabel>())
			Assert.NotEqual(label.GetFieldKey(), label.GetComponent<Text>().text);
		foreach (BuildingPiece.BuildingType type in Enum.GetValues(typeof(BuildingPiece.BuildingType)))
			Assert.NotEqual("building." + type.ToString().ToLower() + ".name", new GameViewBehaviour.GameViewData().GetRoomInfo(type).displayName);

		// Overwriting the title and then setting the language makes every label be rewritten, even
		// when the language is set again to the one already in use.
		Text title = GameObject.Find("Options").transform.Find("Title").GetComponent<Text>();
		title.text = "changed";
		Find<LanguageController>().SetLanguage(LanguageController.Language.English);
		Assert.Equal("Options", title.text);
	}

	[Fact]
	public void MusicSwitchesBetweenBuildAndCombatByViewAndFades()
	{
		// The boot runs 4 s so that the build theme has started at full volume.
		FirstStart(4);
		MusicPlayer music = Find<MusicPlayer>();
		AudioSource source = music.GetComponent<AudioSource>();
		Assert.StartsWith("build_theme", source.clip.name);
		Assert.True(source.isPlaying);
		float full = source.volume;
		Assert.Equal(MusicPlayer.globalMusicVolume, full, 3);

		// Leaving Main for FindOpponent starts a fade, and after 1 s the volume is below full.
		music.OnGameViewChanged(GameViewController.GameView.Main, GameViewController.GameView.FindOpponent, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(1);
		Assert.True(source.volume < full);
		// Entering Attack swaps to the combat theme within 2.5 s, and after 3 s more it has faded
		// back to the full volume.
		music.OnGameViewChanged(GameViewController.GameView.FindOpponent, GameViewController.GameView.Attack, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(2.5f);
		Assert.Equal("combat_theme", source.clip.name);
		Assert.True(source.isPlaying);
		EngineHost.Run(3);
		Assert.Equal(full, source.volume, 3);

		music.OnGameViewChanged(GameViewController.GameView.Attack, GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);
		EngineHost.Run(3.5f);
		Assert.StartsWith("build_theme", source.clip.name);
	}

	[Fact]
	public void SoundEventsPlayTheirClipsOnAPoolOfAtMostFortySources()
	{
		FirstStart(1);
		AudioManager audio = Find<AudioManager>();
		// Three plays of one event run on three separate sources, each at a volume between 0.8 and
		// 1 times the effect volume.
		for (int i = 0; i < 3; i++)
			GameViewBehaviour.PlayWorldSoundEvent("stone.hit", Vector3.zero);
		AudioSource[] playing = Array.FindAll(audio.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "stone_hit");
		Assert.Equal(3, playing.Length);
		Assert.All(playing, s => Assert.InRange(s.volume, 0.8f * AudioManager.effectVolume, 1f * AudioManager.effectVolume));

		// Fifty more events may not grow the pool past 40 sources.
		for (int i = 0; i < 50; i++)
			GameViewBehaviour.PlayWorldSoundEvent("room.crash", Vector3.zero);
		Assert.Equal(40, audio.GetComponents<AudioSource>().Length);
		// After 1.5 s the earlier clips have ended, and an unknown event plays nothing, so only
		// the last clip is playing.
		EngineHost.Run(1.5f);
		GameViewBehaviour.PlayWorldSoundEvent("no.such.sound", Vector3.zero);
		GameViewBehaviour.PlayWorldSoundEvent("room.build_complete", Vector3.zero);
		Assert.Single(audio.GetComponents<AudioSource>(), s => s.isPlaying);
	}

	[Fact]
	public void TheCameraPansByDragZoomsWithinBoundsAndLooksAtARoomAndBack()
	{
		// The camera tests boot online for 5 s so that the castle and its rooms are loaded.
		FirstStart(5, true);
		PinchZoom zoom = PinchZoom.GetSingleton();
		Transform rig = zoom.transform;
		Vector3 start = rig.position;
		// Press at x 0, move to x 4, then release: dragging 4 units moves the rig 4 units the
		// other way.
		Pointer(new Vector3(0, 14, 0), true);
		Pointer(new Vector3(4, 14, 0), null);
		Pointer(new Vector3(4, 14, 0), false);
		Assert.Equal(start.x - 4, rig.position.x, 1);

		// A wheel value of 50 is clamped at the nearest zoom, z -14, and a value of -500 at the
		// farthest, z -115.
		EngineHost.SetAxis("Mouse ScrollWheel", 50);
		EngineHost.Step();
		Assert.Equal(-14, rig.position.z, 3);
		EngineHost.SetAxis("Mouse ScrollWheel", -500);
		EngineHost.Step();
		Assert.Equal(-115, rig.position.z, 3);

		// A zoom past the nearest allowed settles at it, and the wheel zooms again.
		zoom.OnZoomCameraBy(3);
		EngineHost.Run(2);
		Vector3 zoomed = rig.position;
		// The settled zoom is within 0.1 of the near bound.
		Assert.InRange(zoomed.z, -14.1f, -14f);
		EngineHost.SetAxis("Mouse ScrollWheel", -1);
		EngineHost.Step();
		// One wheel step of -1 moves the rig back by 2 units in z.
		Assert.Equal(zoomed.z - 2, rig.position.z, 3);

		// Closing a window without a look leaves the camera where it is.
		Vector3 before = rig.position;
		zoom.OnResetCameraPan();
		EngineHost.Run(1);
		Assert.Equal(before, rig.position);

		BuildingPiece room = Array.Find(UnityEngine.Object.FindObjectsOfType<BuildingPiece>(), b => b.type == BuildingPiece.BuildingType.HARPOON_DEF);
		// Inspecting the harpoon room turns the rig more than 10 degrees and narrows the field of
		// view to 30. Hiding it brings the position back within 0.2 and the rotation within 1
		// degree.
		zoom.OnDisplayInspectRoom(room);
		EngineHost.Run(2);
		Assert.True(Quaternion.Angle(Quaternion.identity, rig.rotation) > 10);
		Assert.Equal(30, zoom.camera.fieldOfView, 1);
		zoom.OnHideInspectRoom();
		EngineHost.Run(3);
		Assert.True(Vector3.Distance(before, rig.position) < 0.2f);
		Assert.True(Quaternion.Angle(Quaternion.identity, rig.rotation) < 1);
	}

	[Fact]
	public void TheDeviceTiltTurnsTheCameraAsFarAsTheTiltOptionAllows()
	{
		FirstStart(5, true);
		// A sideways tilt turns the camera more than 5 degrees. With the tilt option at 0, it
		// settles back under 0.5 degrees.
		EngineHost.SetAcceleration(new Vector3(0.5f, 0, -0.5f));
		EngineHost.Run(2);
		Assert.True(Quaternion.Angle(Quaternion.identity, Camera.main.transform.rotation) > 5);
		Find<UIOptions>().tiltSlider.value = 0;
		EngineHost.Run(2);
		Assert.True(Quaternion.Angle(Quaternion.identity, Camera.main.transform.rotation) < 0.5f);
	}

	/// <summary>The pointer for one frame: down at a world point (true), moved there (null) or up where it is (false).</summary>
	private static void Pointer(Vector3 world, bool? pressed)
	{
		// A press must land where no 2D collider is, so it pans the camera instead of hitting an
		// object.
		Assert.False(pressed == true && Physics2D.OverlapPoint(world) != null);
		// A release keeps the pointer where it was, and a move (null) leaves the button state
		// unchanged.
		if (pressed != false)
			EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(world));
		if (pressed.HasValue)
			EngineHost.SetMouseButton(0, pressed.Value);
		EngineHost.Step();
	}
}
