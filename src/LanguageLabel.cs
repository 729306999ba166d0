/*
 * Localizes a Text label, using the text authored on it as the lookup key. The key is captured in
 * Awake, applied in Start once a language is set, and re-applied whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LanguageLabel : GameViewBehaviour, ILanguageSetHandler {
    string fieldKey;

    Text label;

    protected override void Awake () {
        base.Awake();
        label = GetComponent<Text>();
        fieldKey = label.text;
    }

    void Start () {
        if (LanguageController.hasLanguageBeenSet) {
            label.text = GetLocalizedText(fieldKey);
        }
    }

    void OnEnable () {
    }

    /// <summary>
    /// Falls back to the live label text when no key is captured yet, fetching the Text first if
    /// Awake has not run.
    /// </summary>
    public string GetFieldKey () {
        if (!string.IsNullOrEmpty(fieldKey)) {
            return fieldKey;
        }
        else {
            if (label == null) label = GetComponent<Text>();
            return label.text;
        }
    }

    #region ILanguageSetHandler implementation
    public void OnLanguageSet (LanguageController.Language oldLanguage, LanguageController.Language newLanguage) {
        label.text = GetLocalizedText(fieldKey);
    }
    #endregion

    /// <summary>
    /// Treats whatever the label shows now as the new key, so set the text to a key before calling.
    /// </summary>
    public void UpdateText () {
        fieldKey = label.text;
        label.text = GetLocalizedText(fieldKey);
    }

}
