/*
 * Tutorial progress events: an objective done, a phase completed and a new counter value.
 */
using UnityEngine.EventSystems;

public interface ICompleteTutorialObjectiveHandler : IEventSystemHandler
{
	void OnTutorialObjectiveCompleted();
	void OnCompletePhase();
	void OnTutorialCounterUpdated(int count);
}
