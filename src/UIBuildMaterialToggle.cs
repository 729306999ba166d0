/*
 * Keeps one material button and its labels current. The cost is set once from the level-1 piece
 * configuration. Each frame in BUILD view mode, the button is enabled once the material is
 * discovered, and the labels show free stock and used out of capacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildMaterialToggle : GameViewBehaviour
{
    public ConstructionPiece.PieceType pieceType;
    public Text usedLabel;
    public Text inInventoryLabel;
    public Text costLabel;
    Button button;

    void Start()
    {
        button = GetComponent<Button>();
        costLabel.text = string.Empty + Configurations.GetSingleton().GetPieceConfigurations(pieceType, 1).buildingCost;
    }
    
    void Update()
    {
        ConstructionInventory inventory = ConstructionInventory.GetSingleton();

        if (inventory != null && GUIViewController.GetSingleton() != null &&
            GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.BUILD)
        {
            button.interactable = inventory.HasDiscoveredMaterial(pieceType);

            inInventoryLabel.text = string.Empty + inventory.GetFreeMaterialCount(pieceType);
            // Count and capacity are joined with a slash. Example: 3 placed with capacity 10 reads
            // "3/10".
            usedLabel.text = string.Empty + inventory.GetCount(pieceType) + "/" + ConstructionInventory.GetSingleton().GetCapacity(pieceType);
        }
    }
}
