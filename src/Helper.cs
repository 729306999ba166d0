/*
 * Static utilities shared across the game: a 2D segment intersection test, Unix-epoch timestamps
 * with a debug offset, time-left formatting, mouse-to-grid raycasting, grid snapping, building
 * display names and a duration holder. The offset debugJumpedTime is plain static state that
 * DebugFeatures sets. GetTimeLeftUntil goes through GetDebuggedTimestamp, so it shifts with that
 * offset, while WhenHappened uses the real clock.
 */
using System;
using UnityEngine;

public static class Helper
{
	public static double debugJumpedTime;

	static Helper()
	{
	}

	public static bool DoLinesIntersect(Vector3 L1P1, Vector3 L1P2, Vector3 L2P1, Vector3 L2P2)
	{
		Vector3 ptIntersection = new Vector3();
		return DoLinesIntersect(L1P1, L1P2, L2P1, L2P2, ref ptIntersection);
	}

	/// <summary>
	/// Tests two 2D segments in the x/y plane and ignores z. denominator is the directions' cross product;
	/// when it is zero the segments are parallel or collinear and count as not intersecting.
	/// </summary>
	public static bool DoLinesIntersect(Vector3 L1P1, Vector3 L1P2, Vector3 L2P1, Vector3 L2P2, ref Vector3 ptIntersection)
	{
		float denominator = (L2P2.y - L2P1.y) * (L1P2.x - L1P1.x) - (L2P2.x - L2P1.x) * (L1P2.y - L1P1.y);
		float numerator1 = (L2P2.x - L2P1.x) * (L1P1.y - L2P1.y) - (L2P2.y - L2P1.y) * (L1P1.x - L2P1.x);
		float numerator2 = (L1P2.x - L1P1.x) * (L1P1.y - L2P1.y) - (L1P2.y - L1P1.y) * (L1P1.x - L2P1.x);
		if (denominator == 0f)
		{
			return false;
		}
		float along1 = numerator1 / denominator;
		float along2 = numerator2 / denominator;
		// along1 and along2 are the positions along each segment; both must lie in 0..1 for the
		// crossing to fall inside both segments.
		if (along1 < 0f || along1 > 1f || along2 < 0f || along2 > 1f)
		{
			return false;
		}
		ptIntersection.x = L1P1.x + along1 * (L1P2.x - L1P1.x);
		ptIntersection.y = L1P1.y + along1 * (L1P2.y - L1P1.y);
		// Crossings within 0.1 units of either end of the first segment are rejected, so segments
		// that only touch at an endpoint of the first segment do not count. ptIntersection has
		// already been written even in that case, and its z keeps the caller's value.
		if (Vector3.Distance(ptIntersection, L1P1) >= 0.1f && Vector3.Distance(ptIntersection, L1P2) >= 0.1f)
		{
			return true;
		}
		return false;
	}

	public static double GetDebuggedTimestamp()
	{
		return GetTimestamp() + debugJumpedTime;
	}

	public static double GetTimestamp()
	{
		return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
	}

	public static string GetTimeLeftUntil(double timestamp)
	{
		return GetTimeLeft(timestamp - GetDebuggedTimestamp());
	}

	public static string GetTimeLeft(double seconds)
	{
		return GameViewBehaviour.FormatTime(Mathf.RoundToInt((float)seconds), false);
	}

	public static Vector3 MousePosOnGrid()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// NameToLayer returns -1 for an unknown layer; masking with 31 turns that into layer 31
		// rather than a negative shift.
		int gridMask = 1 << (LayerMask.NameToLayer("Grid") & 31);
		// When the ray hits nothing, the default hit is returned and its point is the zero vector.
		return Physics2D.GetRayIntersection(ray, float.PositiveInfinity, gridMask).point;
	}

	public static string GetBuildingName(BuildingPiece.BuildingType type)
	{
		switch (type)
		{
			case BuildingPiece.BuildingType.ALCHEMIST:
			{
				return "Alchemist";
			}
			case BuildingPiece.BuildingType.ARCHERS_TOWER:
			{
				return "Archer's tower";
			}
			case BuildingPiece.BuildingType.ARMORY:
			{
				return "Armory";
			}
			case BuildingPiece.BuildingType.GOLD_GENERATOR:
			{
				return "Gold generator";
			}
			case BuildingPiece.BuildingType.GOLD_STORAGE:
			{
				return "Gold storage";
			}
			case BuildingPiece.BuildingType.MANA_GENERATOR:
			{
				return "Mana generator";
			}
			case BuildingPiece.BuildingType.MANA_STORAGE:
			{
				return "Mana storage";
			}
			case BuildingPiece.BuildingType.SLEEPING_QUARTERS:
			{
				return "Sleeping quarters";
			}
			case BuildingPiece.BuildingType.THRONE_ROOM:
			{
				return "Throne room";
			}
		}
		return type.ToString();
	}

	public static bool IsClose(float first, float sec)
	{
		return Mathf.Abs(first - sec) < 0.1f;
	}

	public static Vector3 RoundPositionToGrid(Vector3 worldPos, Vector2 offset = default(Vector2))
	{
		// Clamping x between its own floor and ceiling leaves x unchanged, so xSign is -1 only
		// when x is a whole number, and the offset is then subtracted. With offset (0.5, 0): x 3.4
		// gives round(1.7)*2 = 4, plus 0.5, which is 4.5; x 3 gives round(1.5)*2 = 4, minus 0.5,
		// which is 3.5. Values snap to even coordinates.
		float clampedX = Mathf.Clamp(worldPos.x, Mathf.Floor(worldPos.x), Mathf.Ceil(worldPos.x));
		int xSign = (clampedX == Math.Floor(worldPos.x) ? -1 : 1);
		float clampedY = Mathf.Clamp(worldPos.y, Mathf.Floor(worldPos.y), Mathf.Ceil(worldPos.y));
		return new Vector3(Mathf.Round(worldPos.x / 2f) * 2f + xSign * offset.x, Mathf.Round(worldPos.y / 2f) * 2f + (clampedY == Math.Floor(worldPos.y) ? -1 : 1) * offset.y, 0f);
	}

	public static double LongMillisecondsToDoubleSeconds(long longTimestamp)
	{
		return longTimestamp / 1000.0;
	}

	public static string WhenHappened(double timestamp)
	{
		return GetTimeLeft(GetTimestamp() - timestamp);
	}

	public class TimeToWait
	{
		public int days;

		public int hours;

		public int minutes;

		public int seconds;

		public TimeToWait()
		{
		}

		/// <summary>
		/// For example, 1 day, 2 hours, 3 minutes and 4 seconds gives 86400 + 7200 + 180 + 4 =
		/// 93784.
		/// </summary>
		public int ToInt()
		{
			return this.seconds + this.minutes * 60 + this.hours * 60 * 60 + this.days * 24 * 60 * 60;
		}
	}
}
