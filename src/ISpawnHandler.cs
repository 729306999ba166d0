/*
 * Told of a spawned GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ISpawnHandler : IEventSystemHandler
{
	void OnSpawn(GameObject go);
}
