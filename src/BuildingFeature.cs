using UnityEngine;

// features are added to buildings who currently have this piece at the bottom of the tile heirarchy tree
// - this piece contains the rules for when and how to build it

[RequireComponent( typeof( BuildingPiece ) )]
public abstract class BuildingFeature : GameViewBehaviour
{
    /// <summary>
    /// Set by construction code; hidden so scene values don't override it.
    /// </summary>
    [HideInInspector]
    public bool isBuilt = false;
    [HideInInspector]
    public bool isUpgrading = false;

    // this is the building that should have this component added during construction
    [HideInInspector]
    private BuildingPiece building;

    // some features are enabled when other features are built
    public virtual void Init()
    {

    }

    /// <summary>
    /// Cached lazily; RequireComponent makes sure the piece exists.
    /// </summary>
    public BuildingPiece GetBuilding()
    {
        if (building == null)
        {
            building = GetComponent<BuildingPiece>();
        }

        return building;
    }
    
    public virtual void StartConstruction()
    {
        
    }
    
    public virtual void AfterConstructed()
    {
        
    }
    
    /// <summary>
    /// Returns true when the feature handles the click.
    /// </summary>
    public virtual bool OnClick()
    {
        return false;
    }

    /// <summary>
    /// Overrides should call the base so isUpgrading stays correct.
    /// </summary>
    public virtual void OnUpgradeStarted()
    {
        isUpgrading = true;
    }
    
    public virtual void OnUpgradeFinished()
    {
        isUpgrading = false;
    }

    public virtual void OnSelect()
    {
        
    }

    public virtual void OnDeselect()
    {
        
    }
    
    public virtual void OnBuildingDestroyed()
    {
        
    }
}
