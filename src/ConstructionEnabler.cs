/*
 * Abstract component that reports, for each building type, how many buildings are allowed and up
 * to which level.
 */
using UnityEngine;

public abstract class ConstructionEnabler : MonoBehaviour
{
    public abstract int GetAllowedAmount ( BuildingPiece.BuildingType buildingType );
    public abstract int GetAllowedLevel( BuildingPiece.BuildingType buildingType );
}
