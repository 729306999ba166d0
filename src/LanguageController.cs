using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts by key for the current language, read from Resources/Languages/&lt;Language&gt;.txt
/// ("key=text" lines, "\n" for a line break). A key with no text returns the key itself.
/// </summary>
public class LanguageController : GameViewBehaviour
{
	public enum Language
	{
		English
	}

	public static bool hasLanguageBeenSet = false;

	/// <summary>
	/// Every occurrence of a variable name in a text is replaced by its value, e.g.
	/// "%TUTORIAL_COUNTER".
	/// </summary>
	public static Dictionary<string, string> textVariables = new Dictionary<string, string>();

	public Language language = Language.English;

	private Dictionary<string, string> texts = new Dictionary<string, string>();

	protected override void Awake()
	{
		base.Awake();
		languageController = this;
		SetLanguage(language);
	}

	/// <summary>
	/// Labels already awake are told through ILanguageSetHandler; later ones read the texts in
	/// their Start.
	/// </summary>
	public void SetLanguage(Language newLanguage)
	{
		Language oldLanguage = language;
		language = newLanguage;
		texts.Clear();
		TextAsset asset = (TextAsset)Resources.Load("Languages/" + newLanguage);
		if (asset != null)
		{
			foreach (string line in asset.text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
				{
					texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
				}
			}
		}
		hasLanguageBeenSet = true;
		BroadcastToAllGameObjectsWithInterface<ILanguageSetHandler>((x, y) => x.OnLanguageSet(oldLanguage, newLanguage));
	}

	public string GetText(string key)
	{
		string text;
		if (key == null || !texts.TryGetValue(key, out text))
		{
			return key;
		}
		foreach (KeyValuePair<string, string> variable in textVariables)
		{
			text = text.Replace(variable.Key, variable.Value);
		}
		return text;
	}
}
