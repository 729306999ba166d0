/*
 * On a crystal pickup, shows the amount, anchors this HUD to the crystal in world space, emits one
 * particle per crystal and fires the collect_resources animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UICrystalHud : GameViewBehaviour
{
    public Text crystalCountLabel;
    public ParticleSystem crystalParticleSystem;

    public void OnCrystalPickUp(int amount, Transform crystalTransform)
    {
        crystalCountLabel.text = amount.ToString();
        AnchorUIElementToWorldSpace(this.transform, crystalTransform, 0f, 100f, 0.25f, 1.5f);
        crystalParticleSystem.Emit(amount);
        animator.SetTrigger("collect_resources");
    }
}
