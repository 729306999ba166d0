/*
 * Training window for one building. It lists the unit types that building's TroopTrainer allows,
 * shows its queue grouped by type with counts, and shows used capacity against total. It opens
 * through the OnShowTrainWindow broadcast and rebuilds its rows whenever a unit is queued or
 * dequeued. Closing goes through a broadcast of OnHideTrainWindow. From the GoToTrain tutorial
 * state until a unit is queued or CompleteTraining begins, opening the window completes an
 * objective and Hide does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UITrainWindow : GameViewBehaviour, IEnterTutorialStateHandler, IShowTrainWindowHandler, ITrainUnitHandler {
    private bool showing;
    public List<UITrainUnit> units;
    public List<UIQueueUnit> queue;
    public Text roomName;
    private BuildingPiece buildingPiece;
    public Text queueCapacityLabel;

    /// <summary>
    /// Set on entering GoToTrain. Cleared by the first queued unit or by entering CompleteTraining.
    /// While set, Hide returns early.
    /// </summary>
    private bool tutorialGoToTrain;

    private void Start() {
        Hide();
    }

    public void OnShowTrainWindow(BuildingPiece buildingPiece) {
        showing = true;
        animator.SetBool("showing", true);
        this.buildingPiece = buildingPiece;
        // buildingPiece must be assigned before UpdateLists, which reads the trainer from it.
        UpdateLists();

        if (tutorialGoToTrain) {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }
    }

    private void UpdateLists() {
        roomName.text = GetLocalizedText("building." + buildingPiece.type.ToString().ToLower() + ".name");
        var trainer = buildingPiece.GetComponent<TroopTrainer>();
        // Unit rows are filled in allowedUnits order. Rows beyond the allowed count are hidden,
        // and allowed types beyond the row count are not shown.
        for (int i = 0; i < units.Count; i++) {
            if (trainer.allowedUnits.Count > i) {
                units[i].gameObject.SetActive(true);
                units[i].SetUnit(trainer, trainer.allowedUnits[i]);
            } else {
                units[i].gameObject.SetActive(false);
            }
        }

        Dictionary<AerialLauncher.AmmoType, int> ammoCounts = new Dictionary<AerialLauncher.AmmoType, int>();
        List<AerialLauncher.AmmoType> queueAmmos = new List<AerialLauncher.AmmoType>();
        AerialLauncher.AmmoType[] ammos = trainer.trainingQueue.ToArray();

        // Groups the queue by type in order of first appearance. For example, [WHELP, AMMO_STONE,
        // WHELP] gives slots WHELP with 2 and AMMO_STONE with 1.
        for (int i = 0; i < ammos.Length; i++) {
            if (!ammoCounts.ContainsKey(ammos[i])) {
                ammoCounts.Add(ammos[i], 0);
                queueAmmos.Add(ammos[i]);
            }
            ammoCounts[ammos[i]]++;
        }

        for(int i = 0; i < queue.Count; i++) {
            if(ammoCounts.Count > i) {
                queue[i].gameObject.SetActive(true);
                // Each visible slot gets Dequeue as its callback for removing that type.
                queue[i].SetUnit(queueAmmos[i], ammoCounts[queueAmmos[i]], Dequeue);
            } else {
                queue[i].gameObject.SetActive(false);
            }
        }

        // Shown as used over total, for example "3/10".
        queueCapacityLabel.text = string.Empty + trainer.GetUsedCapacity() + "/" + trainer.capacity;
    }

    private void Dequeue(AerialLauncher.AmmoType ammoType) {
        // Removing queued units is refused in the two tutorial training states.
        if (TutorialManager.tutorialState == TutorialManager.TutorialState.TrainWhelps || TutorialManager.tutorialState == TutorialManager.TutorialState.TrainStones) {
            return;
        }

        LoggingHelper.Logger.Log("troop_dequeue", new Dictionary<string, object> {
            { "type", ammoType }
        });

        TroopTrainer trainer = buildingPiece.GetComponent<TroopTrainer>();
        trainer.Dequeue(ammoType);
        // Rebuilds the rows so counts and capacity reflect the removal.
        UpdateLists();
    }

    public void Hide() {
        if (tutorialGoToTrain) {
            return;
        }

        BroadcastToAllGameObjectsWithInterface<IShowTrainWindowHandler>((x, y) => x.OnHideTrainWindow());
    }

    public void OnHideTrainWindow() {
        showing = false;
        animator.SetBool("showing", false);
    }

    public void OnUnitQueued(AerialLauncher.AmmoType ammoType) {
        // Queuing a unit ends the GoToTrain lock, so Hide works again.
        if (tutorialGoToTrain) {
            tutorialGoToTrain = false;
        }

        UpdateLists();
    }

    public void BlurSnapshot() {
        BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x, y) => x.OnTakeBlurSnapshot());
    }

    public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState) {
        if (newState == TutorialManager.TutorialState.GoToTrain) {
            tutorialGoToTrain = true;
        }
        // The flag is cleared first because Hide returns early while it is set.
        if (newState == TutorialManager.TutorialState.CompleteTraining) {
            tutorialGoToTrain = false;
            Hide();
        }
    }
}
