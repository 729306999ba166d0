/*
 * Shows a prompt offering crystals for missing gold or mana. OnPromptCrystalUsage stores the
 * missing amount, its type and the callback, then shows the matching resource counter.
 * SpendCrystals passes these stored values to ResourceManager.UseCrystalsForResources.
 * OnHideCrystalPrompt passes the callback to CancelCrystals. Both then lower the animator's
 * "showing" flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIPromptyCrystalUse : GameViewBehaviour, ICrystalUseHandler {
	public GameObject coinObject;
	public GameObject manaObject;
	
	public Text coinCount;
	public Text manaCount;
	
	public Text crystalCountText;
	
	int resourceCount;
	ResourceManager.ResourceType resourceType;
	
	Action<bool> callback;
	
	public void SpendCrystals()
	{
		// Uses the amount and type stored by the latest OnPromptCrystalUsage call.
		ResourceManager.GetSingleton().UseCrystalsForResources(resourceCount, resourceType, callback);
		animator.SetBool("showing", false);
	}
	
	public void OnHideCrystalPrompt()
	{
		ResourceManager.GetSingleton().CancelCrystals(callback);
		animator.SetBool("showing", false);
	}
	
	public void OnPromptCrystalUsage(int crystalCount, int amountOfResourcesLacking, ResourceManager.ResourceType type, Action<bool> callback)
	{
		this.callback = callback;
		BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x,y) => x.OnTakeBlurSnapshot());
		animator.SetBool("showing", true);

		resourceCount = amountOfResourcesLacking;
		resourceType = type;

		crystalCountText.text = crystalCount.ToString();

		// Any type other than gold or mana leaves both counter objects as they were.
		if(type == ResourceManager.ResourceType.GOLD)
		{
			coinObject.SetActive(true);
			manaObject.SetActive(false);
			coinCount.text = amountOfResourcesLacking.ToString();
		}
		else if(type == ResourceManager.ResourceType.MANA)
		{
			coinObject.SetActive(false);
			manaObject.SetActive(true);
			manaCount.text = amountOfResourcesLacking.ToString();
		}
	}
}
