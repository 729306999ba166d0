/*
 * Highlights a Transform, with a world flag, or a target by ID; clears a highlight by Transform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ITutorialHighlightHandler : IEventSystemHandler
{
	void OnTutorialHighlight(Transform t, bool world);
	void OnClearTutorialHighlight(Transform t);
	void OnTutorialHighlightTarget(string highlightID);
}
