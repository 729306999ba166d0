// The target scenes (SelectTarget with the PvE map and the PvP panel, FindOpponent) and the find-opponent view of the UI scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	/// <summary>
	/// UIFindOpponent hears OnGameViewShown as the view changes, before its scene loads, so it lives in the kept UI scene.
	/// </summary>
	private static void FindOpponentView(Transform views)
	{
		Make<UIFindOpponent>("FindOpponent", views);
	}

	/// <summary>
	/// A level button per configured level, close enough to the camera (under 6 units) for its markers to show;
	/// the PvP panel pays NextCastle out of this scene's ResourceManager.
	/// </summary>
	private static void SelectTarget()
	{
		MainCamera(new Vector3(0, 0, -5), 5);
		Make<GUIViewController>("GUIViewController").currentViewMode = GUIViewController.ViewMode.SELECT_TARGET;
		Make<ResourceManager>("ResourceManager");

		Transform levels = Make("Levels").transform;
		int count = Configurations.GetSingleton().GetLevelConfigs().Count;
		for (int i = 0; i < count; i++)
			LevelButton(levels, i, new Vector3((i - (count - 1) * 0.5f) * 2.5f, 0, 0));

		GameObject canvas = Make("Canvas");
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<CanvasScaler>();
		GameObject panel = Make("SelectTarget", canvas.transform);
		panel.AddComponent<Animator>();
		UISelectTarget select = panel.AddComponent<UISelectTarget>();
		select.playerName = Label("PlayerName", panel.transform);
		select.playerLevel = Label("PlayerLevel", panel.transform);
		select.availableGold = Label("Gold", panel.transform);
		select.availableMana = Label("Mana", panel.transform);
		Button("Attack", panel.transform, select.SelectPVPTarget);
		select.nextCastlePrice = Label("Price", Button("NextCastle", panel.transform, select.NextCastle).transform);
		Button("Back", panel.transform, () => select.RequestGameViewByName("Main"));
	}

	/// <summary>The tap target sits in the playable markers, so a locked level cannot be picked.</summary>
	private static void LevelButton(Transform parent, int index, Vector3 position)
	{
		GameObject go = Make("Level" + (index + 1), parent);
		go.transform.position = position;
		UILevelButton button = go.AddComponent<UILevelButton>();
		button.levelIndex = index;
		button.levelNumber = Make<TextMesh>("Number", go.transform);
		button.stars = new List<GameObject>();
		for (int i = 1; i <= 3; i++)
			button.stars.Add(Make("Star" + i, go.transform));
		GameObject play = Make("Play", go.transform);
		play.AddComponent<BoxCollider2D>();
		EventTrigger.Entry click = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
		click.callback.AddListener(data => button.OnClick());
		play.AddComponent<EventTrigger>().triggers.Add(click);
		button.playable = new List<GameObject> { play };
		button.notCompleted = new List<GameObject> { Make("NotCompleted", go.transform) };
		button.completed = new List<GameObject> { Make("Completed", go.transform) };
		button.lootGold = Make("LootGold", go.transform);
		button.lootMana = Make("LootMana", go.transform);
		button.lootGems = Make("LootGems", go.transform);
	}

	/// <summary>The search runs in the UI scene's UIFindOpponent; this scene only holds the view mode.</summary>
	private static void FindOpponent()
	{
		MainCamera(new Vector3(0, 5, -10), 10);
		Make<GUIViewController>("GUIViewController").currentViewMode = GUIViewController.ViewMode.FIND_OPPONENT;
	}
}
