/*
 * Spawns an effect at a world position, with size 1 and no delay by default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ISpawnEffectHandler : IEventSystemHandler
{
	void SpawnEffect(EffectManager.EffectType effectType, Vector3 worldPosition, float size = 1.0f, float delay = 0.0f);
}
