/*
 * Answers the ConstructionEnabler queries for a building by passing this object's BuildingPiece
 * type and level, plus the building type asked about, to the matching lookups on the
 * Configurations singleton.
 */
using UnityEngine;

[RequireComponent( typeof( BuildingPiece ) )]
public class BuildingConstructionEnabler : ConstructionEnabler
{
    public override int GetAllowedAmount ( BuildingPiece.BuildingType buildingType )
    {

        BuildingPiece piece = GetComponent<BuildingPiece>();
        return Configurations.GetSingleton().GetAllowedBuildingsAmount(piece.type, piece.buildingLevel, buildingType );
    }
    
    public override int GetAllowedLevel( BuildingPiece.BuildingType buildingType )
    {
        BuildingPiece piece = GetComponent<BuildingPiece>();
        return Configurations.GetSingleton().GetAllowedBuildingsLevel(piece.type, piece.buildingLevel, buildingType);
    }
}
