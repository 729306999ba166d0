/*
 * Rebuilds the room objects of a construction by finding closed loops in the graph of connection
 * points and pieces. SolveRooms destroys the rooms kept from its last call and links ground-level
 * points with inner pieces so the ground acts as a wall. It then runs SolveRoom four times for
 * each construction piece. A walk that returns to its start with the requested winding becomes a
 * room model. MaybeAddRoom drops models whose walls match an existing room, and CreateRoomGraphics
 * turns the rest into Room components.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomSolver : MonoBehaviour {

	public const float landlevel = -4f;

	/// <summary>
	/// Rooms built by the last SolveRooms call; the next call destroys them, and MaybeAddRoom
	/// compares new models against them.
	/// </summary>
	private static List<Room> rooms = new List<Room>();

	public static void SolveRooms(Material mat, Material buildingMat) {

		// In BUILD view mode nothing is recomputed, and the rooms from the last run stay in place.
		if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.BUILD)
			return;

		foreach (Room room in rooms) {
			if (room != null)
				Object.DestroyImmediate(room.gameObject);
		}
		rooms.Clear();

		// Ground links are cleared first so that repeated calls don't pile links from earlier runs
		// onto the same points.
		foreach (ConnectionPoint point in Object.FindObjectsOfType<ConnectionPoint>()) {
			point.innerBuildingPieces.Clear();
		}

		foreach (ConnectionPoint innerPoint in Object.FindObjectsOfType<ConnectionPoint>()) {
			if (Helper.IsClose(innerPoint.transform.position.y, landlevel)) {
				float shortestDistance = Mathf.Infinity;
				ConnectionPoint nextPoint = null;
				foreach (ConnectionPoint otherPoint in Object.FindObjectsOfType<ConnectionPoint>()) {
					if (otherPoint != innerPoint) {
						if (Helper.IsClose(otherPoint.transform.position.y, landlevel)) {							
							// Only points to the right count, so each ground point links to its
							// nearest right neighbour. Example: ground points at x 0, 2 and 5 give
							// links 0–2 and 2–5, and none from 5.
							if (innerPoint.transform.position.x < otherPoint.transform.position.x) {
								float currentDistance = Vector3.Distance(innerPoint.transform.position, otherPoint.transform.position);
								if (currentDistance < shortestDistance) {
									shortestDistance = currentDistance;
									nextPoint = otherPoint;
								}
							}
						}
					}
				}

				if (nextPoint != null) {
					InnerConstructionPiece innerPiece = new InnerConstructionPiece();
					// The piece runs from the right point back to the left one and is registered
					// on both ends, so GetPieces finds it from either end.
					innerPiece.startPoint = nextPoint;
					innerPiece.endPoint = innerPoint;
					innerPoint.innerBuildingPieces.Add(innerPiece);
					nextPoint.innerBuildingPieces.Add(innerPiece);
				}
			}
		}

		foreach (ConstructionPiece piece in Object.FindObjectsOfType<ConstructionPiece>()) {

			if (piece.startPoint != null && piece.endPoint != null) {

				// Each piece seeds four walks, starting from either end and turning either way.
				MaybeAddRoom (SolveRoom (piece, piece.startPoint, piece.endPoint, true), mat, buildingMat);
				MaybeAddRoom (SolveRoom (piece, piece.startPoint, piece.endPoint, false), mat, buildingMat);
				MaybeAddRoom (SolveRoom (piece, piece.endPoint, piece.startPoint, true), mat, buildingMat);
				MaybeAddRoom (SolveRoom (piece, piece.endPoint, piece.startPoint, false), mat, buildingMat);

			}
		}
	}

	/// <summary>
	/// A non-null model is dropped when some existing room has the same wall count and all of its
	/// walls appear in the model, as happens when the same loop is found from another seed.
	/// </summary>
	private static void MaybeAddRoom(Room.RoomModel room, Material mat, Material buildingMat) {
		if (room != null) {
			bool newRoom = true;
			foreach (Room otherRoom in rooms) {
				if (otherRoom.walls.Count == room.walls.Count) {
					bool existing = true;
					foreach (ConstructionPieceBase piece in otherRoom.walls) {
						if (!room.walls.Contains (piece)) {
							existing = false;
						}
					}
					if (existing) {
						newRoom = false;
					}
				}
			}
			if (newRoom) {
				rooms.Add(CreateRoomGraphics(room, mat, buildingMat));
			}
		}
	}

	/// <summary>
	/// Walks from start across piece, turning at each point to the next neighbour in angular order,
	/// until it reaches start again; dead ends are undone through two stacks of saved steps.
	/// Returns null unless the loop closed and its signed area has the sign of solveDirection.
	/// </summary>
	private static Room.RoomModel SolveRoom (ConstructionPiece piece, ConnectionPoint start, ConnectionPoint currentPoint, bool clockwise) {

		int solveDirection = clockwise ? 1 : -1;
		ConstructionPieceBase currentPiece = piece;

		Room.RoomModel room = new Room.RoomModel();
		room.solveDirection = solveDirection;
		room.points.Add (start);
		room.points.Add (currentPoint);
		room.walls.Add (piece);

		Stack<KeyValuePair<ConnectionPoint, ConstructionPieceBase>> relevantNextPathPieces = new Stack<KeyValuePair<ConnectionPoint, ConstructionPieceBase>> ();
		Stack<ConnectionPoint> previousConnectionPoints = new Stack<ConnectionPoint> ();

		bool solved = false;
		bool foundExit = false;

		// Visited points stay in this set after backtracking, so a dead-end neighbour is not
		// offered again and the walk must try another.
		HashSet<ConnectionPoint> pointsChecked = new HashSet<ConnectionPoint> ();

		ConnectionPoint previousPoint = start;
		while (!solved) {
			ConstructionPieceBase nextPathPiece = null;
			pointsChecked.Add (currentPoint);

			ConnectionPoint nextPoint = null;

			List<ConnectionPoint> orderedList = new List<ConnectionPoint>();

			// The point just left joins the candidates so that the sort places it, and the next
			// edge is read relative to its position.
			orderedList.Add(previousPoint);

			List<ConstructionPieceBase> relevantPieces = GetPieces(currentPoint);

			relevantPieces.ForEach(delegate(ConstructionPieceBase dp) {
				ConnectionPoint other = dp.GetStartPoint() == currentPoint ? dp.GetEndPoint() : dp.GetStartPoint();
				if (!pointsChecked.Contains(other)) {
					if (!room.walls.Contains(dp)) {
						if (other != null) {
							orderedList.Add(other);
						}
					}
				}
			});

			Vector3 center = currentPoint.transform.position;

			// Stepping one place after or before the previous point in angular order picks the
			// neighbouring edge in the turning direction. The float result is cast to int, so
			// differences smaller than 1 compare as equal.
			orderedList.Sort(delegate (ConnectionPoint p1, ConnectionPoint p2) { return (int)CompareByAngle(center, p1.transform.position, p2.transform.position); });

			int index = orderedList.IndexOf(previousPoint);
			if (orderedList.Count > 1 && index > -1) {
				int nextIndex;
				if (clockwise) {
					nextIndex = index + 1;
				} else {
					nextIndex = index - 1;
				}
				// Index wraps at both ends. Example: with 3 candidates, the previous point at
				// index 2 and clockwise true, index 3 wraps to 0.
				if (nextIndex > orderedList.Count - 1) {
					nextIndex = 0;
				} else if (nextIndex < 0) {
					nextIndex = orderedList.Count - 1;
				}
				nextPoint = orderedList[nextIndex];
				// Landing back on the previous point means no other edge is left, so this is
				// handled as a dead end.
				if (nextPoint == previousPoint) {
					nextPoint = null;
				}

				if (nextPoint != null) {
					foreach (ConstructionPieceBase iPiece in relevantPieces) {
						if (iPiece.GetStartPoint() == nextPoint || iPiece.GetEndPoint() == nextPoint) {
							if (iPiece.GetStartPoint() == currentPoint || iPiece.GetEndPoint() == currentPoint) {
								nextPathPiece = iPiece;
							}
						}
					}
				}
			}

			if (nextPathPiece != null) {
				room.walls.Add(currentPiece);
				if (nextPoint == start) {
					solved = true;
					foundExit = true;
					room.walls.Add(nextPathPiece);
				} else {
					// Saves the current point and piece, together with the point before them, so
					// that a later dead end can resume here.
					relevantNextPathPieces.Push(new KeyValuePair<ConnectionPoint, ConstructionPieceBase>(currentPoint, currentPiece));
					previousConnectionPoints.Push(previousPoint);
					previousPoint = currentPoint;
					currentPiece = nextPathPiece;
					currentPoint = nextPoint;
					room.points.Add (currentPoint);
				}
			} else {
				// With nothing left to undo, the walk stops with foundExit false, and null is
				// returned.
				if (relevantNextPathPieces.Count == 0) {
					solved = true;
				} else {
					KeyValuePair<ConnectionPoint, ConstructionPieceBase> lastKV = relevantNextPathPieces.Pop();

					// Cuts points and walls back to the entries saved with the popped step.
					List<ConnectionPoint> newPoints = new List<ConnectionPoint>();
					foreach (ConnectionPoint p in room.points) {
						newPoints.Add (p);
						if (p == lastKV.Key) {
							break;
						}
					}

					List<ConstructionPieceBase> newPieces = new List<ConstructionPieceBase> ();
					foreach (ConstructionPieceBase pi in room.walls) {
						newPieces.Add (pi);
						if (pi == lastKV.Value) {
							break;
						}
					}

					room.points = newPoints;
					room.walls = newPieces;

					currentPiece = lastKV.Value;
					currentPoint = lastKV.Key;
					previousPoint = previousConnectionPoints.Pop();
				}
			}
		}

		// Sums (xB − xA)(yB + yA) over each edge, including the closing edge; this equals twice
		// the negated shoelace area. Example: (0,0),(0,1),(1,1),(1,0) gives 0 + 2 + 0 + 0 = 2.
		// Mathf.Sign returns 1 for 0.
		float signedArea = 0f;

		// calculate area ;)
		ConnectionPoint firstPoint = null;
		ConnectionPoint priorPoint = null;
		foreach (ConnectionPoint point in room.points) {
			if (priorPoint != null) {
				Vector3 pointA = priorPoint.transform.position;
				Vector3 pointB = point.transform.position;
				signedArea += (pointB.x - pointA.x) * (pointB.y + pointA.y);
			} else {
				firstPoint = point;
			}
			priorPoint = point;
		}
		Vector3 closingStart = priorPoint.transform.position;
		Vector3 closingEnd = firstPoint.transform.position;
		signedArea += (closingEnd.x - closingStart.x) * (closingEnd.y + closingStart.y);
		if (foundExit && solveDirection == Mathf.Sign(signedArea)) {
			return room;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Sort comparer by angle around center using only x and y: points left of center come before
	/// those at or right of it. Otherwise the sign of the cross product decides, and points on one
	/// ray sort by squared distance. Example: center (0,0), a (1,0), b (-1,0) returns 1.
	/// </summary>
	private static float CompareByAngle(Vector3 center, Vector3 a, Vector3 b) {

		if (a.x - center.x >= 0 && b.x - center.x < 0)
			return 1;
		if (a.x - center.x < 0 && b.x - center.x >= 0)
			return -1;
		// Points on the vertical line through center are ordered by y, in reverse when both lie
		// below it.
		if (a.x - center.x == 0 && b.x - center.x == 0) {
			if (a.y - center.y >= 0 || b.y - center.y >= 0)
				return a.y - b.y;
			return b.y - a.y;
		}

		// compute the cross product of vectors (center -> a) x (center -> b)
		float det = (a.x - center.x) * (b.y - center.y) - (b.x - center.x) * (a.y - center.y);
		if (det < 0)
			return 1;
		if (det > 0)
			return -1;

		// points a and b are on the same line from the center
		// check which point is closer to the center
		float d1 = (a.x - center.x) * (a.x - center.x) + (a.y - center.y) * (a.y - center.y);
		float d2 = (b.x - center.x) * (b.x - center.x) + (b.y - center.y) * (b.y - center.y);
		return d1 - d2;
	}

	/// <summary>
	/// Merges points closer than 0.1 units, keeping the first, and draws debug rays to their
	/// average. It then builds a Room from the model and calls Init after the fields are set.
	/// </summary>
	private static Room CreateRoomGraphics(Room.RoomModel room, Material mat, Material buildingMat) {

		bool first = true;
		Vector2 startPoint = new Vector2 ();
		Vector2 currentPoint = new Vector2 ();
		Vector2 pivot = Vector2.zero;

		List<ConnectionPoint> newPoints = new List<ConnectionPoint> ();
		foreach (ConnectionPoint point in room.points) {
			bool add = true;
			foreach (ConnectionPoint p in newPoints) {
				if (Vector3.Distance(p.transform.position, point.transform.position) < 0.1f) {
					add = false;
				}
			}
			if (add) {
				newPoints.Add(point);
			}
		}
		room.points = newPoints;


		foreach (ConnectionPoint point in room.points) {
			Vector3 p = point.transform.position;
			pivot += new Vector2 (p.x, p.y);
		}
		pivot /= room.points.Count;

		int debugCount = 0;

		// Rays show for 3 seconds, and green and blue drop by 0.2 per edge.
		foreach (ConnectionPoint point in room.points) {
			Vector2 newPoint = point.transform.position;

			if (first) {
				first = false;
				startPoint = newPoint;
			} else {
				Debug.DrawRay (new Vector3 (currentPoint.x, currentPoint.y, -3), newPoint - currentPoint, new Color(1, 1-debugCount*0.2f, 1-debugCount*0.2f), 3);
				debugCount++;
			}
			currentPoint = point.transform.position;
			Debug.DrawRay (new Vector3 (newPoint.x, newPoint.y, -3), pivot - newPoint, new Color(1, 1-debugCount*0.2f, 1-debugCount*0.2f), 3);
		}

		Debug.DrawRay (new Vector3 (currentPoint.x, currentPoint.y, -3), startPoint - currentPoint, new Color(1, 1-debugCount*0.2f, 1-debugCount*0.2f), 3);


		Room roomBehaviour = CreateRoomObject ();
		
		roomBehaviour.gameObject.transform.parent = GameObject.Find ("Construction").transform;

		MeshRenderer meshRenderer = roomBehaviour.GetComponent<MeshRenderer> ();
		meshRenderer.material = mat;

		roomBehaviour.buildingMat = buildingMat;

		roomBehaviour.walls = room.walls;
		roomBehaviour.points = room.points.ToArray();
		roomBehaviour.solveDirection = room.solveDirection;

		roomBehaviour.Init ();

		return roomBehaviour;
	}

	/// <summary>
	/// Creates a BackDrop object at z -0.55 with RecordableObject, MeshRenderer and Room
	/// components, and returns the Room.
	/// </summary>
	public static Room CreateRoomObject() {
		GameObject room = new GameObject ("BackDrop");
		room.AddComponent<RecordableObject> ();

		Vector3 pos = room.transform.position;
		pos.z = -0.55f;
		room.transform.position = pos;
		Vector3 scale = room.transform.localScale;
		scale.z = scale.z * 1f;
		room.transform.localScale = scale;

		room.AddComponent<MeshRenderer>();
		Room roomBehaviour = room.AddComponent<Room>();

		return roomBehaviour;
	}

	/// <summary>
	/// Returns a new inner piece that has the given piece's ends, with any end equal to cp's
	/// primary point replaced by cp.
	/// </summary>
	private static InnerConstructionPiece GetReplacedPiece(ConnectionPoint cp, ConstructionPieceBase piece) {
		InnerConstructionPiece newPiece = new InnerConstructionPiece ();
		newPiece.endPoint = piece.GetEndPoint ();
		newPiece.startPoint = piece.GetStartPoint ();
		if (newPiece.endPoint == cp.primaryPoint)
			newPiece.endPoint = cp;
		if (newPiece.startPoint == cp.primaryPoint)
			newPiece.startPoint = cp;
		return newPiece;
	}
	
	/// <summary>
	/// Lists the pieces a walk can leave cp along: cp's own pieces and inner pieces, plus those of
	/// its primary and secondary points, rewritten by GetReplacedPiece. A null cp gives an empty
	/// list.
	/// </summary>
	private static List<ConstructionPieceBase> GetPieces (ConnectionPoint cp) {
		if (cp == null)
			return new List<ConstructionPieceBase> ();

		List<ConstructionPieceBase> allPieces = new List<ConstructionPieceBase> ();
		foreach (ConstructionPiece piece in cp.pieces) {
			allPieces.Add (piece);
		}
		allPieces.AddRange (cp.innerBuildingPieces);
		if (cp.primaryPoint != null) {
			foreach (ConstructionPiece piece in cp.primaryPoint.pieces) {
				InnerConstructionPiece newPiece = GetReplacedPiece(cp, piece);
				allPieces.Add (newPiece);
			}
			foreach (ConstructionPieceBase piece in cp.primaryPoint.innerBuildingPieces) {
				InnerConstructionPiece newPiece = GetReplacedPiece(cp, piece);
				allPieces.Add(newPiece);
			}
		}
		foreach (ConnectionPoint point in cp.secondaryPoints) {
			foreach (ConstructionPiece piece in point.pieces) {
				InnerConstructionPiece newPiece = GetReplacedPiece(cp, piece);
				allPieces.Add (newPiece);
			}
			foreach (ConstructionPieceBase piece in point.innerBuildingPieces) {
				InnerConstructionPiece newPiece = GetReplacedPiece (cp, piece);
				allPieces.Add (newPiece);
			}
		}
		return allPieces;
	}
}
