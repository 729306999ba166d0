/*
 * Draws two grids of sprite squares for building mode and fades them according to the layer of the
 * chosen room. Start builds a fixed back grid, which FixedUpdate keeps snapped under the camera.
 * It also builds an underground grid sized to, and centred on, the construction singleton's
 * underground build area. Room events then set the sprite alpha: a selected or newly built room
 * lights the grid of its own layer, and a moved room dims both.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditGrid : GameViewBehaviour, IRoomMoveHandler, IBuildRoomHandler {
    public GameObject gridPrefab;
    public Camera cameraToFollow;
    public GameObject backGrid;
    public GameObject undergroundGrid;

    private List<SpriteRenderer> undergroundSprites = new List<SpriteRenderer>();
    private List<SpriteRenderer> backGridSprites = new List<SpriteRenderer>();


    void Start()
    {
        // 22 by 16 squares spaced 8 apart; because FixedUpdate re-snaps this grid to the camera,
        // this fixed set covers the view wherever it moves.
        for (var x = -11; x < 11; x++)
        {
            for(var y = -8; y < 8; y++)
            {
                var square = Instantiate<GameObject>(gridPrefab);
                square.SetActive(true);
                square.transform.SetParent(backGrid.transform);
                square.transform.localPosition = new Vector3(x*8-2, y*8, 0.0f);
                backGridSprites.Add(square.GetComponent<SpriteRenderer>());
            }
        }

        var boxArea = ConstructionSingleton.GetSingleton().undergroundBuildArea;
        var width = (int)(boxArea.size.x/8);
        var height = (int)(boxArea.size.y/8);

        var pos = undergroundGrid.transform.position;
        pos.x = boxArea.bounds.center.x;
        pos.y = boxArea.bounds.center.y;
        undergroundGrid.transform.position = pos;

        // Integer division sets the cell count; e.g. an area 48 by 32 gives 6 by 4 squares at
        // local x from -20 to 20, centred by the +4 offset.
        for (var x = -width/2; x < width/2; x++)
        {
            for (var y = -height/2; y < height/2; y++)
            {
                var square = Instantiate<GameObject>(gridPrefab);
                square.SetActive(true);
                square.transform.SetParent(undergroundGrid.transform);
                square.transform.localPosition = new Vector3(x * 8+4, y * 8+4, 0.0f);
                undergroundSprites.Add(square.GetComponent<SpriteRenderer>());
            }
        }
        // Both grids start dimmed; OnRoomMoved does not read its argument, so null is accepted.
        OnRoomMoved(null);
    }

    void FixedUpdate()
    {
        
        var camPosition = cameraToFollow.transform.position;
        // Rounds to the nearest multiple of 8, the cell size; e.g. camera x 13 gives 16, so the
        // squares stay on the same world cells.
        backGrid.transform.position = new Vector3(Mathf.Round(camPosition.x * 0.125f) / 0.125f,
                                                    Mathf.Round(camPosition.y * 0.125f) / 0.125f, backGrid.transform.position.z);
                                                      

    }

    private void Colorize(SpriteRenderer renderer, bool active)
    {
        var renderColor = renderer.color;
        renderColor.a = active ? 0.8f : 0.3f;
        renderer.color = renderColor;
    }

    public void OnRoomBuilt(BuildingPiece room)
    {
        OnRoomSelected(room);
    }

    public void OnRoomSelected(BuildingPiece room)
    {
        undergroundSprites.ForEach(x => Colorize(x, room.isUnderground));
        backGridSprites.ForEach(x => Colorize(x, !room.isUnderground));
        
    }

    public void OnRoomMoveStarted(BuildingPiece room)
    {
    }

    public void OnRoomMoved(BuildingPiece room)
    {
        undergroundSprites.ForEach(x => Colorize(x, false));
        backGridSprites.ForEach(x => Colorize(x, false));
    }
}
