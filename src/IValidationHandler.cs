/*
 * Validation starts on castle load; its end reports success, false once anything broke.
 */
using UnityEngine.EventSystems;

public interface IValidationHandler : IEventSystemHandler
{
	void OnValidationStarted(ConstructionValidator validator);
	void OnValidationEnded(ConstructionValidator validator, bool successful);
}
