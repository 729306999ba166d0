using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Generator room: gathers resourcesPerHour since gatheredTimestamp, up to its capacity, and pays
/// them into the resource manager when tapped.
/// </summary>
public class ResourceGenerator : BuildingFeature
{
	public ResourceManager.ResourceType resourceType;

	[System.NonSerialized]
	public int resourcesPerHour;
	[System.NonSerialized]
	public int capacity;

	[HideInInspector]
	public double gatheredTimestamp;

	private bool tutorialTapped;

	private List<Action<ResourceManager.ResourceType, int>> collectListeners = new List<Action<ResourceManager.ResourceType, int>>();

	public override void Init()
	{
		BuildingConfigurations.SetGeneratorConfigs(this, GetBuilding().buildingLevel);
	}

	public override void StartConstruction()
	{
		Init();
	}

	/// <summary>
	/// Gathering starts when the room is first built; a saved timestamp replaces this on restore.
	/// </summary>
	public override void AfterConstructed()
	{
		Init();
		if (gatheredTimestamp == 0)
		{
			gatheredTimestamp = Helper.GetDebuggedTimestamp();
		}
	}

	public override void OnUpgradeFinished()
	{
		base.OnUpgradeFinished();
		Init();
	}

	public int GetGatheredAmount()
	{
		if (!isBuilt || gatheredTimestamp == 0)
		{
			return 0;
		}
		double hours = (Helper.GetDebuggedTimestamp() - gatheredTimestamp) / 3600.0;
		return Mathf.Clamp((int)(hours * resourcesPerHour), 0, capacity);
	}

	public bool CanCollect()
	{
		return GetGatheredAmount() > 0;
	}

	/// <summary>
	/// Collects what the storages have room for; the rest stays gathered. False when nothing was
	/// collected, so the tap falls through to the inspect window.
	/// </summary>
	public override bool OnClick()
	{
		// The tutorial's gold step asks for one tap on the gold generator, gold gathered or not.
		if (TutorialManager.tutorialState == TutorialManager.TutorialState.GoldGeneratorIntroduction && resourceType == ResourceManager.ResourceType.GOLD && !tutorialTapped)
		{
			tutorialTapped = true;
			BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
		}
		ResourceManager resourceManager = ResourceManager.GetSingleton();
		if (resourceManager == null || !CanCollect())
		{
			return false;
		}
		int room = resourceManager.GetResourceCap(resourceType) - resourceManager.GetAmount(resourceType);
		int amount = Mathf.Min(GetGatheredAmount(), room);
		if (amount <= 0)
		{
			return false;
		}

		double secondsPerUnit = 3600.0 / resourcesPerHour;
		gatheredTimestamp = Math.Max(gatheredTimestamp, Helper.GetDebuggedTimestamp() - capacity * secondsPerUnit) + amount * secondsPerUnit;
		resourceManager.AddToResource(resourceType, amount, true);

		foreach (Action<ResourceManager.ResourceType, int> listener in collectListeners.ToArray())
		{
			listener(resourceType, amount);
		}
		SaveGameStateManager.GetSingleton().OnEconomyChanged();
		return true;
	}

	public void RegisterResourceCollectListener(Action<ResourceManager.ResourceType, int> listener)
	{
		collectListeners.Add(listener);
	}

	public void RemoveResourceCollectListener(Action<ResourceManager.ResourceType, int> listener)
	{
		collectListeners.Remove(listener);
	}
}
