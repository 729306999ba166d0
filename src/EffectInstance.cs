/*
 * One pooled visual effect that EffectManager reuses: Spawn places, scales and animates it, and
 * StartParticleSystem plays its named particle systems.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectInstance : GameViewBehaviour
{
    public List<ParticleSystem> particleSystems;
    public bool inUse;
    public float effectLength = 5.0f;

    /// <summary>
    /// Marks the instance busy, then frees it for pool reuse after effectLength seconds.
    /// </summary>
    public virtual void Spawn(Vector3 worldPosition, float size)
    {
        inUse = true;
        transform.position = worldPosition;
        transform.localScale = Vector3.one * size;
        animator.SetTrigger("spawn");
        DelayThenDo(effectLength, () => inUse = false);
    }

    public virtual void StartParticleSystem(string particleSystemName)
    {
        foreach (var system in particleSystems)
        {
            // Names compare case-insensitively, and every match plays, not just the first.
            if (system.name.ToLower() == particleSystemName.ToLower())
            {
                system.Play();
            }
        }
    }
}
