// The start's Replay scene (an attack on the player's castle played back from its record) and the battle log and replay views of the UI scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The camera, the ground and the record manager in REPLAY mode: it rebuilds the castle and the attack from the record.</summary>
	private static void Replay()
	{
		CastleCamera();
		Make<GUIViewController>("GUIViewController").currentViewMode = GUIViewController.ViewMode.REPLAY;
		Make<TogglePhysics>("TogglePhysics");
		Ground();
		GameObject manager = Make("AttackRecordManager");
		AttackInventory inventory = manager.AddComponent<AttackInventory>();
		inventory.ammoConfigs = new List<AttackInventory.AmmoConfig>();
		foreach (AerialLauncher.AmmoType type in System.Enum.GetValues(typeof(AerialLauncher.AmmoType)))
			inventory.ammoConfigs.Add(new AttackInventory.AmmoConfig { type = type, ammoPrefab = AttackPrefabs.Ammo(type) });
		Prefabs.CastleTemplates(manager.transform);
		manager.AddComponent<AttackRecordManager>().recorderMode = AttackRecordManager.Mode.REPLAY;
	}

	/// <summary>The battle log list (rows made from a row prefab) and the replay view, in the UI scene; called from UI().</summary>
	public static void ReplayViews(Transform views)
	{
		UIBattleLogList log = Make<UIBattleLogList>("BattleLogList", views);
		log.gameObject.AddComponent<Animator>();
		log.list = Make<GridLayoutGroup>("List", log.transform).GetComponent<RectTransform>();
		log.battlelogRowPrefab = Prefabs.Get("BattleLogRow", BattleLogRow);
		Button("Close", log.transform, log.OnBattleLogHide);

		UIReplay replay = Make<UIReplay>("Replay", views);
		replay.gameObject.AddComponent<Animator>();
		Transform t = replay.transform;
		replay.speedUpFactor = Label("Label", Button("Speed", t, replay.ToogleReplaySpeed).transform);
		replay.stolenGold = Label("Gold", t);
		replay.stolenMana = Label("Mana", t);
		replay.signVictory = Make<Image>("Victory", t);
		replay.signLost = Make<Image>("Lost", t);
		Button("Close", t, replay.OnCloseReplay);
	}

	/// <summary>A battle log row: attacker, loot, time ago, outcome signs, the new mark and the Watch button.</summary>
	private static void BattleLogRow(GameObject go)
	{
		Transform t = go.transform;
		UIBattleLogRow row = go.AddComponent<UIBattleLogRow>();
		row.attackerName = Label("Attacker", t);
		row.stolenGold = Label("Gold", t);
		row.stolenMana = Label("Mana", t);
		row.attackHappenedAgo = Label("Ago", t);
		row.signVictory = Make<Image>("Victory", t);
		row.signLost = Make<Image>("Lost", t);
		row.notification = Make("New", t);
		Button watch = Button("Watch", t, null);
		watch.onClick.AddPersistentListener(row.Watch);
		row.watchButton = watch.gameObject;
	}
}
