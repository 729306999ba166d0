// The start's Attack scene: the target castle (as Main builds it), the attack's managers, the launcher and the drop area; and the attack's views of the UI scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public static partial class Scenes
{
	/// <summary>Ammo flung from the launcher; every other type is dropped where the player taps.</summary>
	static readonly AerialLauncher.AmmoType[] launcherAmmo = { AerialLauncher.AmmoType.AMMO_STONE, AerialLauncher.AmmoType.AMMO_FIRE_BALL };

	/// <summary>
	/// Sets up the scene top down: the castle camera and view controller first, then the managers,
	/// the soldier collision rules, the physics toggle, the ground and the castle, and last the
	/// attack manager with its inventory and the two touch areas.
	/// </summary>
	private static void Attack()
	{
		CastleCamera();
		Make<AttackGUIView>("AttackGUIView").currentViewMode = GUIViewController.ViewMode.ATTACK;
		Make<SaveGameStateManager>("SaveGameStateManager");
		Make<UpgradeManager>("UpgradeManager");
		// NameToLayer gives -1 for a layer name missing from the project's layer settings, so both
		// Soldier and SoldierFeet must be defined there.
		int soldier = LayerMask.NameToLayer("Soldier"), feet = LayerMask.NameToLayer("SoldierFeet");
		// The layer collision matrix is global, so these three calls let soldiers pass through
		// each other and through any soldier's feet collider, and they stay in force after the
		// scene changes unless set again.
		Physics2D.IgnoreLayerCollision(soldier, soldier);
		Physics2D.IgnoreLayerCollision(soldier, feet);
		Physics2D.IgnoreLayerCollision(feet, feet);
		Make<TogglePhysics>("TogglePhysics");
		Ground();
		Construction();

		GameObject manager = Make("AttackManager");
		// The AttackManager and AttackInventory share one object; a battle is set to 180 seconds,
		// three minutes.
		manager.AddComponent<AttackManager>().battleLastsSeconds = 180;
		AttackInventory inventory = manager.AddComponent<AttackInventory>();
		inventory.ammoConfigs = new List<AttackInventory.AmmoConfig>();
		// One config per AmmoType value, each holding 10; IndexOf returns -1 for a type not in
		// launcherAmmo, so only stone and fire ball go through the launcher, and for example
		// WARRIOR gets useLauncher false and is dropped.
		foreach (AerialLauncher.AmmoType type in System.Enum.GetValues(typeof(AerialLauncher.AmmoType)))
		{
			inventory.ammoConfigs.Add(new AttackInventory.AmmoConfig {
				type = type, ammoPrefab = AttackPrefabs.Ammo(type), capacity = 10, useLauncher = System.Array.IndexOf(launcherAmmo, type) >= 0 });
		}
		manager.AddComponent<AttackRecordManager>().recorderMode = AttackRecordManager.Mode.RECORD;

		// The flick launcher's 6 by 6 box at (-20, -2) spans x -23 to -17 and y -5 to 1.
		Launcher("Launcher", new Vector3(-20, -2, 0), new Vector2(6, 6), AerialLauncher.ControlStyle.Flick, new Vector3(-6, 5, 0));
		// The drop area's 56 by 42 box centred at (12, 14) spans x -16 to 40 and y -7 to 35, so it
		// never overlaps the flick launcher's box.
		Launcher("DropArea", new Vector3(12, 14, 0), new Vector2(56, 42), AerialLauncher.ControlStyle.Drop, new Vector3(0, 5, 0));
	}

	/// <summary>A launcher: a touch area with its EventTrigger entries, the aim guides, the ammo stack and its marks.</summary>
	static AerialLauncher Launcher(string name, Vector3 position, Vector2 area, AerialLauncher.ControlStyle style, Vector3 cameraAnchor)
	{
		GameObject go = Make(name);
		go.transform.position = position;
		// A trigger collider takes pointer events without pushing or being pushed by physics
		// bodies.
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = area;
		box.isTrigger = true;
		// Drawn above the castle, so the touch lands here and not on a room.
		go.AddComponent<SpriteRenderer>().sortingOrder = style == AerialLauncher.ControlStyle.Flick ? 101 : 100;
		AerialLauncher launcher = go.AddComponent<AerialLauncher>();
		launcher.controlStyle = style;
		launcher.startSpeed = 15;
		launcher.maxForce = 1;
		launcher.minForce = 0.2f;
		launcher.minimumAimingAngle = -10;
		launcher.maximumAimingAngle = 75;
		launcher.launchPosition = Make("LaunchPosition", go.transform).transform;
		launcher.launchPosition.localPosition = new Vector3(1, 1, 0);
		launcher.dragTransform = Make("Aim", go.transform).transform;
		launcher.cameraPanAnchor = Make("CameraAnchor", go.transform).transform;
		// Set in world space, not local: with the flick launcher at (-20, -2, 0) and the anchor at
		// (-6, 5, 0), the child ends 14 right and 7 up of its parent.
		launcher.cameraPanAnchor.position = cameraAnchor;
		launcher.guides = new List<Transform>();
		launcher.ammoStack = new List<GameObject>();
		launcher.enableWhenAmmoSelected = new List<GameObject> { Make("Selected", go.transform) };
		EventTrigger trigger = go.AddComponent<EventTrigger>();
		// Only the flick style gets the character animator, five guides, three stacked ammo marks
		// and the drag entries; the drop style answers to a single tap.
		if (style == AerialLauncher.ControlStyle.Flick)
		{
			launcher.characterAnimator = Make<Animator>("Character", go.transform);
			for (int i = 1; i <= 5; i++)
				launcher.guides.Add(Make("Guide" + i, go.transform).transform);
			for (int i = 1; i <= 3; i++)
				launcher.ammoStack.Add(Make("Stack" + i, go.transform));
			Trigger(trigger, EventTriggerType.BeginDrag, launcher.BeginDrag);
			Trigger(trigger, EventTriggerType.Drag, launcher.Drag);
			Trigger(trigger, EventTriggerType.EndDrag, launcher.EndDrag);
		}
		else
		{
			Trigger(trigger, EventTriggerType.PointerClick, launcher.Tap);
		}
		return launcher;
	}

	/// <summary>
	/// Each call appends a new Entry, so registering the same event twice makes the callback run
	/// twice.
	/// </summary>
	static void Trigger(EventTrigger trigger, EventTriggerType id, UnityAction<BaseEventData> call)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
		entry.callback.AddListener(call);
		trigger.triggers.Add(entry);
	}

	/// <summary>The attack's views in the UI scene (kept across loads): found through broadcasts; called from UI().</summary>
	public static void AttackViews(Transform views)
	{
		// The attack view holds a time label, a Retreat button, two ammo buttons and eight troop
		// buttons, all built hidden by AmmoButton.
		UIAttack attack = Make<UIAttack>("Attack", views);
		attack.gameObject.AddComponent<Animator>();
		attack.timeRemaining = Label("TimeRemaining", attack.transform);
		Button("Retreat", attack.transform, attack.Retreat);
		attack.ammoButtons = new List<UIAmmoButton>();
		attack.troopButtons = new List<UIAmmoButton>();
		for (int i = 1; i <= 2; i++)
			attack.ammoButtons.Add(AmmoButton("Ammo" + i, attack.transform));
		for (int i = 1; i <= 8; i++)
			attack.troopButtons.Add(AmmoButton("Troop" + i, attack.transform));

		UIAttackResults results = Make<UIAttackResults>("AttackResults", views);
		results.gameObject.AddComponent<Animator>();
		results.resultLabel = Label("Result", results.transform);
		results.descriptionLabel = Label("Description", results.transform);
		results.victoryLootDialog = Make("Loot", results.transform);
		results.coinCount = Label("Gold", results.victoryLootDialog.transform);
		results.manaCount = Label("Mana", results.victoryLootDialog.transform);
		// Both loot dialogs start inactive.
		results.victoryLootDialog.SetActive(false);
		results.victoryNoLootDialog = Make("NoLoot", results.transform);
		Localized("Text", results.victoryNoLootDialog.transform, "attack_results.no_loot");
		results.victoryNoLootDialog.SetActive(false);
		Button button = Button("Continue", results.transform, results.TutorialContinue);
		// The Continue button gets a second listener beside TutorialContinue, bound with the
		// argument "Main" for RequestGameViewByName.
		button.onClick.AddPersistentListener<string>(results.RequestGameViewByName, "Main");
	}

	static UIAmmoButton AmmoButton(string name, Transform parent)
	{
		UIAmmoButton button = Make<UIAmmoButton>(name, parent);
		button.gameObject.AddComponent<Animator>();
		button.gameObject.AddComponent<Image>();
		button.gameObject.AddComponent<Button>().onClick.AddListener(button.OnClick);
		button.label = Label("Label", button.transform);
		button.count = Label("Count", button.transform);
		// Each button is built inactive, so it is neither drawn nor clickable until something
		// turns it on.
		button.gameObject.SetActive(false);
		return button;
	}
}
