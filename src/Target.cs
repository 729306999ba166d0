/*
 * Finds targets for combat code by team and by tag. One path reads a static per-team registry that
 * objects join through TargetCreated and leave through TargetDestroyed. The other path scans every
 * scene object carrying ITargetHandler and filters by distance, tags, targetability and team.
 * GetClosestTarget builds on the scan, and in replay view the scan finds nothing.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Target
{
    public enum Team
    {
        Attacker,
        Defender
    }

    public enum TargetTag
    {
        Troop,
        Room,
        Defensive,
        Projectile,
        Flying,
        Wall,
        Room_HQ,
        ResourceStorage,
        Light,
        Heavy,
		UndergroundRoom
    }

    /// <summary>
    /// Registry keyed by team. A team's list is created on its first registration and kept even
    /// after it is emptied.
    /// </summary>
    static Dictionary<Team, List<ITargetHandler>> targets = new Dictionary<Team, List<ITargetHandler>>();

    public static void TargetCreated(ITargetHandler target)
    {
        Team team = target.GetTeam();
        if (!targets.ContainsKey(team))
        {
            targets[team] = new List<ITargetHandler>();
        }
        targets[team].Add(target);
    }

    public static void TargetDestroyed(ITargetHandler target)
    {
        Team team = target.GetTeam();
        if (targets.ContainsKey(team))
        {
            targets[team].Remove(target);
        }
        else
        {
            // Only reached when no target of this team was ever registered. Removing an object
            // that is absent from an existing list does nothing and logs nothing.
            Debug.LogWarning("Target was not added to the list when created");
        }
    }

    public static List<ITargetHandler> GetTargetsWithAllTags(Team team, List<TargetTag> requiredTags, bool requireAll = true)
    {
        if (!targets.ContainsKey(team))
        {
            return new List<ITargetHandler>();
        }
        // Reads only the registry, not the scene. requireAll chooses between needing every tag and
        // needing at least one, and non-targetable entries are dropped.
        return targets[team].Where(x => x.IsTargetable() && (requireAll ? x.HasAllTargetingTags(requiredTags.ToArray()) : x.HasAnyTargetingTag(requiredTags.ToArray()))).ToList();
    }

    public static List<ITargetHandler> GetTargetsWithAllTags(Vector3 worldPosition, float maxDistance, Team team, List<TargetTag> requiredTags)
    {
        return GetTargets(worldPosition, maxDistance, team, requiredTags, true);
    }

    public static List<ITargetHandler> GetTargets(Vector3 worldPosition, float maxDistance, Team team, List<TargetTag> requiredTags, bool requireAll)
    {
        // In replay view every positional query returns an empty list, so closest-target lookups
        // return null.
        if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.REPLAY)
        {
            return new List<ITargetHandler>();
        }

        List<ITargetHandler> results = new List<ITargetHandler>();
        foreach (GameObject go in GameViewBehaviour.GetAllGameObjectsWithInterface<ITargetHandler>())
        {
            // An infinite maxDistance skips the distance check altogether.
            if (maxDistance < Mathf.Infinity && Vector3.Distance(worldPosition, go.transform.position) > maxDistance)
            {
                continue;
            }

            // ExecuteEvents invokes the callback on each ITargetHandler component on the object,
            // so one object can add several handlers.
            ExecuteEvents.Execute<ITargetHandler>(go, null, (x, y) =>
            {
                bool hasTags = (requireAll ? x.HasAllTargetingTags(requiredTags.ToArray()) : x.HasAnyTargetingTag(requiredTags.ToArray()));
                if (x.IsTargetable() && hasTags && x.GetTeam() == team)
                {
                    results.Add(x);
                }
            });
        }

        return results;
    }

    public static ITargetHandler GetClosestTarget(Vector3 worldPosition, float maxDistance, Team team, List<TargetTag> requiredTags, List<TargetTag> ignored = null)
    {
        List<ITargetHandler> all = GetTargets(worldPosition, maxDistance, team, requiredTags, true);
        if (ignored != null)
        {
            // Targets carrying any ignored tag are dropped before the distance comparison.
            all.RemoveAll(x => x.HasAnyTargetingTag(ignored.ToArray()));
        }
        float minDistance = Mathf.Infinity;
        ITargetHandler bestTarget = null;
        foreach (ITargetHandler target in all)
        {
            float distance = Vector3.Distance(worldPosition, target.GetGameObject().transform.position);
            // Strict less-than keeps the first of several equally distant targets, and null comes
            // back when nothing remains.
            if (distance < minDistance)
            {
                minDistance = distance;
                bestTarget = target;
            }
        }
        return bestTarget;
    }

    public static List<ITargetHandler> GetTargetsWithAnyTag(Team team, List<TargetTag> anyOfTags)
    {
        return GetTargetsWithAllTags(team, anyOfTags, false);
    }
}
