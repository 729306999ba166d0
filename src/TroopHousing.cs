/*
 * Houses trained troops in buildings whose capacity comes from their level. Every housing joins a
 * static list on Awake and leaves it on destroy. HasRoom and House scan that list in order with
 * the same test. As a result, House puts a troop in the first built, non-upgrading housing that
 * HasRoom would accept, and does nothing when none fits.
 */
using System.Collections.Generic;
using UnityEngine;
public class TroopHousing : BuildingFeature
{
    public int capacity;

    /// <summary>
    /// One entry per troop, so the same type may appear many times.
    /// </summary>
    public List<AerialLauncher.AmmoType> housedTroops = new List<AerialLauncher.AmmoType>();

    static List<TroopHousing> allHousings = new List<TroopHousing>();

    void Awake()
    {
        base.Awake();
        allHousings.Add(this);
    }

    void OnDestroy()
    {
        base.OnDestroy();
        allHousings.Remove(this);
    }

    void Start()
    {
        if(AttackInventory.GetSingleton() != null)
        {
            Dictionary<AerialLauncher.AmmoType, int> housedCount = new Dictionary<AerialLauncher.AmmoType,int>();

            foreach(AerialLauncher.AmmoType type in housedTroops)
            {
                if(!housedCount.ContainsKey(type))
                {
                    housedCount[type] = 0;
                }

                housedCount[type]++;
            }
        }
    }

	public override void Init ()
	{
        int level = GetBuilding().buildingLevel;
        BuildingConfigurations.SetHousingConfigs(this, level);
	}

    public int GetHousedCount()
    {
        // Occupied space is the sum of each troop's size at its current upgrade level, so two
        // troops of size 3 give 6.
        int ret = 0;
        foreach(AerialLauncher.AmmoType type in housedTroops)
        {
            Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(type, UpgradeManager.GetSingleton().GetTroopLevel(type));
            ret += config.size;
        }

        return ret;
    }

    public override bool OnClick ()
	{
        return false;
	}

    public override void AfterConstructed()
    {
        Init();
    }

    public override void StartConstruction()
    {
        Init();
    }

    public override void OnUpgradeFinished()
    {
        base.OnUpgradeFinished();
        Init();
    }

    bool DoHaveRoom(AerialLauncher.AmmoType type)
    {
        // The candidate's size is read at level 1, while housed troops use their current level.
        // With capacity 10 and 6 used, a size-4 troop fits exactly.
        return (GetHousedCount() + Configurations.GetSingleton().GetBaseTrainedConfigurations(type, 1).size <= capacity);
    }

    void HouseSoldier(AerialLauncher.AmmoType type)
    {
        housedTroops.Add(type);
    }

    public static bool HasRoom(AerialLauncher.AmmoType type)
    {
        foreach(TroopHousing housing in allHousings)
        {
            if(housing.isBuilt && !housing.isUpgrading && housing.DoHaveRoom(type))
            {
                return true;
            }
        }

        return false;
    }

    public static void House(AerialLauncher.AmmoType type)
    {
        foreach(TroopHousing housing in allHousings)
        {
            if(housing.isBuilt && !housing.isUpgrading && housing.DoHaveRoom(type))
            {
                housing.HouseSoldier(type);
                return;
            }
        }
    }
}
