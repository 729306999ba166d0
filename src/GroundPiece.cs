/*
 * A DestroyablePiece whose damage, deletion and destruction all do nothing. It has no connection
 * points and matches no targeting tags.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundPiece : DestroyablePiece {

    protected override void DestroyPiece() {
        // do nothing
    }

    protected override void OnCollisionEnter2D(Collision2D collision) {
        // do nothing
    }

    public override void HitDamage(float damage, bool isStructural) {
        // do nothing
    }

    public override void DoDeletePiece() {
        // do nothing at all!
    }

    public override List<ConnectionPoint> GetPoints() {
        return new List<ConnectionPoint>();
    }

    protected override void OnDamageReceived(float damage) {
        
    }

    public override bool HasAnyTargetingTag(params Target.TargetTag[] tags) {
        return false;
    }

    public override bool HasAllTargetingTags(params Target.TargetTag[] tags) {
        return false;
    }
}
