/*
 * In the build view, sizes an outline canvas to a building's collider and shows one of four
 * images: validated or not, crossed with placed on a floor or not. SetBuilding re-parents the HUD
 * under the building and fits the canvas, and Update toggles the images each frame. Outside the
 * build view, both return without doing anything.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class UIRoomOutlineHud : GameViewBehaviour
{
    public Canvas canvas;
    public Image placed;
    public Image misplaced;
    public Image placedWip;
    public Image misplacedWip;
    public Image miscBlocker;

    private BuildingPiece room;

    internal BuildingPiece GetBuildingPiece()
    {
        return room;
    }

    /// <summary>
    /// Ignored outside the Build view, so the previous room stays. Passing null clears the room
    /// without moving the HUD.
    /// </summary>
    internal void SetBuilding(BuildingPiece room)
    {
        if (currentGameView != GameViewController.GameView.Build)
        {
            return;
        }

        if (room == null)
        {
            this.room = room;
            return;
        }
        
        this.room = room;

        transform.SetParent(room.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        RectTransform rt = canvas.GetComponent<RectTransform>();
        Vector2 offset = room.sizeCollider.offset;
        float width = room.sizeCollider.bounds.size.x;
        float height = room.sizeCollider.bounds.size.y;
        // The canvas edges lie half the collider size out on each side, shifted by the collider
        // offset. For example, a 4x2 collider with offset (1,0) gives offsetMin (-1,-1) and
        // offsetMax (3,1).
        rt.offsetMax = new Vector2(width / 2, height / 2) + offset;
        rt.offsetMin = new Vector2(-width / 2, -height / 2) + offset;


        // For a NEST, the blocker is shown and its top edge is pushed up to 2000 units; for other
        // types it is hidden.
        if (room.type == BuildingPiece.BuildingType.NEST)
        {
            miscBlocker.enabled = true;
            Vector2 blockerOffsetMax = miscBlocker.rectTransform.offsetMax;
            blockerOffsetMax.y = 2000;
            miscBlocker.rectTransform.offsetMax = blockerOffsetMax;
        }
        else
        {
            miscBlocker.enabled = false;
        }
    }


    // Update is called once per frame
    private void Update()
    {
        if (currentGameView != GameViewController.GameView.Build)
        {
            return;
        }
        
        if (room == null)
        {
            return;
        }

        // Exactly one of the four images ends up enabled.
        placed.enabled = room.HasBeenValidated() && room.placedToAFloor;
        misplaced.enabled = room.HasBeenValidated() && !room.placedToAFloor;
        placedWip.enabled = !room.HasBeenValidated() && room.placedToAFloor;
        misplacedWip.enabled = !room.HasBeenValidated() && !room.placedToAFloor;
    }
}
