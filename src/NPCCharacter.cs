/*
 * Moves an NPC between NPCSpawn points: it idles 5 to 15 seconds, picks a free spawn 1 to 10 units
 * away, and walks there through NPCWaypoint hops, claiming the new spawn's occupied flag and
 * releasing the old one. While myRoom is set it walks to the spawn closest to that room and stays
 * until myRoom is cleared. If it lines up on x with a spawn on another level, it stops and jumps
 * to it after jumpDelay.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NPCCharacter : MonoBehaviour
{
	private NPCSpawn currentSpawn;
	private NPCWaypoint currentWaypoint;
	public Animation anim;
	private bool moving;
	private float nextTravelAt;
	/// <summary>
	/// Set only once the jump delay elapses; while non-null and not moving, Update moves straight
	/// to it.
	/// </summary>
	private Vector3? jumpTarget;
	private float jumpDistance;
	public float jumpDelay;
	public NPCType npcType;

	public enum NPCType
	{
		Generic,
		Builder,
		Miner
	}

	public BuildingPiece myRoom;
	private bool buildingStuff = false;

	private void Start()
	{
		SeekNewPosition();
	}

	public void CheckForBuildings()
	{
		if (myRoom != null)
		{
			buildingStuff = true;
			currentSpawn = NPCSpawn.GetClosestSpawn(myRoom.transform.position);
			transform.position = currentSpawn.transform.position;
		}
	}

	// if the animation component is disabled and we try to play an animation with it, it turns back on
	// best solutioon is when re-enabled to make sure the correct animation is playing
	private void OnEnable()
	{
		if (moving)
		{
			anim.Play("walk");
		}
		else
		{
			anim.Play("idle");
		}
	}

	private void SeekNewPosition()
	{
		// Releases the held spawn so other NPCs can pick it; it is then removed from the
		// candidates so a move always goes to a different spawn.
		if (currentSpawn != null)
			currentSpawn.occupied = false;

		List<NPCSpawn> canGetTo = NPCSpawn.GetSpawns(transform.position, 1f, 10f, false);
		if (currentSpawn != null && canGetTo.Contains(currentSpawn))
			canGetTo.Remove(currentSpawn);

		if (canGetTo.Count == 0)
		{
			// It stays where it is, so the spawn it holds is claimed again.
			if (currentSpawn != null)
				currentSpawn.occupied = true;
			nextTravelAt = Time.time + Random.Range(5f, 15f);
			return;
		}

		currentSpawn = canGetTo[Random.Range(0, canGetTo.Count)];
		moving = true;
		anim.CrossFade("walk", 0.5f);

		currentSpawn.occupied = true;

		currentWaypoint = NPCWaypoint.GetWaypoint(transform.position, currentSpawn.transform.position);
	}

	private void Update()
	{
		if (!buildingStuff)
		{
			if (myRoom != null)
			{
				buildingStuff = true;

				if (currentSpawn != null)
					currentSpawn.occupied = false;

				currentSpawn = NPCSpawn.GetClosestSpawn(myRoom.transform.position);
				currentWaypoint = NPCWaypoint.GetWaypoint(transform.position, currentSpawn.transform.position);

				moving = true;
				anim.CrossFade("walk", 0.5f);
				currentSpawn.occupied = true;
			}

		}
		else
		{
			if (myRoom == null)
			{
				buildingStuff = false;
				SeekNewPosition();
			}
		}



		if (moving)
		{
			// Heads for the next waypoint, or straight for the spawn once none is left.
			Vector3 destination = currentWaypoint != null ? currentWaypoint.transform.position : currentSpawn.transform.position;

			
			if (currentWaypoint == null)
			{
				// Without a waypoint, a spawn more than 1 unit above or below is approached at the
				// NPC's own height, so it walks level.
				if (Mathf.Abs(destination.y - transform.position.y) > 1f)
				{
					destination.y = transform.position.y;
				}
			}
			
			

			transform.position = Vector3.MoveTowards(transform.position, destination, Time.deltaTime);
			transform.LookAt(destination);
			// Arrival at the spawn ends the walk; reaching only the waypoint asks GetWaypoint for
			// the next hop from here.
			if (transform.position == currentSpawn.transform.position)
			{
				moving = false;
				// Levels the facing so the earlier LookAt toward a higher or lower point leaves no
				// tilt.
				transform.LookAt(transform.position + new Vector3(transform.forward.x, 0, transform.forward.z));
				anim.CrossFade("idle", 0.5f);
				nextTravelAt = Time.time + Random.Range(5f, 15f);
			}
			else if (transform.position == destination)
			{
				currentWaypoint = NPCWaypoint.GetWaypoint(transform.position, currentSpawn.transform.position);
			}


			if (currentWaypoint == null)
			{
				destination = currentSpawn.transform.position;

				if (Mathf.Abs(destination.y - transform.position.y) > 1f)
				{
					destination.y = transform.position.y;
				}
			}

			// Within 0.5 on x of a spawn more than 1 unit up or down, walking cannot close the
			// gap, so it stops and jumps instead.
			if (Mathf.Abs(transform.position.x - currentSpawn.transform.position.x) < 0.5f)
			{
				if (Mathf.Abs(transform.position.y - currentSpawn.transform.position.y) > 1f)
				{
					currentWaypoint = null;
					moving = false;
					transform.LookAt(transform.position + new Vector3(transform.forward.x, 0, transform.forward.z));
					anim.CrossFade("idle", 0.5f);

					if (Mathf.Abs(currentSpawn.transform.position.y - transform.position.y) > 1f)
					{
						StartCoroutine(StartJump());
					}

					nextTravelAt = Time.time + Random.Range(5f, 15f);
				}
			}
		}
		else if (jumpTarget != null)
		{
			// Speed grows with jump length, from 10 per second at 3 units or less to 40 at 10 or
			// more; a 6.5 unit jump gives 10 + 30 * 0.5 = 25.
			transform.position = Vector3.MoveTowards(transform.position, jumpTarget.Value, Time.deltaTime * (10 + (30 * Mathf.InverseLerp(3f,10f,jumpDistance))));
			if (transform.position == jumpTarget)
			{
				jumpTarget = null;
				anim.CrossFade("idle", 0.5f);
			}
		}
		else if (!buildingStuff && Time.time > nextTravelAt)
		{
			SeekNewPosition();
		}
	}

	private IEnumerator StartJump()
	{
		anim.CrossFade("jump", 0.1f);
		yield return new WaitForSeconds(jumpDelay);

		jumpTarget = currentSpawn.transform.position;
		jumpDistance = Vector3.Distance(transform.position, jumpTarget.Value);
	}
}
