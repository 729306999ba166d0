/*
 * Told after LanguageController has loaded the new language's texts, with old and new language.
 */
using UnityEngine.EventSystems;

public interface ILanguageSetHandler : IEventSystemHandler
{
	void OnLanguageSet(LanguageController.Language oldLanguage, LanguageController.Language newLanguage);
}
