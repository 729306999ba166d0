/*
 * Relays move and selection events from the move system to the BuildingPiece on the same object,
 * fetching it on first use and caching it.
 */
using UnityEngine;

[RequireComponent(typeof(BuildingPiece))]
public class BuildingMoveObserver: MoveObserver
{
	private BuildingPiece building;
	
	private void Start()
	{
	}

    private BuildingPiece GetBuilding()
    {
        if (building == null)
           building = GetComponent<BuildingPiece>();
        
        return building;
    }

	public override void OnMoved()
	{
		GetBuilding().OnMoved();
	}

	public override void OnMoveCompleted()
	{
		GetBuilding().OnMoveCompleted();
	}

    public override void OnSelect()
	{
		GetBuilding().OnSelect();
	}

	public override void OnDeselect()
	{
		GetBuilding().OnDeselect();
	}
}
