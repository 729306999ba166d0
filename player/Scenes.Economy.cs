// The start's part for rooms over time: the builder display with its flying icons, the daily reward popup and its manager. Art stays blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>In the Main view: free/total builders with one icon per builder; beside the views: the daily reward popup.</summary>
	public static void EconomyUI(Transform main, Transform views)
	{
		UIBuilderDisplay builders = Make<UIBuilderDisplay>("Builders", main);
		builders.label = Label("Count", builders.transform);
		builders.builderIconLayout = Make<GridLayoutGroup>("Icons", builders.transform);
		builders.builderIconLayout.cellSize = new Vector2(40f, 40f);
		builders.builderIconPrefab = Prefabs.Get("BuilderIcon", BuilderIcon);

		UIDailyReward reward = Make<UIDailyReward>("DailyReward", views);
		reward.gameObject.AddComponent<Animator>();
		Transform t = reward.transform;
		reward.consecutiveDaysLabel = Label("Days", t);
		reward.resourceLabels = new List<Text>();
		reward.resourceIcons = new List<Image>();
		for (int i = 1; i <= 3; i++)
		{
			Image icon = Make<Image>("Reward" + i, t);
			reward.resourceIcons.Add(icon);
			reward.resourceLabels.Add(Label("Amount", icon.transform));
		}
		reward.goldSprite = Resources.Load<Sprite>("UI/gold");
		reward.manaSprite = Resources.Load<Sprite>("UI/mana");
		reward.gemSprite = Resources.Load<Sprite>("UI/crystal");
		Button("OK", t, reward.OK);
	}

	/// <summary>The Main scene's daily reward check (it pays through the scene's ResourceManager).</summary>
	public static void EconomyScene()
	{
		Make<DailyRewardManager>("DailyRewardManager");
	}

	/// <summary>A builder icon that flies between a room and the display: "move" and "move_disappear" take movementFactor 0 to 1 and end with animationDone.</summary>
	private static void BuilderIcon(GameObject go)
	{
		go.AddComponent<Image>();
		Animation animation = go.AddComponent<Animation>();
		animation.playAutomatically = false;
		foreach (string name in new[] { "move", "move_disappear" })
		{
			const float length = 0.6f;
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.SetCurve("", typeof(WorldPosToUiTweener), "movementFactor", new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f / length), new Keyframe(length, 1f, 1f / length, 0f)));
			clip.SetCurve("", typeof(WorldPosToUiTweener), "animationDone", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length, 0f), new Keyframe(length, 1f)));
			animation.AddClip(clip, name);
		}
		go.AddComponent<WorldPosToUiTweener>();
	}
}
