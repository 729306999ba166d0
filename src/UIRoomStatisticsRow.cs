/*
 * Fills one statistics row: shows the row, sets its icon and amount, and sets its label to
 * localized text followed by a colon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRoomStatisticsRow : MonoBehaviour {
    public Image image;
    public Text description;
    public Text amount;

    public void SetRow(Sprite sprite, string descriptionLanguageKey, string amount) {
        gameObject.SetActive(true);
        image.sprite = sprite;
        description.text = GameViewBehaviour.GetLocalizedText(descriptionLanguageKey) + ":";
        this.amount.text = amount;
    }
}
