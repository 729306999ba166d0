/*
 * Debug panel that exists only while the static showDebug flag is set. It restores a saved time
 * offset, then offers button handlers to add resources, warp time, reset the castle or tutorial,
 * test the player's own castle, step the import level number, and import or export save state. The
 * buttons' root is shown or hidden from a static flag shared by all instances, and Update keeps
 * the level label in step with the shared level number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugFeatures : MonoBehaviour
{
	private static bool showDebug;
	/// <summary>
	/// Static, so the toggled visibility carries over to any later instance in the same run.
	/// </summary>
	private static bool DebugFeaturesEnabled;
	public GameObject buttonsRoot;

	public Text currentLevelLabel;

	public DebugFeatures()
	{
	}

	static DebugFeatures()
	{
	}

	private void Awake()
	{
		// Destroying here also skips restoring the saved offset, so Helper.debugJumpedTime keeps
		// its current value.
		if (!showDebug)
		{
			Destroy(gameObject);
			return;
		}
		Helper.debugJumpedTime = PlayerPrefs.GetFloat("jumpedTime");
		this.SetButtons();
	}

	private void SetButtons()
	{
		this.buttonsRoot.SetActive(DebugFeaturesEnabled);
	}

	public void ToggleDebugFeatures()
	{
		DebugFeaturesEnabled = !DebugFeaturesEnabled;
		this.SetButtons();
	}

	public void ResetCastle()
	{
		ConstructionSingleton.GetSingleton().Reset();
	}

	public void ResetTutorialAndCastle()
	{
		TutorialManager.ResetTutorialProgress();
		this.ResetCastle();
	}

	public void TestYourCastle()
	{
		GUIViewController.GetSingleton().ToAttack();
		PlayerPrefs.SetString("opponent_data", PlayerPrefs.GetString("construction_data"));
	}

	public void AddGold()
	{
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.GOLD, 1073741823L, false);
	}

	public void AddMana()
	{
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.MANA, 1073741823L, false);
	}

	public void AddCrystal()
	{
		ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.CRYSTAL, 100L, false);
	}

	public void WarpTime()
	{
		// Each press adds one hour, which Helper.GetDebuggedTimestamp adds to the clock; saving it
		// lets Awake restore it on the next run.
		Helper.debugJumpedTime += 3600;
		PlayerPrefs.SetFloat("jumpedTime", (float)Helper.debugJumpedTime);
	}

	public void NextLevel()
	{
		// Wraps around: with totalLevels 5, pressing at 5 gives 1, and PrevLevel wraps 1 back to
		// 5.
		if (SaveGameStateManager.importLvlNumber >= SaveGameStateManager.totalLevels)
		{
			SaveGameStateManager.importLvlNumber = 1;
		}
		else
		{
			SaveGameStateManager.importLvlNumber++;
		}
	}

	public void PrevLevel()
	{
		if (SaveGameStateManager.importLvlNumber <= 1)
		{
			SaveGameStateManager.importLvlNumber = SaveGameStateManager.totalLevels;
		}
		else
		{
			SaveGameStateManager.importLvlNumber--;
		}
	}

	public void Import()
	{
		SaveGameStateManager.GetSingleton().Import();
	}

	public void Export()
	{
		SaveGameStateManager.GetSingleton().Export();
	}

	private void Update()
	{
		if (this.currentLevelLabel != null)
		{
			this.currentLevelLabel.text = string.Concat("current level: ", SaveGameStateManager.importLvlNumber);
		}
	}
}
