/*
 * Labels one construction piece with a localized stress warning and colour, and keeps the label
 * anchored above that piece every frame. Once the piece is gone it calls the owner's callback
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeakPointHud : GameViewBehaviour
{
    ConstructionPiece piece;

	public Text label;
    public Image exclamation;

    System.Action<UIWeakPointHud> onPieceDestroyed;

    public void SetConstructionPiece(ConstructionPiece piece, float stressLevel, System.Action<UIWeakPointHud> onPieceDestroyed)
	{
		this.piece = piece;
		
		this.onPieceDestroyed = onPieceDestroyed;

        // Stress maps to five bands. For example, 0.45 gives 2.25, floored to 2, which is
        // "flimsy". Stress of 0.8 or more, or any negative stress, falls outside 0 to 3 and takes
        // the default "dangerous".
        int weakness = Mathf.FloorToInt(stressLevel * 5);

        string warning = string.Empty;
        Color color = Color.white;

        switch (weakness)
        {
            case 0:
                warning = "validate.weak_point.supporting";
                color = Color.green;
                break;

            case 1:
                warning = "validate.weak_point.decent";
                color = Color.yellow;
                break;

            case 2:
                warning = "validate.weak_point.flimsy";
                // A colour halfway between yellow and red.
                color = Color.yellow * 0.5f + Color.red * 0.5f;
                break;

            case 3:
                warning = "validate.weak_point.weak";
                color = Color.red;
                break;

            default:
                warning = "validate.weak_point.dangerous";
                color = Color.red;
                break;
        }


        label.text = GetLocalizedText(warning);
        label.color = color;

        // Shown from band 2 ("flimsy") upward.
        exclamation.enabled = weakness >= 2;
	}
	
	void Update()
	{
		// Unity's equality reports a destroyed piece as null. The callback is cleared after it
		// runs so it fires only once, although Update keeps running.
		if (piece == null)
		{
			if (onPieceDestroyed != null)
			{
				onPieceDestroyed(this);
				onPieceDestroyed = null;
			}
			
			return;
		}
		
        AnchorUIElementToWorldSpace(transform, piece.transform, 0f, 100f, 0.5f, 1.25f);
	}
}
