/*
 * Shows and hides a prompt about using crystals for a resource shortfall; the prompt gets a bool
 * callback.
 */
using System;
using UnityEngine.EventSystems;

public interface ICrystalUseHandler : IEventSystemHandler
{
	void OnPromptCrystalUsage(int crystalCount, int amountOfResourcesLacking, ResourceManager.ResourceType type, Action<bool> callback);
	void OnHideCrystalPrompt();
}
