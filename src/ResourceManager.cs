using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's gold, mana and crystals. Amounts live in StaticGameUtility so they survive scene
/// loads and follow the sketch; caps are the summed capacity of the built storages in the scene.
/// </summary>
public class ResourceManager : GameViewBehaviour
{
	public enum ResourceType
	{
		GOLD,
		MANA,
		CRYSTAL,
		COINS
	}

	public const int resourcesPerCrystal = 10;
	public const int secondsPerCrystal = 60;

	private static ResourceManager singleton;

	private Dictionary<ResourceType, int> caps = new Dictionary<ResourceType, int>();

	/// <summary>
	/// Only the player's own castle scenes carry one, so this is null elsewhere.
	/// </summary>
	public static ResourceManager GetSingleton()
	{
		if (!singleton)
		{
			singleton = FindObjectOfType<ResourceManager>();
		}
		return singleton;
	}

	protected override void Awake()
	{
		base.Awake();
		singleton = this;
	}

	/// <summary>
	/// Called once the castle is restored.
	/// </summary>
	public void Init()
	{
		CalculateResourcesCaps();
	}

	public int GetAmount(ResourceType type)
	{
		return StaticGameUtility.GetResource(type);
	}

	/// <summary>
	/// Crystals have no storage and are never capped.
	/// </summary>
	public int GetResourceCap(ResourceType type)
	{
		if (type == ResourceType.CRYSTAL)
		{
			return int.MaxValue;
		}
		return caps.ContainsKey(type) ? caps[type] : 0;
	}

	/// <summary>
	/// Every listener then gets the current amounts against the new caps.
	/// </summary>
	public void CalculateResourcesCaps()
	{
		caps.Clear();
		foreach (ResourceStorage storage in FindObjectsOfType<ResourceStorage>())
		{
			if (!storage.isBuilt)
			{
				continue;
			}
			caps[storage.resourceType] = GetResourceCap(storage.resourceType) + storage.capacity;
		}
		foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
		{
			Broadcast(type, GetAmount(type));
		}
	}

	/// <summary>
	/// With capToStorage the amount stops at the cap (never lowering what is already held).
	/// </summary>
	public void AddToResource(ResourceType type, long amount, bool capToStorage)
	{
		long newAmount = GetAmount(type) + amount;
		if (capToStorage)
		{
			newAmount = Math.Min(newAmount, Math.Max(GetResourceCap(type), GetAmount(type)));
		}
		SetAmount(type, (int)Math.Max(0, Math.Min(int.MaxValue, newAmount)));
	}

	/// <summary>
	/// Pays at once when there is enough. When short of gold or mana the crystal prompt is shown and
	/// the callback runs when the player answers it; short of crystals it fails at once.
	/// </summary>
	public void AsyncTryConsumeResource(ResourceType type, int amount, Action<bool> callback)
	{
		int current = GetAmount(type);
		if (current >= amount)
		{
			SetAmount(type, current - amount);
			callback(true);
			return;
		}

		BroadcastToAllGameObjectsWithInterface<IInsufficientResourceHandler>((x, y) => x.OnInsufficientResource(ToViewResource(type), current, amount));
		if (type == ResourceType.CRYSTAL || GetAllInterfaces(typeof(ICrystalUseHandler)).Count == 0)
		{
			callback(false);
			return;
		}

		int lacking = amount - current;
		// The prompt hands this back to UseCrystalsForResources or CancelCrystals; once the
		// crystals bought the missing part the whole amount is paid.
		Action<bool> afterPrompt = successful =>
		{
			if (successful)
			{
				SetAmount(type, GetAmount(type) - amount);
			}
			callback(successful);
		};
		BroadcastToAllGameObjectsWithInterface<ICrystalUseHandler>((x, y) => x.OnPromptCrystalUsage(GetCrystalCostForResources(lacking), lacking, type, afterPrompt));
	}

	public static int GetCrystalCostForTime(double seconds)
	{
		return seconds <= 0 ? 0 : Mathf.CeilToInt((float)(seconds / secondsPerCrystal));
	}

	public static int GetCrystalCostForResources(int amount)
	{
		return amount <= 0 ? 0 : Mathf.CeilToInt(amount / (float)resourcesPerCrystal);
	}

	public void UseCrystalsForTime(double seconds, Action<bool> callback)
	{
		callback(SpendCrystals(GetCrystalCostForTime(seconds)));
	}

	/// <summary>
	/// Buys the lacking amount with crystals; the bought resource is added beyond the cap so the
	/// purchase it was bought for can be paid.
	/// </summary>
	public void UseCrystalsForResources(int lacking, ResourceType type, Action<bool> callback)
	{
		bool successful = SpendCrystals(GetCrystalCostForResources(lacking));
		if (successful)
		{
			AddToResource(type, lacking, false);
		}
		callback(successful);
	}

	public void CancelCrystals(Action<bool> callback)
	{
		callback(false);
	}

	private bool SpendCrystals(int cost)
	{
		int crystals = GetAmount(ResourceType.CRYSTAL);
		if (crystals < cost)
		{
			BroadcastToAllGameObjectsWithInterface<IInsufficientResourceHandler>((x, y) => x.OnInsufficientResource(GameViewData.Resource.Crystal, crystals, cost));
			return false;
		}
		SetAmount(ResourceType.CRYSTAL, crystals - cost);
		return true;
	}

	private void SetAmount(ResourceType type, int amount)
	{
		int old = GetAmount(type);
		StaticGameUtility.SetResource(type, amount);
		Broadcast(type, old);
	}

	/// <summary>
	/// Sent the way the HUD listens: the amount with 0 and the cap as its range, and for gold and
	/// mana the cap itself.
	/// </summary>
	private void Broadcast(ResourceType type, int oldValue)
	{
		GameViewData.Resource resource = ToViewResource(type);
		int amount = GetAmount(type);
		int cap = GetResourceCap(type);
		BroadcastToAllGameObjectsWithInterface<IResourceChangedHandler>((x, y) =>
		{
			if (x.AmIInterestedIn(resource))
			{
				x.OnResourceChanged(resource, oldValue, amount, 0, cap);
			}
		});
		if (type == ResourceType.GOLD || type == ResourceType.MANA)
		{
			GameViewData.Resource capResource = type == ResourceType.GOLD ? GameViewData.Resource.GoldCap : GameViewData.Resource.ManaCap;
			BroadcastToAllGameObjectsWithInterface<IResourceChangedHandler>((x, y) =>
			{
				if (x.AmIInterestedIn(capResource))
				{
					x.OnResourceChanged(capResource, cap, cap, 0, cap);
				}
			});
		}
	}

	private static GameViewData.Resource ToViewResource(ResourceType type)
	{
		switch (type)
		{
			case ResourceType.GOLD: return GameViewData.Resource.Gold;
			case ResourceType.MANA: return GameViewData.Resource.Mana;
			case ResourceType.CRYSTAL: return GameViewData.Resource.Crystal;
			default: return GameViewData.Resource.Coin;
		}
	}
}
