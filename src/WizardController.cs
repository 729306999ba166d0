using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using Ionic.Zip;

/// <summary>
/// Attacks by launching a splash projectile at the target's position rather than hitting directly.
/// </summary>
public class WizardController : WalkingSoldierController
{
    public GameObject projectile;
    public float splashRadius = 2;

    // Use this for initialization
    protected void Start ()
    {
        base.Start();
        // Fixed reach of 10, independent of the configured attack range.
        range = 10;
    }

    /// <summary>
    /// Overrides the direct hit; the projectile carries the damage and splash, and the cooldown
    /// restarts as after a direct hit.
    /// </summary>
    protected override bool Attack(ITargetHandler target)
    {
        if (attackCooldown > 0)
        {
            return false;
        }

        if (target == null)
        {
            return false;
        }
        var projectileObj = Instantiate(projectile);
        var wizardProjectile = projectileObj.GetComponent<WizardProjectile>();
        wizardProjectile.damage = damage;
        wizardProjectile.splashRadius = splashRadius;
        wizardProjectile.target = target.GetGameObject().transform.position;
        projectileObj.transform.position = transform.position;
        attackCooldown = attackTime;
        return true;
    }
}
