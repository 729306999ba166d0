/*
 * Gives troop upgrade levels from a list of upgrade records, found through a lazily located scene
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpgradeManager : MonoBehaviour
{
    static UpgradeManager singleton;

    [HideInInspector]
    public List<TroopUpgradeModel> troopUpgrades = new List<TroopUpgradeModel>();

    public static UpgradeManager GetSingleton()
    {
        if (singleton == null)
        {
            singleton = FindObjectOfType<UpgradeManager>();
        }
        return singleton;
    }

    public int GetTroopLevel(AerialLauncher.AmmoType soldierType)
    {
        foreach(TroopUpgradeModel upgrade in troopUpgrades)
        {
            if(upgrade.type == soldierType)
            {
                return upgrade.level;
            }
        }
        // Types without a record count as level 1, and among duplicate records the first one wins.
        return 1;
    }
}
