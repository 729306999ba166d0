/*
 * Drives one stage of the tutorial's building steps. At wake it hides a target area and a chain of
 * guide arrows. When the tutorial enters a state listed in stateToAct, it pans and zooms the
 * camera toward this object and starts an objective counter. Each completed objective then
 * advances that counter, which first shows the target area and later hides it again. Drawn walls
 * step the arrows one by one, but only for an instance whose list includes BuildNest. A null
 * counter means no counting is in progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialRoomPlacement : GameViewBehaviour, ICompleteTutorialObjectiveHandler,
                                     IEnterTutorialStateHandler, ITutorialWallDrawnHandler
{
	int? objectiveCounter;

	public GameObject targetArea;
	public List<GameObject> arrows;
	public List<TutorialManager.TutorialState> stateToAct = new List<TutorialManager.TutorialState>();
	int wallIndex;

	void Awake()
	{
		base.Awake();
		targetArea.SetActive(false);
		foreach (var arrow in arrows)
		{
			arrow.SetActive(false);
		}
	}

	public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
	{
		// States not listed for this instance are ignored, so several placements can share the
		// same broadcasts.
		if (!stateToAct.Contains(newState)) return;

		// An instance whose list holds BuildNest is the nest placement and handles both
		// BuildFirstWalls and BuildNest. Any other instance only reacts to the first room or the
		// mana generator.
		if (stateToAct.Contains(TutorialManager.TutorialState.BuildNest))
		{
			// move camera
			if (newState == TutorialManager.TutorialState.BuildFirstWalls)
			{
				// Showing the first arrow sets the start point for OnTutorialWallDrawn, which
				// hides arrows[0] after the first wall.
				arrows[0].SetActive(true);
				// Aims 5 units below this object's position and zooms by 9, as a wider view than
				// the later BuildNest zoom of 20.
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(transform.position + new Vector3(0, -5)));
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnZoomCameraBy(9));
			}

			if (newState == TutorialManager.TutorialState.BuildNest)
			{
				// Counting starts from 0 here, so objectives completed before this state is
				// entered have no effect.
				objectiveCounter = 0;
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(transform.position));
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnZoomCameraBy(20));
			}
		}
		else if (newState == TutorialManager.TutorialState.BuildFirstRoom || newState == TutorialManager.TutorialState.BuildManaGenerator)
		{
			objectiveCounter = 0;
			BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(transform.position));
		}
	}

	public void OnTutorialObjectiveCompleted()
	{
		// Null means counting is inactive, either because no acting state has been entered yet or
		// because the hide step has been reached.
		if (objectiveCounter != null)
		{
			if (objectiveCounter != null)
				objectiveCounter = objectiveCounter + 1;

			// For the nest and the first room, the 2nd completion shows the area. For the mana
			// generator, the 1st completion shows it.
			if ((stateToAct.Contains(TutorialManager.TutorialState.BuildNest) && objectiveCounter == 2) ||
				(stateToAct.Contains(TutorialManager.TutorialState.BuildManaGenerator) && objectiveCounter == 1) ||
				(stateToAct.Contains(TutorialManager.TutorialState.BuildFirstRoom) && objectiveCounter == 2))
			{
				targetArea.SetActive(true);
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(transform.position));
			}

			// One completion after the show step, the area is hidden, for example at 3 for the
			// nest and at 2 for the mana generator.
			if ((stateToAct.Contains(TutorialManager.TutorialState.BuildNest) && objectiveCounter == 3) ||
				(stateToAct.Contains(TutorialManager.TutorialState.BuildManaGenerator) && objectiveCounter == 2) ||
				(stateToAct.Contains(TutorialManager.TutorialState.BuildFirstRoom) && objectiveCounter == 3))
			{
				targetArea.SetActive(false);
				// Resetting to null stops further completions from counting until an acting state
				// is entered again.
				objectiveCounter = null;
			}
		}
	}

	public void OnCompletePhase()
	{
	}

	public void OnTutorialCounterUpdated(int count)
	{
	}

	public void OnTutorialWallDrawn()
	{
		if (!stateToAct.Contains(TutorialManager.TutorialState.BuildNest)) return;

		// Each drawn wall hides its own arrow and shows the next; walls past the last arrow change nothing.
		wallIndex++;
		// With 3 arrows, the first wall shows arrows[1] and hides arrows[0]. The third wall raises
		// the index to 3, shows nothing and hides arrows[2].
		if (arrows.Count > wallIndex)
			arrows[wallIndex].SetActive(true);
		if (arrows.Count >= wallIndex)
			arrows[wallIndex - 1].SetActive(false);
	}
}
