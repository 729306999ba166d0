/*
 * Keeps a pool of effect instances for each EffectType and spawns effects for ISpawnEffectHandler
 * broadcasts. Start creates prewarm copies of each prefab under this object and keeps it alive
 * across scene loads. After an optional delay, SpawnEffect reuses the first instance not in use,
 * or grows the pool by one. Instances free themselves by clearing inUse when their own timer runs
 * out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectManager : GameViewBehaviour, ISpawnEffectHandler
{
    [Serializable]
    public class EffectPrefab
    {
        public EffectType effectType;
        public GameObject prefab;
        public int prewarm = 5;
        public List<EffectInstance> instances = new List<EffectInstance>();
    }

    public enum EffectType
    {
        BuildingRubble,
        SoldierDeath,
        BackdropDestroy,
        DefensiveRoomDestroy,
        ManaLooted,
        GoldLooted,
        RoomExploded,
        TroopSpawned,
        RoomDestroyed,
        FireballExplosion
    }

    public List<EffectPrefab> effectPrefabs;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        foreach (var effectPrefab in effectPrefabs)
        {
            // Replaces any list set in the inspector, so the pool holds only the objects created
            // here.
            effectPrefab.instances = new List<EffectInstance>();
            for (var i = 0; i < effectPrefab.prewarm; i++)
            {
                var instanceObj = Instantiate(effectPrefab.prefab, Vector3.zero, Quaternion.identity) as GameObject;
                instanceObj.transform.SetParent(transform);
                instanceObj.transform.localScale = Vector3.one;
                // Each prefab needs an EffectInstance component, since its inUse flag drives
                // reuse.
                var instance = instanceObj.GetComponent<EffectInstance>();
                effectPrefab.instances.Add(instance);
            }
        }
    }

    public void SpawnEffect(EffectType effectType, Vector3 worldPosition, float size = 1.0f, float delay = 0.0f)
    {
        var prefab = GetPrefab(effectType);
        // A missing type has already logged an error in GetPrefab, and nothing spawns.
        if (prefab == null) return;

        DelayThenDo(delay, () =>
        {
            bool spawned = false;
            for (var i = 0; i < prefab.instances.Count && !spawned; i++)
            {
                if (!prefab.instances[i].inUse)
                {
                    prefab.instances[i].Spawn(worldPosition, size);
                    spawned = true;
                }
            }

            // With every instance busy, the pool grows by one for good, so later bursts of the
            // same size reuse it.
            if (!spawned)
            {
                var instanceObj = Instantiate(prefab.prefab, Vector3.zero, Quaternion.identity) as GameObject;
                instanceObj.transform.SetParent(transform);
                instanceObj.transform.localScale = Vector3.one;
                var instance = instanceObj.GetComponent<EffectInstance>();
                prefab.instances.Add(instance);
                instance.Spawn(worldPosition, size);
            }
        });
    }

    private EffectPrefab GetPrefab(EffectType type)
    {
        foreach (var effectPrefab in effectPrefabs)
        {
            // The first entry with a matching type wins, and later duplicates are never reached.
            if (effectPrefab.effectType == type)
            {
                return effectPrefab;
            }
        }
        Debug.LogError("no effect prefab found! " + type.ToString());
        return null;
    }
}
