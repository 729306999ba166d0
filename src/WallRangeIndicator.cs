/*
 * Shows a range indicator while a wall is being placed. It moves itself to the given point,
 * activates the root for the piece type and moves a target marker. During the first-walls tutorial
 * with wood, a small wood root is shown instead, rotated toward the tutorial's allowed connection
 * and nudged according to the wall count. fixedPlacement limits each nudge to once per wall, and
 * OnTutorialWallDrawn clears it. Start hides everything.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WallRangeIndicator : GameViewBehaviour, ITutorialWallDrawnHandler, IWallRangeHandler
{
    public GameObject woodRoot;
    public GameObject stoneRoot;
    public GameObject smallWoodRoot;

	public GameObject target;

    /// <summary>
    /// Keeps each position nudge to a single application until OnTutorialWallDrawn resets it.
    /// </summary>
    bool fixedPlacement = false;

	// Use this for initialization
	void Start ()
	{
		OnHideWallRange ();
	}
	
	public void OnShowWallRange (Vector2 world, Vector2 targetPosition, ConstructionPiece.PieceType pieceType)
	{
		transform.position = world;

        // This only runs while the small root is inactive, so rotation and offsets are set when it
        // first appears. Later calls only move the target until OnHideWallRange deactivates it
        // again.
        if (TutorialManager.tutorialState == TutorialManager.TutorialState.BuildFirstWalls && pieceType == ConstructionPiece.PieceType.WOOD && !smallWoodRoot.activeSelf)
        {
            // Both are nullable; .Value throws if either is unset, so this branch needs the
            // tutorial to have set both.
            Vector2 startPos = ConnectionPoint.tutorialAllowedConnectionFrom.Value;
            Vector2 endPos = ConnectionPoint.tutorialAllowedConnectionTo.Value;

            Vector3 eulerangles = smallWoodRoot.transform.eulerAngles;
            // Vector2.Angle is unsigned, 0 to 180: a connection pointing right turns clockwise,
            // so its angle is negated.
            eulerangles.z = Vector2.Angle(Vector2.up, endPos - startPos) * (endPos.x > startPos.x ? -1 : 1);
            // For example, from (0,0) to (1,1) the angle is 45, and z becomes -45.
            smallWoodRoot.transform.eulerAngles = eulerangles;

            smallWoodRoot.SetActive(true);
            Debug.Log("UIBuild.wallCount: " + UIBuild.wallCount);
            if (UIBuild.wallCount == 0 && !fixedPlacement)
            {
                fixedPlacement = true;
                smallWoodRoot.transform.localPosition += new Vector3(-0.290f, 0.370f);
            }
            // This subtracts the same vector that count 0 adds, so if both have run, the root is
            // back at its starting local offset.
            if (UIBuild.wallCount == 2 && !fixedPlacement)
            {
                fixedPlacement = true;
                smallWoodRoot.transform.localPosition -= new Vector3(-0.290f, 0.370f);
            }
            // Count 3 shifts in world space rather than local space. The 0.75 y scale is applied
            // on every such call, not only once.
            if (UIBuild.wallCount == 3)
            {
                if (!fixedPlacement)
                {
                    fixedPlacement = true;
                    smallWoodRoot.transform.position += new Vector3(1.5f,-1f);
                }
                Vector3 scale = smallWoodRoot.transform.localScale;
                scale.y = 0.75f;
                smallWoodRoot.transform.localScale = scale;
            }
        }
        else if (TutorialManager.tutorialState != TutorialManager.TutorialState.BuildFirstWalls && pieceType == ConstructionPiece.PieceType.WOOD && !woodRoot.activeSelf)
        {
            woodRoot.SetActive(true);
        }
        else if (pieceType == ConstructionPiece.PieceType.STONE && !stoneRoot.activeSelf)
        {
            stoneRoot.SetActive(true);
        }

        // The target is shown and moved for every piece type, not only the types handled above.
        if (!target.activeSelf)
        {
            target.SetActive(true);
        }

		target.transform.position = targetPosition;
	}

	public void OnHideWallRange ()
	{
        woodRoot.SetActive(false);
        stoneRoot.SetActive(false);
        target.SetActive(false);
        smallWoodRoot.SetActive(false);
    }

    public void OnTutorialWallDrawn()
    {
        fixedPlacement = false;
    }
}
