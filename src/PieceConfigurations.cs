/*
 * Copies per-type, per-level tuning values from the Configurations singleton onto a
 * ConstructionPiece, and reads the top level for the piece's type from the same singleton.
 */
using UnityEngine;

public class PieceConfigurations
  {
    public PieceConfigurations()
    {}

    public static void SetConfigs(ConstructionPiece piece, int level)
    {
        Configurations.PieceConfiguration config = Configurations.GetSingleton().GetPieceConfigurations(piece.type, level);

        piece.forceToEndure = config.hitpoints;
        piece.hingeBreakAngle = config.hingeBreakAngle;
        piece.hingeBreakForce = config.hingeBreakForce;
        piece.hingeMotorTorque = config.hingeMotorForce;
        piece.buildingCost = config.buildingCost;
        piece.materialMultiplier = config.materialMultiplier;
        piece.onlyVertical = config.onlyVertical;
        // Mass scales with the piece's vertical scale, e.g. localScale.y 2 and massPerMeter 3 give
        // mass 6.
        piece.GetComponent<Rigidbody2D>().mass = piece.transform.localScale.y * config.massPerMeter;

        // At the top level no next config is read, so upgradeMaterialMultiplier keeps its previous
        // value.
        if (level < MaxLevel (piece)) {
            Configurations.PieceConfiguration nextConfig = Configurations.GetSingleton().GetPieceConfigurations(piece.type, level + 1);

            piece.upgradeMaterialMultiplier = nextConfig.materialMultiplier;
        }
    }

    public static int MaxLevel(ConstructionPiece piece)
    {
        return Configurations.GetSingleton().MaxLevel(piece.type);
    }
  }
