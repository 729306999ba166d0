// The start's tutorial: manager, dialog, highlighter, attack guide and name choice in the UI scene; room and wall guides in Build. Art stays blank.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Called last from UI(): the TutorialManager lives in the kept UI scene, so NetworkManager finds it at login. Also the highlight ids
	/// and button locks that the inspector set on the other views' objects.
	/// </summary>
	public static void TutorialUI(Transform root, Transform views)
	{
		Make<TutorialManager>("TutorialManager", root);

		GameObject go = Make("TutorialDialog", views);
		go.AddComponent<Animator>();
		TutorialDialogController dialog = go.AddComponent<TutorialDialogController>();
		dialog.interactionBlocker = Make<Image>("Blocker", go.transform);
		dialog.interactionBlocker.gameObject.SetActive(false);
		dialog.characters = new List<GameObject>();
		foreach (string name in Enum.GetNames(typeof(TutorialDialogController.TutorialCharacter)))
		{
			GameObject character = Make(name, go.transform);
			character.AddComponent<Animator>();
			character.SetActive(false);
			dialog.characters.Add(character);
		}
		dialog.dialogLabel = Label("Text", go.transform);
		dialog.dialogButton = Button("Continue", go.transform, dialog.Continue).gameObject;
		dialog.dialogButton.SetActive(false);
		dialog.tapToContinue = Localized("TapToContinue", go.transform, "tutorial.tap_to_continue").gameObject;
		dialog.tapToContinue.SetActive(false);

		TutorialHighlighter highlighter = Make<TutorialHighlighter>("TutorialHighlighter", views);
		highlighter.highlighter = Make<Image>("Highlight", highlighter.transform).gameObject;
		highlighter.highlighter.SetActive(false);

		TutorialAttackGuide guide = Make<TutorialAttackGuide>("AttackGuide", views);
		guide.hand = Make<Image>("Hand", guide.transform).gameObject;

		UISelectUsername username = Make<UISelectUsername>("SelectUsername", views);
		username.gameObject.AddComponent<Animator>();
		Localized("Title", username.transform, "tutorial.24_select_username");
		Make<InputField>("Name", username.transform).onValueChanged.AddListener(username.OnUserNameChanged);
		username.registerButton = Button("Submit", username.transform, username.OnSubmit);

		string[] targets = {
			"Main/Build", "main.build", "Build/Rooms", "build.rooms", "Build/DefenceTab", "build.room.defense",
			"Build/ArmyTab", "build.room.army", "Build/Validate", "build.validate", "Build/Wood", "build.material.wood",
			"Build/RoomList/Defence/" + Prefabs.RoomName(BuildingPiece.BuildingType.HARPOON_DEF), "build.room.harpoon_def",
			"Build/RoomList/Army/" + Prefabs.RoomName(BuildingPiece.BuildingType.NEST), "build.room.army.nest",
			"Build/RoomList/Resource/" + Prefabs.RoomName(BuildingPiece.BuildingType.MANA_GENERATOR), "build.room.resource.mana_generator",
			"Validate/Confirm", "validate.confirm", "InspectRoom/SpeedUpBuilding/SpeedUp", "main.inspect.speedup_building",
			"InspectRoom/SpeedUpTraining/SpeedUp", "main.inspect.speedup_training", "InspectRoom/Upgrade", "main.inspect.upgrade",
			"InspectRoom/Train", "main.inspect.train", "TrainWindow/Unit1", "main.train.unit.0", "TrainWindow/Unit2", "main.train.unit.1",
			"Attack/Ammo1", "attack.ammo.0", "Attack/Troop1", "attack.troop.0" };
		for (int i = 0; i < targets.Length; i += 2)
		{
			// Active at load as the scenes held them, so each target is listed; the attack and train views hide spare buttons when shown.
			GameObject target = views.Find(targets[i]).gameObject;
			target.SetActive(true);
			target.AddComponent<TutorialHighlightTarget>().id = targets[i + 1];
		}

		Lock(views, "Main/Build", TutorialManager.TutorialState.GoToBuild, TutorialManager.TutorialState.GoToBuildAgain);
		Lock(views, "Main/Attack");
		Lock(views, "Main/BattleLog");
	}

	/// <summary>A button that works only in the given tutorial states (and once the tutorial is done).</summary>
	private static void Lock(Transform views, string path, params TutorialManager.TutorialState[] states)
	{
		views.Find(path).gameObject.AddComponent<TutorialButtonEnabler>().usableInStates = new List<TutorialManager.TutorialState>(states);
	}

	/// <summary>
	/// Called from BuildScene(): where the tutorial wants the harpoon (upstairs), the nest (with the arrows of the first walls) and
	/// the mana generator (downstairs), at the spots UIRoomButton sends them to in the seeded castle.
	/// </summary>
	public static void TutorialBuild()
	{
		RoomPlacement(new Vector2(-2, 0), new Vector2[0], TutorialManager.TutorialState.BuildFirstRoom);
		// The nest stands on the beam of the first walls; their arrows lie on the walls UIBuild allows in turn on the seed's left:
		// (-8,0)-(-16,2) drawn, then removed, (-8,0)-(-16,0), (-16,0)-(-16,-4).
		RoomPlacement(new Vector2(-12, 0), new[] { new Vector2(-12, 1), new Vector2(-12, 1), new Vector2(-12, 0), new Vector2(-16, -2) },
			TutorialManager.TutorialState.BuildFirstWalls, TutorialManager.TutorialState.BuildNest);
		RoomPlacement(new Vector2(-3, -4), new Vector2[0], TutorialManager.TutorialState.BuildManaGenerator);
	}

	private static void RoomPlacement(Vector2 position, Vector2[] arrows, params TutorialManager.TutorialState[] states)
	{
		GameObject go = Make("TutorialPlacement" + states[states.Length - 1]);
		go.transform.position = position;
		TutorialRoomPlacement placement = go.AddComponent<TutorialRoomPlacement>();
		placement.stateToAct = new List<TutorialManager.TutorialState>(states);
		placement.targetArea = Make("TargetArea", go.transform);
		placement.targetArea.AddComponent<SpriteRenderer>();
		placement.arrows = new List<GameObject>();
		for (int i = 0; i < arrows.Length; i++)
		{
			GameObject arrow = Make("Arrow" + (i + 1), go.transform);
			arrow.transform.position = arrows[i];
			arrow.AddComponent<SpriteRenderer>();
			placement.arrows.Add(arrow);
		}
	}
}
