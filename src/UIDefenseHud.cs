/*
 * Reparents this HUD onto a shooting defense and sizes its canvas from the defense's maximum
 * range.
 */
using UnityEngine;

public class UIDefenseHud : GameViewBehaviour 
{
	private ShootingDefense defense;
	public Canvas canvas;

	internal void SetDefense(ShootingDefense defense)
	{
		// A null defense only clears the reference; the HUD keeps its current parent and size.
		if(defense == null)
		{
			this.defense = defense;
			return;
		}

		this.defense = defense;
		transform.SetParent(defense.transform);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		
		var canvasTransform = canvas.GetComponent<RectTransform>();
		var range = defense.maxRange;
		
		// The canvas edges sit maxRange beyond its anchors on every side, so a range of 5 widens
		// it by 10 units in each axis.
		canvasTransform.offsetMax = new Vector2(range, range);
		canvasTransform.offsetMin = new Vector2(-range, -range);
	}
}
