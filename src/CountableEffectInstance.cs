/*
 * Pooled effect variant in which the size argument sets a particle count instead of a scale.
 */
using UnityEngine;

public class CountableEffectInstance : EffectInstance
{
    private const int MAX_COUNT = 100;
    private int count;

    public override void Spawn(Vector3 worldPosition, float size)
    {
        count = Mathf.RoundToInt(size);
        inUse = true;
        transform.position = worldPosition;
        animator.SetTrigger("spawn");
        DelayThenDo(5.0f, () => inUse = false);
    }

    public override void StartParticleSystem(string particleSystemName)
    {
        foreach (var system in particleSystems)
        {
            if (system.name.ToLower() == particleSystemName.ToLower())
            {
                // Emits count particles, capped at 100; e.g. size 2.4 emits 2 and size 250 emits
                // 100.
                system.Emit(Mathf.Min(count, MAX_COUNT));
            }
        }
    }
}
