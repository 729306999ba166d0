using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A floor inside a building. It takes no impact damage, and its hits are passed to the parent
/// BuildingPiece found in Start.
/// </summary>
public class FloorPiece : DestroyablePiece {
    
    private BuildingPiece building;

    protected override void Start() {
        base.Start();
        building = gameObject.GetComponentInParent<BuildingPiece>();
    }

    /// <summary>
    /// Hits on the floor, ApplyDamage's too, go to the room.
    /// </summary>
    public override void HitDamage(float damage, bool isStructural) {
        building.HitDamage(damage, isStructural);
    }

    public override List<ConnectionPoint> GetPoints() {
        return new List<ConnectionPoint>();
    }



    protected override void OnCollisionEnter2D(Collision2D collision) {
        // do nothing
        // we don't want it to be hurtable anymore
    }

    protected override void OnDamageReceived(float damage) {
        
    }
}
