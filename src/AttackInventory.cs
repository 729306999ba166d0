/*
 * Keeps per-type ammo counts as a granted amount (caps) and a used amount (spent), with the
 * remainder being caps minus spent. Most lookups create missing entries as zeros first. Capacity
 * comes from SetTroopHousings, which adds one per housing of that type, or from AddToInventory.
 * Spend uses one unit and removes one matching housing. Callers reach the single instance through
 * GetSingleton, which finds it in the scene once and caches it. With GameEditorSettings.IS_EDITOR
 * set, CanSpawn always succeeds and every type is listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackInventory : GameViewBehaviour
{
    /// <summary>
    /// Inspector-edited settings per type; useLauncher decides which launcher control style accepts
    /// the type.
    /// </summary>
    [Serializable]
    public class AmmoConfig {
        public GameObject ammoPrefab;
        public int capacity;
        public AerialLauncher.AmmoType type;
        public bool useLauncher;
    }

    private static AttackInventory singleton
        ;
    public List<AmmoConfig> ammoConfigs;

    Dictionary<AerialLauncher.AmmoType, int> soldierLevels = new Dictionary<AerialLauncher.AmmoType, int>();
    Dictionary<AerialLauncher.AmmoType, int> caps = new Dictionary<AerialLauncher.AmmoType, int>();
    Dictionary<AerialLauncher.AmmoType, int> spent = new Dictionary<AerialLauncher.AmmoType, int>();

    public List<TroopHousingModel> troopHousings = new List<TroopHousingModel>();

    /// <summary>
    /// The first call searches the scene, and later calls reuse the cached instance.
    /// </summary>
    public static AttackInventory GetSingleton()
    {
        if (singleton == null)
        {
            singleton = FindObjectOfType<AttackInventory>();
        }

        return singleton;
    }

    /// <summary>
    /// Linear scan where the first matching entry wins; when nothing matches, it logs an error and
    /// returns null.
    /// </summary>
    public AmmoConfig GetAmmoConfig(AerialLauncher.AmmoType ammoType)
    {
        foreach (AmmoConfig config in ammoConfigs)
        {
            if (config.type == ammoType)
            {
                return config;
            }
        }

        Debug.LogError("No ammo config! " + ammoType);

        return null;
    }

    public int GetTotalAmmoCount()
    {
        int count = 0;

        // Sums the remainder for every granted type. With WARRIOR 5/2 spent and YETI 3/3 spent,
        // the total is 3. Every caps key also needs a spent key, which the code that adds caps
        // entries creates together.
        foreach (var kvp in caps)
        {
            count += kvp.Value - spent[kvp.Key];
        }

        return count;
    }

    public List<AerialLauncher.AmmoType> GetAllAvailableAmmoTypes()
    {
        List<AerialLauncher.AmmoType> result = new List<AerialLauncher.AmmoType>();

        // Fixed display order with the dragons first; only types with positive capacity pass the
        // filter below.
        List<AerialLauncher.AmmoType> allAmmo = new List<AerialLauncher.AmmoType>()
        {
            AerialLauncher.AmmoType.WHELP,
            AerialLauncher.AmmoType.FIRE_DRAGON,
            AerialLauncher.AmmoType.ICE_DRAGON,
            AerialLauncher.AmmoType.BOLT_DRAGON,
            AerialLauncher.AmmoType.AMMO_STONE,
            AerialLauncher.AmmoType.AMMO_FIRE_BALL,
            AerialLauncher.AmmoType.WARRIOR,
            AerialLauncher.AmmoType.WIZARD,
            AerialLauncher.AmmoType.YETI,
            AerialLauncher.AmmoType.DRAGON
        };

        foreach (var ammoType in allAmmo)
        {
            // The editor lists every type in this list whatever the capacity.
            if (GameEditorSettings.IS_EDITOR || caps.ContainsKey(ammoType) && caps[ammoType] > 0)
            {
                result.Add(ammoType);
            }
        }

        return result;
    }


    public int GetCurrentCount(AerialLauncher.AmmoType ammoType)
    {
        // Creates zero entries first, so an unknown type reports 0 instead of throwing.
        AssureDictionarys(ammoType);

        return caps[ammoType] - spent[ammoType];
    }

    public void SetTroopHousings(List<TroopHousingModel> loadedHousings)
    {
        troopHousings = loadedHousings;

        // Counts housings per enum value. Three warrior housings start one coroutine that adds 3
        // to caps[WARRIOR].
        foreach(AerialLauncher.AmmoType type in Enum.GetValues(typeof(AerialLauncher.AmmoType)))
        {
            int count = 0;

            foreach(var housing in troopHousings)
            {
                if(housing.type == type)
                {
                    count++;
                }
            }

            if(count > 0)
            {
                StartCoroutine(EnableSpawnSoldier(type, count));
            }
        }
    }

    private IEnumerator EnableSpawnSoldier(AerialLauncher.AmmoType type, int count)
    {
        AssureDictionarys(type);

		// This runs before the first yield, so it happens during the StartCoroutine call itself.
		caps[type] += count;

        yield return new WaitForEndOfFrame();
    }

    public bool Spend(AerialLauncher.AmmoType type)
    {
		Debug.Log("Spent!" + type);

        if (CanSpawn(type))
        {
            // Uses one unit, then removes the first housing of that type; the break is required
            // because changing the list while the foreach continues would throw.
            spent[type]++;

            foreach(var housing in troopHousings)
            {
                if(housing.type == type)
                {
                    troopHousings.Remove(housing);
                    break;
                }
            }

            return true;
        }

        return false;
    }

    void AssureDictionarys(AerialLauncher.AmmoType type)
    {
        if (!spent.ContainsKey(type))
        {
            spent[type] = 0;
        }
        if (!caps.ContainsKey(type))
        {
            caps[type] = 0;
        }
    }

    public bool CanSpawn(AerialLauncher.AmmoType type)
    {
        AssureDictionarys(type);

        // In the editor, spawning is always allowed whatever the counts.
        if (GameEditorSettings.IS_EDITOR)
        {
            return true;
        }

        return spent[type] < caps[type];
    }

    public bool IsDepleted()
    {
        // True only when every known type has used all of its capacity; an empty inventory also
        // counts as depleted.
        foreach (var type in caps.Keys)
        {
            if (caps[type] != spent[type])
            {
                return false;
            }
        }

        return true;
    }

    public void AddToInventory(AerialLauncher.AmmoType ammo, int count)
    {
        if (!caps.ContainsKey(ammo))
        {
            caps.Add(ammo, 0);

            spent.Add(ammo, 0);
        }

        caps[ammo] += count;

		Debug.Log("ADDING STUFF " + ammo);

        // Lets tutorial listeners refresh after each addition.
        BroadcastToAllGameObjectsWithInterface<ITutorialRefreshAttackInventoryHandler>((x,y) => x.OnTutorialRefreshAttackInventory());
    }
}
