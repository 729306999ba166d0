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
    /// This hides the base method rather than overriding it, so only calls typed as FloorPiece are
    /// forwarded. ApplyDamage still runs the base version.
    /// </summary>
    public void HitDamage(float damage, bool isStructural) {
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
