/*
 * Registers each NPCSpawn in a static list for its lifetime and answers queries over it: spawns
 * within a distance band, the nearest one, or a random unoccupied one.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCSpawn : MonoBehaviour
{
	public bool occupied;
	public NPCCharacter.NPCType preferredType;
	
	private static List<NPCSpawn> allSpawns = new List<NPCSpawn>();
	private void Awake()
	{
		if (allSpawns == null)
		{
			allSpawns = new List<NPCSpawn>();
		}

		allSpawns.Add(this);
	}

	private void OnDestroy()
	{
		allSpawns.Remove(this);
	}

	public static List<NPCSpawn> GetSpawns(Vector3 point, float minRadius, float maxRadius, bool canBeOccupied)
	{
		List<NPCSpawn> canGetTo = new List<NPCSpawn>();
		for (int i = 0; i < allSpawns.Count; i++)
		{
			float distance = Vector3.Distance(point, allSpawns[i].transform.position);
			// Both bounds are inclusive; NPCCharacter passes 1 to 10, so the spawn it stands on is
			// left out.
			if (distance >= minRadius && distance <= maxRadius)
			{
				if (canBeOccupied || !allSpawns[i].occupied)
					canGetTo.Add(allSpawns[i]);
			}
		}

		return canGetTo;
	}

	public static NPCSpawn GetClosestSpawn(Vector3 point, bool canBeOccupied = true)
	{
		NPCSpawn closest = null;
		// Spawns 9999 or more away are never returned; with none in range, or an empty list, the
		// result is null.
		float dist = 9999f;
		for (int i = 0; i < allSpawns.Count; i++)
		{
			var cur = Vector3.Distance(point, allSpawns[i].transform.position);
			if (cur < dist)
			{
				if (canBeOccupied || !allSpawns[i].occupied)
				{
					dist = cur;
					closest = allSpawns[i];
				}
			}
		}
		return closest;
	}

	public static NPCSpawn GetRandomSpawn()
	{
		List<NPCSpawn> spawns = new List<NPCSpawn>();
		for (int i = 0; i < allSpawns.Count; i++)
		{
			if (!allSpawns[i].occupied)
			{
				spawns.Add(allSpawns[i]);
			}
		}
		// Returns null when every spawn is taken.
		if (spawns.Count == 0)
		{
			return null;
		}
		return spawns[Random.Range(0, spawns.Count)];
	}
}
