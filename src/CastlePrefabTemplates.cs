/*
 * Holds prefab and material references assigned in the inspector, and maps building types and
 * construction piece types to their prefabs. Both lookups are plain switches over the enums. Any
 * value without a case throws a UnityException, so a new type needs both a field and a case here
 * before it can be requested.
 */
using UnityEngine;

public class CastlePrefabTemplates : GameViewBehaviour {

    public GameObject woodPieceTemplate;
    public GameObject stonePieceTemplate;
    /// <summary>
    /// Neither lookup method returns this prefab or the connection point template.
    /// </summary>
    public GameObject groundLevelFloorPiecePrefab;
    public GameObject connectionPointTemplate;

    public GameObject throneRoomTemplate;
    public GameObject sleepingQuartersTemplate;
    public GameObject alchemistTemplate;
    public GameObject mageRoomTemplate;
    public GameObject armoryTemplate;

    public GameObject goldGeneratorTemplate;
    public GameObject manaGeneratorTemplate;

    public GameObject goldStorageTemplate;
    public GameObject manaStorageTemplate;

    public GameObject archersTowerTemplate;
    public GameObject fireDefTemplate;
    public GameObject iceDefTemplate;
    public GameObject lightningDefTemplate;

    public GameObject builderTemplate;
    public GameObject workshopTemplate;
    public GameObject nestTemplate;

    public GameObject harpoonDefTemplate;

    /// <summary>
    /// These materials are stored for other code and are not read by the lookups.
    /// </summary>
    public Material backdropMaterial;
    public Material buildingBackdropMaterial;

    /// <summary>
    /// Returns the field exactly as assigned, so an unassigned template gives null rather than an
    /// exception.
    /// </summary>
    public GameObject GetRoomPrefab(BuildingPiece.BuildingType type)
    {
        switch(type)
        {
            case BuildingPiece.BuildingType.THRONE_ROOM:
                return throneRoomTemplate;
            case BuildingPiece.BuildingType.ALCHEMIST:
                return alchemistTemplate;
            case BuildingPiece.BuildingType.ARMORY:
                return armoryTemplate;
            case BuildingPiece.BuildingType.SLEEPING_QUARTERS:
                return sleepingQuartersTemplate;
            case BuildingPiece.BuildingType.MAGE_ROOM:
                return mageRoomTemplate;
            case BuildingPiece.BuildingType.GOLD_GENERATOR:
                return goldGeneratorTemplate;
            case BuildingPiece.BuildingType.GOLD_STORAGE:
                return goldStorageTemplate;
            case BuildingPiece.BuildingType.MANA_GENERATOR:
                return manaGeneratorTemplate;
            case BuildingPiece.BuildingType.MANA_STORAGE:
                return manaStorageTemplate;
            case BuildingPiece.BuildingType.ARCHERS_TOWER:
                return archersTowerTemplate;
            case BuildingPiece.BuildingType.FIRE_DEF:
                return fireDefTemplate;
            case BuildingPiece.BuildingType.ICE_DEF:
                return iceDefTemplate;
            case BuildingPiece.BuildingType.LIGHTNING_DEF:
                return lightningDefTemplate;
            case BuildingPiece.BuildingType.BUILDER:
                return builderTemplate;
            case BuildingPiece.BuildingType.WORKSHOP:
                return workshopTemplate;
            case BuildingPiece.BuildingType.NEST:
                return nestTemplate;
            case BuildingPiece.BuildingType.HARPOON_DEF:
                return harpoonDefTemplate;
            default:
                // Reached for any building type without a case, including every type added to the
                // enum later.
                throw new UnityException("Type not yet implemented");
        }
    }

    /// <summary>
    /// Returns the prefab for the two piece materials; other piece types throw.
    /// </summary>
    public GameObject GetPiecePrefab(ConstructionPiece.PieceType type)
    {
        switch (type)
        {
            case ConstructionPiece.PieceType.WOOD:
                return woodPieceTemplate;
            case ConstructionPiece.PieceType.STONE:
                return stonePieceTemplate;
            default:
                throw new UnityException("Type not yet implemented");
        }
    }
}
