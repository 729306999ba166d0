/*
 * Picks the next hop toward a target among registered waypoints. If the caller stands within 1
 * unit of a waypoint, candidates are limited to waypoints under the points connected to that
 * waypoint's ConnectionPoint; otherwise all waypoints are candidates.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCWaypoint : MonoBehaviour {

	static List<NPCWaypoint> waypoints = new List<NPCWaypoint>();
	ConnectionPoint connectionPoint;

	private void Awake()
	{
		waypoints.Add(this);
		connectionPoint = GetComponentInParent<ConnectionPoint>();
	}

	private void OnDestroy()
	{
		waypoints.Remove(this);
	}


	public static NPCWaypoint GetWaypoint(Vector3 currentSpot, Vector3 target)
	{
		NPCWaypoint closest = null;
		for (int i = 0; i < waypoints.Count; i++)
		{
			// When several lie within 1 unit, the last one in the list wins.
			if (Vector3.Distance(waypoints[i].transform.position, currentSpot) < 1f)
			{
				closest = waypoints[i];
			}
		}

		ConnectionPoint currentCP = closest != null ? closest.connectionPoint : null;

		List<NPCWaypoint> valids = new List<NPCWaypoint>();
		if (currentCP != null)
		{
			foreach (var conCP in currentCP.GetAllConnectedPoints())
			{
				var waypoint = conCP.GetComponentInChildren<NPCWaypoint>();
				valids.Add(waypoint);
			}
		}
		else
		{
			valids.AddRange(waypoints);
		}

		List<NPCWaypoint> validDestinations = new List<NPCWaypoint>();
		float minD = 9999;
		// First pass: among candidates 1 to 8 units away, within 2 on y, at least 1 apart on x and
		// within 90 degrees of the target direction, find the shortest detour length dist +
		// distToTarget.
		for (int i = 0; i < valids.Count; i++)
		{
			float dist = Vector3.Distance(currentSpot, valids[i].transform.position);
			if (dist <= 1f)
			{
				continue;
			}
			else if (dist > 8)
				continue;
			float distToTarget = Vector3.Distance(valids[i].transform.position, target);
			if (Mathf.Abs(currentSpot.y - valids[i].transform.position.y) > 2f)
			{
				continue;
			}
			else if (Mathf.Abs(currentSpot.x - valids[i].transform.position.x) < 1f)
			{
				continue;
			}
			else if (Vector3.Angle(valids[i].transform.position - currentSpot, target - currentSpot) > 90)
				continue;
			else
				minD = Mathf.Min(minD, dist + distToTarget);
		}

		for (int i = 0; i < valids.Count; i++)
		{
			float dist = Vector3.Distance(currentSpot, valids[i].transform.position);
			if (dist <= 1f)
			{
				continue;
			}
			else if (dist > 8)
				continue;
			float distToTarget = Vector3.Distance(valids[i].transform.position, target);
			if (Mathf.Abs(currentSpot.y - valids[i].transform.position.y) > 2f)
			{
				continue;
			}
			else if (Mathf.Abs(currentSpot.x - valids[i].transform.position.x) < 1f)
			{
				continue;
			}
			else if (Vector3.Angle(valids[i].transform.position - currentSpot, target - currentSpot) > 90)
			{
				continue;
			}
			else if (dist + distToTarget - minD <= 5f)
			{
				validDestinations.Add(valids[i]);
			}
		}


		float currentD = 9999f;
		NPCWaypoint closestDestination = null;
		// Among the kept candidates, the one nearest currentSpot wins.
		for (int i = 0; i < validDestinations.Count; i++)
		{
			var dist = Vector3.Distance(validDestinations[i].transform.position, currentSpot);
			if (dist < currentD)
			{
				closestDestination = validDestinations[i];
				currentD = dist;
			}
		}

		if (closestDestination != null)
		{
			// If the target is nearer than that waypoint, null is returned so the caller walks
			// straight to the target.
			if (Vector3.Distance(currentSpot, target) < Vector3.Distance(closestDestination.transform.position, currentSpot))
			{
				return null;
			}
		}

		return closestDestination;
	}

}
