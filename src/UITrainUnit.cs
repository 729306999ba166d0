/*
 * One row of the training window. SetUnit fills it from the configuration for a unit type at its
 * current upgrade level and binds it to a TroopTrainer, and Train queues that type there. During
 * the tutorial's training states, the row whose type matches the state counts presses toward a
 * target of 10 whelps or 5 stones. It broadcasts progress and completion to
 * ICompleteTutorialObjectiveHandler objects. OnEnterTutorialState sets up that count, and it
 * relies on SetUnit having already bound a trainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UITrainUnit : GameViewBehaviour, IEnterTutorialStateHandler {
    public Text unitName;
    public Text cost;
    public Text time;
    public Text description;
    public Button trainButton;

    private TroopTrainer troopTrainer;
    private AerialLauncher.AmmoType ammoType;
    /// <summary>
    /// True while in the TrainWhelps, TrainStones or CompleteTraining state. Set by
    /// OnEnterTutorialState.
    /// </summary>
    private bool tutorialized;

    /// <summary>
    /// Starts from the units of this type already queued or housed when the matching state is
    /// entered, then grows with each press.
    /// </summary>
    private int tutorialTrainedCount;
    /// <summary>
    /// Target minus the starting count. Train refuses further presses once it reaches zero while
    /// tutorialized.
    /// </summary>
    private int tutorialTrainRemaining;

    [Serializable]
    public class TroopPicture {
        public AerialLauncher.AmmoType ammoType;
        public Sprite sprite;
    }

    public List<TroopPicture> pictures;
    public Image troopPicture;

    public void SetUnit(TroopTrainer troopTrainer, AerialLauncher.AmmoType ammoType) {
        // The configuration is looked up for the type's current upgrade level, so cost and build
        // time follow upgrades.
        var configuration = Configurations.GetSingleton().GetBaseTrainedConfigurations(ammoType, UpgradeManager.GetSingleton().GetTroopLevel(ammoType));
        this.troopTrainer = troopTrainer;
        this.ammoType = ammoType;
        cost.text = "" + configuration.cost;
        // The localization key comes from the lowercased enum name, so WHELP gives
        // "unit.whelp.name".
        unitName.text = GetLocalizedText("unit." + ammoType.ToString().ToLower() + ".name");
        time.text = string.Empty + FormatTime(configuration.buildingTime.ToInt(), false);
        description.text = GetLocalizedText("unit." + ammoType.ToString().ToLower() + ".description");

        // The last picture whose type matches wins. With no match, the previous sprite is kept.
        foreach (var picture in pictures) {
            if (picture.ammoType == ammoType) {
                troopPicture.sprite = picture.sprite;
            }
        }
    }

    public void Train() {
        // In TrainStones whelps cannot be trained, and in TrainWhelps stones cannot be trained.
        if ((ammoType == AerialLauncher.AmmoType.WHELP && TutorialManager.tutorialState == TutorialManager.TutorialState.TrainStones)
            || (ammoType == AerialLauncher.AmmoType.AMMO_STONE && TutorialManager.tutorialState == TutorialManager.TutorialState.TrainWhelps)) {
            return;
        }

        if (tutorialized) {
            if (tutorialTrainRemaining <= 0) {
                return;
            }

            // For example, entering TrainWhelps with 3 whelps queued or housed gives count 3 and
            // remaining 7. The seventh press brings count to 10 and remaining to 0, which
            // completes the objective and saves the castle via OnCastleChanged(false).
            tutorialTrainedCount++;
            tutorialTrainRemaining--;
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialCounterUpdated(tutorialTrainedCount));
            if (tutorialTrainRemaining <= 0) {
                if (trainButton != null) {
                    trainButton.interactable = true;
                }

                BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
                SaveGameStateManager.GetSingleton().OnCastleChanged(false);
            }
        }

        troopTrainer.Train(ammoType);
    }

    public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState) {
        // Every row's button is disabled in the tutorial training states. Only the row whose type
        // matches the state is re-enabled below.
        if (newState == TutorialManager.TutorialState.TrainWhelps || newState == TutorialManager.TutorialState.TrainStones || newState == TutorialManager.TutorialState.CompleteTraining) {
            if (trainButton != null) {
                trainButton.interactable = false;
            }

            tutorialized = true;
        } else {
            if (trainButton != null) {
                trainButton.interactable = true;
            }

            tutorialized = false;
        }

        if (troopTrainer != null) {
            if ((newState == TutorialManager.TutorialState.TrainWhelps && ammoType == AerialLauncher.AmmoType.WHELP)
                || (newState == TutorialManager.TutorialState.TrainStones && ammoType == AerialLauncher.AmmoType.AMMO_STONE)) {
                TroopHousing troopHousing = troopTrainer.GetComponent<TroopHousing>();
                tutorialTrainedCount = 0;
                if (troopHousing != null) {
                    // Existing units count only when the trainer also has a TroopHousing
                    // component. Otherwise the count starts at 0.
                    tutorialTrainedCount += troopTrainer.trainingQueue.FindAll(x => x == ammoType).Count();
                    tutorialTrainedCount += troopHousing.housedTroops.FindAll(x => x == ammoType).Count();
                }

                if (trainButton != null) {
                    trainButton.interactable = true;
                }

                if (ammoType == AerialLauncher.AmmoType.WHELP) {
                    tutorialTrainRemaining = 10 - tutorialTrainedCount;
                } else if (ammoType == AerialLauncher.AmmoType.AMMO_STONE) {
                    tutorialTrainRemaining = 5 - tutorialTrainedCount;
                }

                // If the units already present meet the target, the objective completes as soon as
                // the state is entered.
                if (tutorialTrainRemaining <= 0) {
                    BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
                }
            }
        }
    }
}
