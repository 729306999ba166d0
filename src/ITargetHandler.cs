/*
 * A combat target: whether it is targetable, tests of its tags, its team, damage it takes and its
 * attackable rect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ITargetHandler : IEventSystemHandler
{
	bool IsTargetable();
	bool HasAnyTargetingTag(params Target.TargetTag[] tags);
	bool HasAllTargetingTags(params Target.TargetTag[] tags);
	Target.Team GetTeam();
	GameObject GetGameObject();
	void ApplyDamage(float amount);
	Rect GetAttackableRect();
}
