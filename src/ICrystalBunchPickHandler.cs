/*
 * Told when a crystal bunch is picked up, with its Transform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ICrystalBunchPickHandler : IEventSystemHandler
{
	void OnCrystalBunchPickUp(Transform tr);
}
