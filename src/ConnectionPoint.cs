/*
 * Lets the player drag a new construction piece out from a grid point, checks whether it may be
 * placed, and joins it to this point and to an end point with breakable hinge joints. The end
 * point is either an existing point or one spawned for the drag. A press starts the drag and
 * creates a preview piece. While `select` is set, Update resizes and rotates the preview each
 * frame. Release runs EndTouch, which either commits the piece or calls CancelTouch to discard it.
 * A secondary point forwards its input to its primaryPoint, and static tutorial fields can limit
 * which start and end positions are accepted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConnectionPoint : InputObject
{
	/// <summary>
	/// True from StartTouch until EndTouch commits or CancelTouch runs; Update only drives the
	/// preview while it is set.
	/// </summary>
	bool select = false;
	/// <summary>
	/// Pieces attached here at either end; EndTouch adds each placed piece to the lists of both its
	/// start and end points.
	/// </summary>
	public List<ConstructionPiece> pieces = new List<ConstructionPiece>();
	public List<ConstructionPieceBase> innerBuildingPieces = new List<ConstructionPieceBase>();
	public bool isPartOfBuilding = false;
	public bool isRoofTop = false;

	public bool isRoofEnding;
	public bool hasPieceStraightUp;
	public bool hasAdjacentHorizontal;

	/// <summary>
	/// Preview piece being dragged, its component, and the prefab it came from; the prefab's mass
	/// is the per-length base used in ContinueTouch.
	/// </summary>
	GameObject createdPiece;
	ConstructionPiece constructionPiece;
	GameObject usedTemplate;

	Vector3 touchStartPos;

	/// <summary>
	/// Longest allowed span; longer drags are scaled to Mathf.Floor(maxLength), i.e. 8 units, and
	/// then snapped to the grid.
	/// </summary>
	float maxLength = 8.98f;

	public Material lineMaterial;

	public bool isFoundation = false;
	public GameObject foundation, original, buildingGfx, roofTop;
	public string id = "";

	/// <summary>
	/// When set, mouse input on this point is forwarded here, and EndTouch snaps new pieces to this
	/// point instead.
	/// </summary>
	public ConnectionPoint primaryPoint;
    public List<ConnectionPoint> secondaryPoints = new List<ConnectionPoint>();

    /// <summary>
    /// Tutorial limits: when set, a drag must start within 0.1 of From and end within 0.1 of To.
    /// </summary>
    public static Vector2? tutorialAllowedConnectionFrom;
    public static Vector2? tutorialAllowedConnectionTo;


	/// <summary>
	/// Hides all visuals first, then re-enables them by view mode; outside build view, `original`
	/// shows only when the point has a hinge controller or is kinematic with a joint, and is not a
	/// rooftop.
	/// </summary>
	void Start()
	{
		foundation.SetActive(false);
		original.SetActive(false);
       
		if (buildingGfx)
		{
			buildingGfx.SetActive(false);
		}

		// Avoid buggy behaviour when spawning on top of a physical object in field view.
		if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.BUILD)
		{
			if (buildingGfx)
			{
				buildingGfx.SetActive(true);
			}
		}
		else
		{
            
			// Points holding a building joint controller refuse edits in DoOnDoubleClick.
			isPartOfBuilding = GetComponents<BreakableBuildingJointController>().Length > 0;
			if (GetComponents<BreakableHingeJointController>().Length > 0 || (GetComponent<Rigidbody2D>().isKinematic && 
				GetComponents<Joint2D>().Length > 0))
			{
				if (!isRoofTop)
				{
					original.SetActive(true);
				}
			}
		}

		// A fresh GUID is assigned only when no id was preset, so saved ids survive.
		if (id.Length == 0)
		{
			id = System.Guid.NewGuid().ToString();
		}

		roofTop.SetActive(isRoofTop);
	}

	void Update()
	{
		if (select)
		{
			// A second finger aborts the drag, so multi-touch gestures never place a piece.
			if (Input.touchCount > 1)
			{
				CancelTouch();
			}
			else
			{
				Vector3 clickPoint = Helper.RoundPositionToGrid(Helper.MousePosOnGrid());
				ContinueTouch(clickPoint);
			}
		}
	}

	/// <summary>
	/// Removes the joints to the dying piece's body, drops it from pieces, then lets the point
	/// decide whether it should remove itself.
	/// </summary>
	public void RemovePieceConnection(DestroyablePiece piece)
	{
		RemoveJointsForThis(piece.GetComponent<Rigidbody2D>());
		ConstructionPiece constPiece = piece as ConstructionPiece;
		
		if (constPiece != null)
		{
			pieces.Remove(constPiece);
		}
		CheckFoundationAndShouldDie(true);
	}

	/// <summary>
	/// Destroys each joint controller here whose joint targets the given body; joints to other
	/// bodies stay.
	/// </summary>
	protected void RemoveJointsForThis(Rigidbody2D rigid)
	{
		foreach (var jointController in GetComponents<BreakableJointController>())
		{
			if (jointController.GetJoint().connectedBody == rigid)
			{
				jointController.DestroyThis();
			}
		}
	}

	// Check if this point is necessary to keep.
	public void CheckFoundationAndShouldDie(bool pieceDying)
	{
		// The point is destroyed when shouldDie is false or it has no pieces, and only if its body
		// is not kinematic. With pieceDying false that means zero joint controllers; with true, at
		// most one. Example: pieceDying true, one controller and two pieces gives shouldDie false,
		// so the point is destroyed.
		int pieceCount = GetComponents<BreakableJointController>().Length;		
		bool shouldDie = !pieceDying ? pieceCount != 0 : pieceCount > 1;

		bool hasPieces = (pieces.Count > 0);

		if (!shouldDie || !hasPieces)
		{
			if (!GetComponent<Rigidbody2D>().isKinematic)
			{
				DestroyPoint();
			}
		}
	}

	/// <summary>
	/// Returns the far endpoint of each attached piece, in the order of pieces.
	/// </summary>
	public List<ConnectionPoint> GetAllConnectedPoints()
	{
		List<ConnectionPoint> cPoints = new List<ConnectionPoint>();

		foreach (var piece in pieces)
		{
			if (piece.startPoint == this)
			{
				cPoints.Add(piece.endPoint);
			}
			else
			{
				cPoints.Add(piece.startPoint);
			}
		}

		return cPoints;
	}

	/// <summary>
	/// Unlinks both directions of the primary/secondary grouping by destroying joints that
	/// reference this body, then destroys the object.
	/// </summary>
	public void DestroyPoint()
	{
		ConstructionValidator.MaybeReportInvalid(transform);

		// Remove ourselves from our parent point.
		if (primaryPoint != null)
		{
			primaryPoint.RemoveJointsForThis(GetComponent<Rigidbody2D>());
			primaryPoint.secondaryPoints.Remove(this);
		}

		// Remove all children points
		foreach (var child in this.secondaryPoints)
		{
			child.RemoveJointsForThis(GetComponent<Rigidbody2D>());
			child.primaryPoint = null;
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// With fewer than two touches, a secondary forwards to its primary, so a drag always starts at
	/// the primary's own position rather than at the click.
	/// </summary>
	protected override void DoOnMouseDown()
	{
		if (!TogglePhysics.GetSingleton().showConnectionPoints)
		{
			return;
		}

		Vector3 clickPoint = Helper.RoundPositionToGrid(Helper.MousePosOnGrid());

		if (Input.touchCount < 2)
		{
			clickPoint.z = transform.position.z;
			
			if (primaryPoint != null)
			{
				primaryPoint.DoOnMouseDown();
			}
			else
			{
				StartTouch(transform.position);
			}
		}
	}

	/// <summary>
	/// Forwarded like mouse down, so the point that began the drag also ends it.
	/// </summary>
	protected override void DoOnMouseUp()
	{
		if (primaryPoint != null)
		{
			primaryPoint.DoOnMouseUp();
			return;
		}

        if (select)
		{
			Vector3 clickPoint = Helper.RoundPositionToGrid(Helper.MousePosOnGrid());
			EndTouch(clickPoint);
		}
	}

	void StartTouch(Vector3 clickPoint)
	{
	    if (tutorialAllowedConnectionFrom.HasValue && Vector2.Distance(tutorialAllowedConnectionFrom.Value, transform.position) > 0.1f)
	    {
	        return;
	    }

		touchStartPos = clickPoint;
		select = true;

		// The preview uses the currently selected piece type and is parented under the object
		// named "Construction"; type is set before Init.
		usedTemplate = ConstructionSingleton.GetSingleton().GetPiecePrefab(ConstructionSingleton.GetSingleton().selectedPieceType);
		createdPiece = Instantiate(usedTemplate);
		createdPiece.transform.parent = GameObject.Find("Construction").transform;
		createdPiece.transform.position = touchStartPos;

		constructionPiece = createdPiece.GetComponent<ConstructionPiece>();
		createdPiece.GetComponent<ConstructionPiece>().type = ConstructionSingleton.GetSingleton().selectedPieceType;
		createdPiece.GetComponent<ConstructionPiece>().Init();
	}

	void ContinueTouch(Vector3 clickPoint)
	{
		// Vertical-only pieces keep the start x, so dragging sideways cannot tilt them.
		if (createdPiece.GetComponent<ConstructionPiece>().onlyVertical)
		{
			clickPoint.x = touchStartPos.x;
		}

		Vector3 pieceVector = clickPoint - touchStartPos;
		pieceVector.z = 0;         

		float length = Mathf.Sqrt(pieceVector.y * pieceVector.y + pieceVector.x * pieceVector.x);

		// Example: start (0,0), drag to (12,0): length 12 exceeds 8.98, so the point is scaled by
		// 8/12 to (8,0).
		if (length > maxLength) 
		{
			clickPoint = touchStartPos + pieceVector * (Mathf.Floor(maxLength) / length); 
			clickPoint = Helper.RoundPositionToGrid(clickPoint);
		}

		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IWallRangeHandler>((x,y) => x.OnShowWallRange(transform.position, clickPoint, ConstructionSingleton.GetSingleton().selectedPieceType));

		pieceVector = clickPoint - touchStartPos;    
		length = Mathf.Sqrt(pieceVector.y * pieceVector.y + pieceVector.x * pieceVector.x);

		constructionPiece.SetLength(length);
		// The preview sits at the midpoint; adding 90 to the vector's angle aligns the piece's own
		// y axis with it, so a horizontal drag gives rotation 90.
		createdPiece.transform.position = touchStartPos + pieceVector / 2f;

		float angle = Mathf.Atan2(pieceVector.y, pieceVector.x) * 180 / Mathf.PI;
		constructionPiece.SetRotation(angle + 90);

		if (length > 0)
		{
			// Mass grows with length (template mass × length × 4) and is left unchanged at zero
			// length.
			createdPiece.GetComponent<Rigidbody2D>().mass = usedTemplate.GetComponent<Rigidbody2D>().mass * length * 4;
		}
		Debug.DrawRay(touchStartPos, pieceVector, Color.red);
	} 

	/// <summary>
	/// Collects the building joint controllers of the point, its primary and its non-null
	/// secondaries, so EndTouch can compare the bodies they connect to.
	/// </summary>
	private static List<BreakableBuildingJointController> GetAllConnectedBuildingJoints(ConnectionPoint point)
	{
		List<BreakableBuildingJointController> list = new List<BreakableBuildingJointController>();

		list.Add(point.GetComponent<BreakableBuildingJointController>());

		if (point.primaryPoint != null)
		{
			list.Add(point.primaryPoint.GetComponent<BreakableBuildingJointController>());
		}

		foreach (var secondary in point.secondaryPoints)
		{
			if (secondary == null)
				continue;
				BreakableBuildingJointController buildingJoint = secondary.GetComponent<BreakableBuildingJointController>();

				if (buildingJoint != null)
				{
					list.Add(buildingJoint);
				}
		}
		list.Remove(null);
		return list;
	}

	/// <summary>
	/// Runs a chain of checks, and each failure calls CancelTouch and returns. Only when every
	/// check passes is the piece charged to inventory, linked to both points and hinged at each
	/// end.
	/// </summary>
	void EndTouch(Vector3 clickPoint)
	{
	    if (tutorialAllowedConnectionTo.HasValue && Vector2.Distance(clickPoint, tutorialAllowedConnectionTo.Value) > 0.1f)
	    {
	        CancelTouch();
            return;
	    }

		if (createdPiece.GetComponent<ConstructionPiece>().onlyVertical)
		{
			clickPoint.x = touchStartPos.x;
		}

		// Rejects the drag when inventory cannot pay for the type or when the release is below y
		// -4.5.
		if (!ConstructionInventory.GetSingleton().CanBuild(createdPiece.GetComponent<ConstructionPiece>().type) ||
			clickPoint.y < -4.5f)
		{
			CancelTouch();
			return;
		}

		Vector3 pieceVector = clickPoint - touchStartPos;    

		float length = Mathf.Sqrt(pieceVector.y * pieceVector.y + pieceVector.x * pieceVector.x);

		if (length > maxLength) 
		{
			clickPoint = touchStartPos + pieceVector * (Mathf.Floor(maxLength) / length); 
			clickPoint = Helper.RoundPositionToGrid(clickPoint);
		}

		GameObject newConnectPoint = null;

		// search for endpoint nearby
		foreach (ConnectionPoint conPoint in GameObject.FindObjectsOfType<ConnectionPoint>())
		{
			// Snaps to any other point within 0.5 of the release, resolving a secondary to its
			// primary.
			if (conPoint.GetInstanceID() != GetInstanceID() &&
				Vector3.Distance(clickPoint, conPoint.transform.position) < 0.5f)
			{
				newConnectPoint = conPoint.primaryPoint != null ? conPoint.primaryPoint.gameObject : conPoint.gameObject;
				break;
			}
		}
		
		// If any joint in this point's group and any in the target's group connect to the same
		// body, both ends already belong to one building, so the piece is refused.
		if (newConnectPoint != null) {
			var myPoints = GetAllConnectedBuildingJoints(this);
			
			var newPoints = GetAllConnectedBuildingJoints(newConnectPoint.GetComponent<ConnectionPoint>());
			
			foreach (BreakableBuildingJointController a in myPoints)
			{
				foreach (BreakableBuildingJointController b in newPoints)
				{
					if (a.controlledJoint.connectedBody == b.controlledJoint.connectedBody)
					{
						CancelTouch(newConnectPoint);
						return;		
					}
				}
			}
		}
		
		// Fail building pieces before we attempt any constraining lengths or destroying of pieces.
		
		if (newConnectPoint != null && Vector3.Distance(transform.position, newConnectPoint.transform.position) < 1.9f ||
			newConnectPoint == null && Vector3.Distance(transform.position, clickPoint) < 1.9f)
		{
			// Spans under 1.9 units, to an existing point or to the release position, are refused.
			CancelTouch(newConnectPoint);
			return;
		}

		if (newConnectPoint == null)
		{
			// A spawned end point is non-kinematic, so CancelTouch can later remove it when it
			// ends up with no pieces.
			newConnectPoint = Instantiate(ConstructionSingleton.GetSingleton().GetConnectionPointPrefab());
			newConnectPoint.transform.parent = GameObject.Find("Construction").transform;
			newConnectPoint.transform.position = clickPoint;
			newConnectPoint.GetComponent<Rigidbody2D>().isKinematic = false;
		}
		else
		{
			// Only an existing point can be out of range here; a spawned point uses the already
			// clamped position.
			if (Vector3.Distance(newConnectPoint.transform.position, transform.position) > maxLength)
			{
				CancelTouch(newConnectPoint);
				return;
			}
		}

		if (Helper.IsClose(newConnectPoint.transform.position.y, -4f))
		{
			// A piece with both ends on the ground line y = -4 is refused.
			if (Helper.IsClose(transform.position.y, -4f))
			{
				CancelTouch(newConnectPoint);
				return;
			}
		}
		
		// Avoid building conflicting/intersecting pieces.
		foreach (ConstructionPiece piece in GameObject.FindObjectsOfType(typeof(ConstructionPiece)))
		{
			// Refuses any crossing with an existing complete piece other than the preview.
			if (piece.gameObject != createdPiece && piece.startPoint != null && piece.endPoint != null)
			{
				if (Helper.DoLinesIntersect(
						transform.position, 
						newConnectPoint.transform.position,
						piece.startPoint.transform.position,
						piece.endPoint.transform.position))
				{
					CancelTouch(newConnectPoint);
					return;
				}
				
				// Same endpoints in either order means a duplicate; a same-type piece is upgraded
				// when inventory allows, and the preview is discarded either way.
				if (piece.startPoint.transform.position == transform.position && piece.endPoint.transform.position == newConnectPoint.transform.position ||
				    piece.endPoint.transform.position == transform.position && piece.startPoint.transform.position == newConnectPoint.transform.position)
				{
					if (piece.type == createdPiece.GetComponent<ConstructionPiece>().type && ConstructionInventory.GetSingleton().CanUpgrade(piece))
					{
						ConstructionInventory.GetSingleton().Upgrade(piece);	
					}	
					
					CancelTouch(newConnectPoint);
					return;
				}
			}
		}
		
		// Check if there are any roomtiles there
		int layerMask = 1 << LayerMask.NameToLayer("Rooms");
		
		// Sweeps a 0.2-radius circle along the whole span against the "Rooms" layer; any hit
		// refuses the piece.
		RaycastHit2D hit = Physics2D.CircleCast(transform.position, 0.2f,  newConnectPoint.transform.position- transform.position,
		                                              Vector3.Distance(transform.position, newConnectPoint.transform.position), layerMask);

		if (hit)
		{
			CancelTouch(newConnectPoint);
			return;
		}

		foreach (ConnectionPoint otherPoint in GameObject.FindObjectsOfType<ConnectionPoint>())
		{
			var point1 = this;
			var point2 = newConnectPoint.GetComponent<ConnectionPoint>();

			// Ignore lines that are already connected.
			if (otherPoint.primaryPoint == point2 || point2.primaryPoint == otherPoint || point1.primaryPoint == otherPoint || otherPoint.primaryPoint == point1)
			{
				continue;
			}
			
			if (otherPoint != point1 &&
			    otherPoint != point2)
			{                    
				// A point lies on the segment when its distances to both ends add up to the span.
				// Example: ends (0,0) and (4,0), point (2,0): 2+2-4 = 0, refused; point (2,1):
				// about 4.47-4 = 0.47, allowed.
				bool isIntersecting = Mathf.Abs(Vector3.Distance(point1.transform.position, otherPoint.transform.position) +
				                                Vector3.Distance(point2.transform.position, otherPoint.transform.position) -
				                                Vector3.Distance(point1.transform.position, point2.transform.position)) < 0.1f;
				if (isIntersecting)
				{
					CancelTouch(newConnectPoint);
					return;
				}
			}
		}

		foreach (ConstructionPiece wall in GameObject.FindObjectsOfType<ConstructionPiece>())
		{
			if (wall == createdPiece.GetComponent<ConstructionPiece>()) 
			{
				continue;
			}		

			ConnectionPoint wallStart = wall.startPoint;
			ConnectionPoint wallEnd = wall.endPoint;

			if ((wallStart == null) || (wallEnd == null))
			{
				continue;
			}	

			ConnectionPoint newPoint = newConnectPoint.GetComponent<ConnectionPoint>();

			if (newPoint != wallStart &&
				newPoint != wallEnd)
			{                    
				// The same test applied the other way: refuses a new end point that lies on an
				// existing wall.
				bool isIntersecting = Mathf.Abs(Vector3.Distance(wallStart.transform.position, newPoint.transform.position) +
					Vector3.Distance(wallEnd.transform.position, newPoint.transform.position) - 
					Vector3.Distance(wallStart.transform.position, wallEnd.transform.position)) < 0.1f;
				if (isIntersecting)
				{
					CancelTouch(newConnectPoint);
					return;
				}
			}
		}

		foreach (BuildingPiece buildingPiece in GameObject.FindObjectsOfType<BuildingPiece>())
		{
			Vector3 minimum = buildingPiece.sizeCollider.bounds.min;
			Vector3 maximum = buildingPiece.sizeCollider.bounds.max;
			
			Vector3 lineStart = transform.position;
			Vector3 lineEnd = newConnectPoint.transform.position;

			// Refuses an end strictly inside a building's size bounds.
			if (lineEnd.x > minimum.x && lineEnd.x < maximum.x && lineEnd.y > minimum.y && lineEnd.y < maximum.y)
			{
				CancelTouch(newConnectPoint);
				return;
			}

			Vector3 bottomRight = new Vector3(maximum.x, minimum.y);
			Vector3 bottomLeft = new Vector3(minimum.x, minimum.y);

			// Only the bottom edge of the bounds is tested for crossing.
			bool didIntersect = Helper.DoLinesIntersect(bottomRight, bottomLeft, lineStart, lineEnd);

			if (didIntersect) {
				CancelTouch(newConnectPoint);
				return;	
			}

		}


		// Re-runs the preview layout toward the final end point so length, rotation and mass match
		// the actual span.
		ContinueTouch(newConnectPoint.transform.position);

		ConstructionInventory.GetSingleton().Build(createdPiece.GetComponent<ConstructionPiece>());

		if (constructionPiece != null)
		{
			constructionPiece.startPoint = this;
			constructionPiece.endPoint = newConnectPoint.GetComponent<ConnectionPoint>();
			pieces.Add(constructionPiece);
			constructionPiece.endPoint.pieces.Add(constructionPiece);
		}

		// One hinge at each end of the piece: +half length on this point's side, -half on the end
		// point's side; both use the piece's break and motor settings.
		HingeJoint2D joint = gameObject.AddComponent<HingeJoint2D>();
		joint.connectedBody = createdPiece.GetComponent<Rigidbody2D>();
		joint.connectedAnchor = new Vector3(0,constructionPiece.pieceLength * 0.5f);

		BreakableHingeJointController hingeControl = gameObject.AddComponent<BreakableHingeJointController>();
		hingeControl.controlledJoint = joint;
		hingeControl.breakForce = constructionPiece.hingeBreakForce;
		hingeControl.breakAngle = constructionPiece.hingeBreakAngle;
		hingeControl.motorTorque = constructionPiece.hingeMotorTorque;
		
		
		HingeJoint2D joint2 = newConnectPoint.AddComponent<HingeJoint2D>();
		joint2.connectedBody = createdPiece.GetComponent<Rigidbody2D>();
		joint2.connectedAnchor = new Vector3(0,constructionPiece.pieceLength * -0.5f);

		BreakableHingeJointController hingeControl2 = newConnectPoint.AddComponent<BreakableHingeJointController>();
		hingeControl2.controlledJoint = joint2;
		hingeControl2.breakForce = constructionPiece.hingeBreakForce;
		hingeControl2.breakAngle = constructionPiece.hingeBreakAngle;
		hingeControl2.motorTorque = constructionPiece.hingeMotorTorque;
		
		ConstructionPiece placedPiece = constructionPiece;
		// Clearing state stops Update from moving the placed piece.
		createdPiece = null;
		constructionPiece = null;
		select = false;

		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IWallRangeHandler>((x,y) => x.OnHideWallRange());

		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IPiecePlacedHandler>((x,y) => x.OnPiecePlaced(placedPiece));

		if (tutorialAllowedConnectionFrom.HasValue)
		{
		    GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ITutorialWallDrawnHandler>((x, y) => x.OnTutorialWallDrawn());
		}
	}

	/// <summary>
	/// Destroys the preview, then re-checks the candidate end point with pieceDying false; a
	/// spawned point with no pieces is removed unless it is kinematic.
	/// </summary>
	void CancelTouch(GameObject newConnectPoint = null)
	{
		Destroy(createdPiece);
		createdPiece = null;
		constructionPiece = null;
		select = false;

		// Remove unnecessary connection point.
		if (newConnectPoint != null)
		{
			newConnectPoint.GetComponent<ConnectionPoint>().CheckFoundationAndShouldDie(false);
		}

		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IWallRangeHandler>((x, y) => x.OnHideWallRange());
	}

	/// <summary>
	/// Edits are allowed only after the tutorial is done, in build view, and on points that are not
	/// part of a building; any drag is cancelled first.
	/// </summary>
	protected override void DoOnDoubleClick()
	{
		if (primaryPoint != null)
		{
			primaryPoint.DoOnDoubleClick();
			return;
		}

		// Lock
		if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done)
		{
			return;
		}

		CancelTouch();

		if (GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD || isPartOfBuilding)
		{
			return;
		}

		Vector3 mousePos = Helper.MousePosOnGrid();
		mousePos.z = 0;

		Vector3 pointPos = transform.position;
		pointPos.z = 0;

		// DELETE point
		if (Vector3.Distance(mousePos, pointPos) < 0.3f)
		{
			// Foundation points stay, but all their pieces are still deleted; the loop runs over a
			// copy because deletion may change pieces.
			if (!isFoundation)
			{
				Destroy(this.gameObject);
			}
			
			foreach (ConstructionPiece piece in pieces.ToArray())
			{
				piece.DoDeletePiece();
			}
		}
		else
		{
			// delete the piece under the cursor
			int layerMask = 1 << LayerMask.NameToLayer("Pieces");
			// Deletes only pieces attached to this point whose collider is under the cursor, at
			// most one per collider.
			var overlaps = Physics2D.OverlapPointAll(mousePos, layerMask);
			foreach (Collider2D collider in overlaps)
			{
				foreach (ConstructionPiece piece in pieces)
				{
					if (collider.gameObject == piece.gameObject)
					{
                      piece.DoDeletePiece();
						break;
					}
				}
			}
		}
	}

	public void SetAsRoofTop()
	{
		// Shows the rooftop visual in place of `original`; Start applies the same flag when the
		// point loads.
		isRoofTop = true;
		original.SetActive(false);
		roofTop.SetActive(true);
	}

    public static void OnTutorialSetAllowedConnection(Vector2 from, Vector2 to)
    {
        // Sets both limits together; OnClearAllowedConnection resets both to unrestricted.
        tutorialAllowedConnectionFrom = from;
        tutorialAllowedConnectionTo = to;
    }

    public static void OnClearAllowedConnection()
    {
        tutorialAllowedConnectionFrom = null;
        tutorialAllowedConnectionTo = null;
    }
}
