using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stock of wall material. A placed piece holds one unit per metre of its length times its
/// level's material multiplier; free units are read from the current economy data and saved back
/// with it (woodCount, stoneCount).
/// </summary>
public class ConstructionInventory : MonoBehaviour
{
	private static ConstructionInventory singleton;

	private Dictionary<ConstructionPiece.PieceType, int> freeMaterial;

	/// <summary>
	/// What walls drawn longer than the stock did not pay for; they hold, and give back, only what was paid.
	/// </summary>
	private Dictionary<ConstructionPiece, int> unpaid = new Dictionary<ConstructionPiece, int>();

	/// <summary>
	/// Created on demand in the current scene, so each scene reads the economy data it starts with.
	/// </summary>
	public static ConstructionInventory GetSingleton()
	{
		if (!singleton)
		{
			singleton = FindObjectOfType<ConstructionInventory>();
			if (!singleton)
			{
				singleton = new GameObject("ConstructionInventory").AddComponent<ConstructionInventory>();
			}
		}
		return singleton;
	}

	public bool HasDiscoveredMaterial(ConstructionPiece.PieceType type)
	{
		return GetCapacity(type) > 0;
	}

	/// <summary>
	/// Enough for the shortest wall the grid allows (2 metres) at level 1.
	/// </summary>
	public bool CanBuild(ConstructionPiece.PieceType type)
	{
		return GetFreeMaterialCount(type) >= 2 * Configurations.GetSingleton().GetPieceConfigurations(type, 1).materialMultiplier;
	}

	/// <summary>
	/// Charged once the piece has its final length; a wall longer than the stock takes what is left.
	/// </summary>
	public void Build(ConstructionPiece piece)
	{
		int cost = MaterialFor(piece, piece.materialMultiplier);
		int free = GetFreeMaterialCount(piece.type);
		unpaid[piece] = Mathf.Max(0, cost - free);
		SetFree(piece.type, Mathf.Max(0, free - cost));
	}

	public bool CanUpgrade(ConstructionPiece piece)
	{
		return piece.pieceLevel < PieceConfigurations.MaxLevel(piece) && GetFreeMaterialCount(piece.type) >= UpgradeCost(piece);
	}

	public void Upgrade(ConstructionPiece piece)
	{
		SetFree(piece.type, GetFreeMaterialCount(piece.type) - UpgradeCost(piece));
		piece.pieceLevel++;
		piece.Init();
	}

	/// <summary>
	/// The material a deleted piece held goes back to the stock when addToMaterial is set.
	/// </summary>
	public void PieceRemoved(ConstructionPiece piece, bool addToMaterial)
	{
		if (addToMaterial)
		{
			SetFree(piece.type, GetFreeMaterialCount(piece.type) + Held(piece));
		}
		unpaid.Remove(piece);
	}

	public int GetFreeMaterialCount(ConstructionPiece.PieceType type)
	{
		if (freeMaterial == null)
		{
			SaveGameStateManager.EconomyData data = StaticGameUtility.GetCurrentEconomyData();
			if (data == null)
			{
				return 0;
			}
			freeMaterial = new Dictionary<ConstructionPiece.PieceType, int>();
			freeMaterial[ConstructionPiece.PieceType.WOOD] = data.resourceMaterialModel.woodCount;
			freeMaterial[ConstructionPiece.PieceType.STONE] = data.resourceMaterialModel.stoneCount;
		}
		return freeMaterial.ContainsKey(type) ? freeMaterial[type] : 0;
	}

	/// <summary>
	/// Material held by the placed pieces of the type; the piece being drawn has no end points yet.
	/// </summary>
	public int GetCount(ConstructionPiece.PieceType type)
	{
		int count = 0;
		foreach (ConstructionPiece piece in ConstructionPiece.GetAllPieces())
		{
			if (piece.type == type && piece.startPoint != null && piece.endPoint != null && piece.GetComponent<Rigidbody2D>() != null)
			{
				count += Held(piece);
			}
		}
		return count;
	}

	public int GetCapacity(ConstructionPiece.PieceType type)
	{
		return GetCount(type) + GetFreeMaterialCount(type);
	}

	private int UpgradeCost(ConstructionPiece piece)
	{
		return MaterialFor(piece, piece.upgradeMaterialMultiplier - piece.materialMultiplier);
	}

	private int Held(ConstructionPiece piece)
	{
		int missing;
		return MaterialFor(piece, piece.materialMultiplier) - (unpaid.TryGetValue(piece, out missing) ? missing : 0);
	}

	private static int MaterialFor(ConstructionPiece piece, int multiplier)
	{
		return Mathf.Max(1, Mathf.RoundToInt(piece.pieceLength)) * multiplier;
	}

	private void SetFree(ConstructionPiece.PieceType type, int amount)
	{
		GetFreeMaterialCount(type);
		if (freeMaterial == null)
		{
			freeMaterial = new Dictionary<ConstructionPiece.PieceType, int>();
		}
		freeMaterial[type] = amount;
	}
}
