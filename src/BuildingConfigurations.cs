/*
 * Copies per-level values from the Configurations singleton onto a building's components, with one
 * method per component kind. SetConfigs fills the shared BuildingPiece fields and Rigidbody2D
 * mass. It also reads the entry for level + 1 so the piece knows its upgrade cost and time. The
 * other Set*Configs methods find the entry through the BuildingPiece on the component's own
 * GameObject. Nothing is cached here, so each call reads the singleton afresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingConfigurations {

    public static void SetConfigs(BuildingPiece build, int level)
    {
        var config = Configurations.GetSingleton().GetBuildingConfigurations(build.type, level);
        build.costResource = config.costResource;
        build.buildingCost = config.buildingCost;
        build.buildingTime = config.buildingTime.ToInt();
        // A new list on each call keeps tags from a previous level from piling up when the same
        // piece is configured again.
        build.targetTags = new List<Target.TargetTag>();
        build.targetTags.AddRange(config.targetTagsArray);
        // Both health fields start at the level's hit points.
        build.forceToEndure = config.hitPoints;
        build.roomContentHealth = config.hitPoints;

        var rigidbody2D = build.GetComponent<Rigidbody2D>();
        // Mass is set only when a Rigidbody2D is attached; pieces without one are skipped.
        if (rigidbody2D != null)
        {
            rigidbody2D.mass = config.mass;
        }
        // With a maximum of 3, level 2 reads level 3's cost and time, while level 3 skips this and
        // leaves upgradeCost and upgradeTime as they were.
        if (level < MaxLevel(build)) {
            var upgradeConfiguration = Configurations.GetSingleton().GetBuildingConfigurations(build.type, level + 1);
            build.upgradeCost = upgradeConfiguration.buildingCost;
            build.upgradeTime = upgradeConfiguration.buildingTime.ToInt();
        }


    }

    public static int MaxLevel(BuildingPiece build)
    {
        return Configurations.GetSingleton().MaxLevel(build.type);
    }
    public static int MaxLevel(BuildingPiece.BuildingType type)
    {
        return Configurations.GetSingleton().MaxLevel(type);
    }
    public static void SetDefensiveConfigs(ShootingDefense tower, int level)
    {
        // The tower needs a BuildingPiece on the same GameObject; its type and the level select
        // the entry.
        var config = Configurations.GetSingleton().GetDefensiveTowerConfigurations(tower.GetComponent<BuildingPiece>().type, level);
        tower.reloadTime = config.reloadTime;
        tower.minRange = config.minRange;
        tower.maxRange = config.maxRange;
        tower.damage = config.damage;
        tower.splashRadius = config.splashRadius;
        tower.supportInDirect = config.supportInDirect;
        tower.supportDirect = config.supportDirect;
        tower.explosiveForce = config.explosiveForce;
        tower.preferredTarget = config.preferredTargetsArray;
    }

    public static void SetGeneratorConfigs(ResourceGenerator gen, int level)
    {
        var config = Configurations.GetSingleton().GetGeneratorConfigurations(gen.GetComponent<BuildingPiece>().type, level);
        gen.resourcesPerHour = config.incomePerHour;
        gen.capacity = config.capacity;
    }

    public static void SetHousingConfigs(TroopHousing housing, int level)
    {
        var config = Configurations.GetSingleton().GetHousingConfigurations(housing.GetComponent<BuildingPiece>().type, level);
        housing.capacity = config.capacity;
    }

    public static void SetStorageConfigs(ResourceStorage storage, int level)
    {
        var config = Configurations.GetSingleton().GetStorageConfigurations(storage.GetComponent<BuildingPiece>().type, level);
        storage.capacity = config.capacity;
    }

    public static void SetTrainingConfigs(TroopTrainer trainer, int level)
    {
        var config = Configurations.GetSingleton().GetTrainingConfigurations(trainer.GetComponent<BuildingPiece>().type, level);
        trainer.capacity = config.capacity;
        trainer.allowedUnits = config.allowedUnitsArray;
    }

    public static void SetBuilderConfigs(Builder builder, int level)
    {
        var config = Configurations.GetSingleton().GetBuilderConfigurations(builder.GetComponent<BuildingPiece>().type, level);
        builder.builders = config.builders;
    }
}
