/*
 * Drives the panel that inspects a placed building. OnDisplayInspectRoom, received through the
 * IInspectRoomHandler broadcast, fills in the name, level, upgrade or speed-up cost, and one of
 * two views: a housing view (housed troops and training queue) or stat rows comparing the current
 * level with the next level's configuration. Update then refreshes a progress bar each frame for
 * the remembered building's construction, upgrade or training, and OnTroopCompleted redraws the
 * housing slots while the panel is showing. Hiding works by broadcasting OnHideInspectRoom, which
 * this class also receives to clear its state. Several tutorial states block ordinary hiding and
 * are completed by broadcasting OnTutorialObjectiveCompleted.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

public class UIRoomInspectWindow : GameViewBehaviour, IEventSystemHandler, IEnterTutorialStateHandler,
    IInspectRoomHandler, ITroopCompletedHandler
{
    public Text roomName;
    public Button upgradeButton;
    public Button trainButton;
    public Image sprite;

    public Text upgradeCost;
    public Text upgradeTime;
    public GameObject upgradeRoot;
    public GameObject speedUpBuildingRoot;
    public Text speedUpBuildingCost;
    public GameObject speedUpTrainingRoot;
    public Text speedUpTrainingCost;

    public Text roomDescription;
    public Text roomLevel;

    public Image buildingBar;
    public Text buildingLabel;
    public Text timeLabel;

    /// <summary>
    /// Building being inspected. OnDisplayInspectRoom sets it, OnHideInspectRoom clears it, and
    /// Update does nothing while it is null.
    /// </summary>
    private BuildingPiece currentBuildingPiece;
    /// <summary>
    /// Trainer component of the inspected building, fetched in OnDisplayInspectRoom and possibly
    /// null. It is not cleared on hide, so OnTroopCompleted checks showing instead.
    /// </summary>
    private TroopTrainer troopTrainer;

    public GameObject housingRoot;
    public GameObject normalDescriptionRoot;
    public List<UIQueueUnit> housingUnits;
    public List<UIQueueUnit> queueUnits;
    public Text housingCapacity;

    public Image goldIcon;
    public Image manaIcon;
    public Image crystalIcon;
    public Text problemLabel;

    /// <summary>
    /// Set when the tutorial enters GoToTrain and cleared when Train is pressed on a NEST. While it
    /// is set, a non-forced Hide returns early.
    /// </summary>
    private bool tutorialGoToTrain;

    /// <summary>
    /// Housing component of the inspected building. When it is non-null, the panel shows the troop
    /// view instead of stat rows.
    /// </summary>
    private TroopHousing troopHousing;

    public List<UIRoomStatisticsRow> currentLevelRows;
    public List<UIRoomStatisticsRow> nextLevelRows;

    public Sprite statGoldIcon;
    public Sprite statManaIcon;
    public Sprite hitpointsIcon;
    public Sprite rangeIcon;
    public Sprite capacityIcon;
    public Sprite builderIcon;
    public Sprite damageIcon;

    /// <summary>
    /// True from a display until the next hide. It gates the housing refresh on troop completion.
    /// </summary>
    private bool showing;

    private void Start()
    {
        // Broadcasts a non-forced hide so the panel starts closed. If the tutorial is already in a
        // blocking state, this returns early and nothing is broadcast.
        Hide(false);
    }

    public void Hide(bool force = false)
    {
        // Without force, the panel stays open while the player is sent to train or while one of
        // these tutorial objectives is pending. Code paths that must close it pass true.
        if (!force)
        {
            if (tutorialGoToTrain || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteHarpoon
                || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteNest ||
                TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteTraining
                || TutorialManager.tutorialState == TutorialManager.TutorialState.UpgradeBuilder)
            {
                return;
            }
        }

        // Hiding goes through the broadcast, so this window and every other IInspectRoomHandler
        // receive OnHideInspectRoom.
        BroadcastToAllGameObjectsWithInterface<IInspectRoomHandler>((x, y) => x.OnHideInspectRoom());
    }


    /// <summary>
    /// Fills housed-troop and training-queue slots for the current building. Needs troopHousing set, and
    /// assumes housingUnits has at least one slot per distinct housed troop type; more types would
    /// index past the list.
    /// </summary>
    private void UpdateHousing()
    {
        // Counts housed troops by type. For example, housedTroops [A, B, A] gives {A:2, B:1},
        // which fills two slots and hides the rest.
        Dictionary<AerialLauncher.AmmoType, int> housedCounts = new Dictionary<AerialLauncher.AmmoType, int>();
        for (var i = 0; i < troopHousing.housedTroops.Count; i++)
        {
            if (!housedCounts.ContainsKey(troopHousing.housedTroops[i])) housedCounts.Add(troopHousing.housedTroops[i], 0);
            housedCounts[troopHousing.housedTroops[i]]++;
        }

        var counter = 0;
        foreach (var pair in housedCounts)
        {
            housingUnits[counter].gameObject.SetActive(true);
            housingUnits[counter++].SetUnit(pair.Key, pair.Value, null);
        }

        for (var i = counter; i < housingUnits.Count; i++) housingUnits[i].gameObject.SetActive(false);


        // A housing without a trainer counts only its housed troops.
        housingCapacity.text = "" + (troopTrainer != null ? troopTrainer.GetUsedCapacity() : troopHousing.GetHousedCount()) + "/" + troopHousing.capacity;

        if (troopTrainer != null)
        {
            // The queue is grouped by type in first-seen order. trainsQueueUnique keeps that order
            // because slot i reads the i-th distinct type, so queue [B, A, B] shows B x2, then A
            // x1.
            Dictionary<AerialLauncher.AmmoType, int> trainsQueue = new Dictionary<AerialLauncher.AmmoType, int>();
            List<AerialLauncher.AmmoType> trainsQueueUnique = new List<AerialLauncher.AmmoType>();
            var values = troopTrainer.trainingQueue.ToArray();
            for (int i = 0; i < values.Length; i++)
            {
                if (!trainsQueue.ContainsKey(values[i]))
                {
                    trainsQueue.Add(values[i], 0);
                    trainsQueueUnique.Add(values[i]);
                }

                trainsQueue[values[i]]++;
            }

            // Slots past the number of distinct types are hidden. Types beyond the slot count get
            // no slot.
            for (int i = 0; i < queueUnits.Count; i++)
            {
                if (trainsQueue.Count > i)
                {
                    queueUnits[i].gameObject.SetActive(true);
                    queueUnits[i].SetUnit(trainsQueueUnique[i], trainsQueue[trainsQueueUnique[i]], null);
                }
                else
                {
                    queueUnits[i].gameObject.SetActive(false);
                }
            }

            // The training speed-up is priced from the time for the whole queue. The root is
            // switched off again by the next OnDisplayInspectRoom, or by Update once nothing is in
            // progress.
            if (values.Length > 0)
            {
                speedUpTrainingRoot.SetActive(true);
                speedUpTrainingCost.text = "" + ResourceManager.GetCrystalCostForTime(troopTrainer.trainingTimeForEntireQueue);
            }
        }
    }

    /// <summary>
    /// Fills the panel for the given building and opens it. It is also called again after a
    /// successful speed-up to redraw. Next-level costs and stats come from configurations at
    /// buildingLevel + 1.
    /// </summary>
    public void OnDisplayInspectRoom(BuildingPiece buildingPiece)
    {
        showing = true;
        currentBuildingPiece = buildingPiece;
        roomName.text = GetLocalizedText("building." + buildingPiece.type.ToString().ToLower() + ".name");

        var limit = ConstructionSingleton.GetSingleton().GetBuildingLevelLimit(buildingPiece.type);
        upgradeButton.gameObject.SetActive(true);
        // Upgrading is allowed only below the level limit, once built, when not already upgrading,
        // and, for trainers, with an empty training queue.
        upgradeButton.interactable = buildingPiece.buildingLevel < limit && buildingPiece.isBuilt
                                     && !buildingPiece.isUpgrading
                                     && (buildingPiece.GetComponent<TroopTrainer>() == null
                                         || buildingPiece.GetComponent<TroopTrainer>().trainingQueue.Count == 0);

        // Both speed-up roots start hidden. The branches below and UpdateHousing switch on the one
        // that applies.
        speedUpBuildingRoot.SetActive(false);
        speedUpTrainingRoot.SetActive(false);
        // Next-level configuration. It supplies the upgrade cost and time, and also the next-level
        // hitpoints row further down.
        Configurations.BuildingConfiguration conf =
            Configurations.GetSingleton()
                .GetBuildingConfigurations(buildingPiece.type, buildingPiece.buildingLevel + 1);
        if (upgradeButton.interactable)
        {
            upgradeRoot.SetActive(true);


            upgradeCost.text = "" + conf.buildingCost;
            // The cost text tint and the resource icon follow the same costResource, so one icon
            // shows when the cost is in gold, mana or crystal.
            if (conf.costResource == ResourceManager.ResourceType.GOLD) DyeToGold(upgradeCost);
            else if (conf.costResource == ResourceManager.ResourceType.MANA) DyeToMana(upgradeCost);
            else if (conf.costResource == ResourceManager.ResourceType.CRYSTAL) DyeToCrystal(upgradeCost);

            goldIcon.enabled = conf.costResource == ResourceManager.ResourceType.GOLD;
            manaIcon.enabled = conf.costResource == ResourceManager.ResourceType.MANA;
            crystalIcon.enabled = conf.costResource == ResourceManager.ResourceType.CRYSTAL;

            upgradeTime.text =
                string.Empty
                + FormatTime(
                    Configurations.GetSingleton()
                        .GetBuildingConfigurations(buildingPiece.type, buildingPiece.buildingLevel + 1)
                        .buildingTime.ToInt());
        }
        else
        {
            // If upgrading is blocked by a build or upgrade in progress, the button is replaced by
            // the crystal speed-up. A maxed level or a busy training queue only leaves the button
            // disabled.
            upgradeRoot.SetActive(false);

            if (buildingPiece.isUpgrading || !buildingPiece.isBuilt)
            {
                upgradeButton.gameObject.SetActive(false);
                speedUpBuildingRoot.SetActive(true);
                speedUpBuildingCost.text =
                    "" + ResourceManager.GetCrystalCostForTime(currentBuildingPiece.GetTimeLeft());
            }
        }


        // The train button appears only on buildings with a TroopTrainer. It is usable once
        // construction and any upgrade have finished.
        trainButton.gameObject.SetActive(buildingPiece.GetComponent<TroopTrainer>() != null);
        trainButton.interactable = !buildingPiece.isUpgrading && buildingPiece.isBuilt;

        // show_bar starts off; Update turns it on while something is in progress.
        animator.SetBool("showing", true);
        animator.SetBool("show_bar", false);

        roomDescription.text =
            GetLocalizedText("building." + buildingPiece.type.ToString().ToLower() + ".description");
        roomLevel.text = string.Empty + buildingPiece.buildingLevel;

        troopHousing = buildingPiece.GetComponent<TroopHousing>();
        troopTrainer = buildingPiece.GetComponent<TroopTrainer>();
        // Buildings with TroopHousing get the troop view; all others get the stats comparison.
        housingRoot.SetActive(troopHousing != null);
        normalDescriptionRoot.SetActive(troopHousing == null);

        if (troopHousing != null)
        {
            UpdateHousing();
        }
        else
        {
            ShootingDefense shootingDefense = buildingPiece.GetComponent<ShootingDefense>();
            ResourceGenerator resourceGenerator = buildingPiece.GetComponent<ResourceGenerator>();
            ResourceStorage storage = buildingPiece.GetComponent<ResourceStorage>();
            Builder builder = buildingPiece.GetComponent<Builder>();

            // index is the next free row in both lists. Each component that is present adds its
            // rows in a fixed order, and hitpoints come last. For example, a generator building
            // fills income, capacity and hitpoints in rows 0 to 2.
            int index = 0;
            if (shootingDefense != null)
            {
                // Current values come from the live component and next-level values from the
                // configuration at buildingLevel + 1. Damage and range are rounded to whole
                // numbers.
                Configurations.DefensiveConfiguration c =
                    Configurations.GetSingleton()
                        .GetDefensiveTowerConfigurations(buildingPiece.type, buildingPiece.buildingLevel + 1);
                currentLevelRows[index].SetRow(damageIcon, "main.inspect.damage",
                    string.Empty + Mathf.RoundToInt(shootingDefense.damage));
                nextLevelRows[index].SetRow(damageIcon, "main.inspect.damage",
                    string.Empty + Mathf.RoundToInt(c.damage));
                index++;
                currentLevelRows[index].SetRow(rangeIcon, "main.inspect.range",
                    string.Empty + Mathf.RoundToInt(shootingDefense.maxRange));
                nextLevelRows[index].SetRow(rangeIcon, "main.inspect.range",
                    string.Empty + Mathf.RoundToInt(c.maxRange));
                index++;
            }

            if (builder != null)
            {
                Configurations.BuilderConfiguration c =
                    Configurations.GetSingleton()
                        .GetBuilderConfigurations(buildingPiece.type, buildingPiece.buildingLevel + 1);
                currentLevelRows[index].SetRow(builderIcon, "main.inspect.builders", string.Empty + builder.builders);
                nextLevelRows[index].SetRow(builderIcon, "main.inspect.builders", string.Empty + c.builders);
                index++;
            }

            // A BUILDER-type building skips this block even if it has storage, so it shows no
            // capacity row.
            if (storage != null && buildingPiece.type != BuildingPiece.BuildingType.BUILDER)
            {
                Configurations.StorageConfiguration c =
                    Configurations.GetSingleton()
                        .GetStorageConfigurations(buildingPiece.type, buildingPiece.buildingLevel + 1);
                currentLevelRows[index].SetRow(capacityIcon, "main.inspect.capacity",
                    string.Empty + storage.capacity);
                nextLevelRows[index].SetRow(capacityIcon, "main.inspect.capacity", string.Empty + c.capacity);
                index++;
            }

            if (resourceGenerator != null)
            {
                Configurations.GeneratorConfiguration c =
                    Configurations.GetSingleton()
                        .GetGeneratorConfigurations(buildingPiece.type, buildingPiece.buildingLevel + 1);
                // The generator's resource picks both the icon and the per-hour label. Any type
                // other than gold uses the mana ones.
                bool isGold = resourceGenerator.resourceType == ResourceManager.ResourceType.GOLD;
                currentLevelRows[index].SetRow(isGold ? statGoldIcon : statManaIcon,
                    isGold ? "main.inspect.gold_per_hour" : "main.inspect.mana_per_hour",
                    string.Empty + resourceGenerator.resourcesPerHour);
                nextLevelRows[index].SetRow(isGold ? statGoldIcon : statManaIcon,
                    isGold ? "main.inspect.gold_per_hour" : "main.inspect.mana_per_hour",
                    string.Empty + c.incomePerHour);
                index++;
                currentLevelRows[index].SetRow(capacityIcon, "main.inspect.capacity",
                    string.Empty + resourceGenerator.capacity);
                nextLevelRows[index].SetRow(capacityIcon, "main.inspect.capacity", string.Empty + c.capacity);
                index++;
            }

            // Current hitpoints come from the building's forceToEndure, and next-level hitpoints
            // from conf.
            currentLevelRows[index].SetRow(hitpointsIcon, "main.inspect.hitpoints",
                string.Empty + Mathf.RoundToInt(buildingPiece.forceToEndure));
            nextLevelRows[index].SetRow(hitpointsIcon, "main.inspect.hitpoints",
                string.Empty + Mathf.RoundToInt(conf.hitPoints));
            index++;

            // Unfilled rows are hidden in both columns. The loop expects nextLevelRows to be at
            // least as long as currentLevelRows.
            for (var i = index; i < currentLevelRows.Count; i++)
            {
                currentLevelRows[i].gameObject.SetActive(false);
                nextLevelRows[i].gameObject.SetActive(false);
            }
        }

        // Problem text appears only for trainers, and only while the shared troopHousingsFull flag
        // is set.
        if (troopTrainer != null && TroopTrainer.troopHousingsFull)
        {
            problemLabel.text = GetLocalizedText("main.inspect.cannot_build_more_troops");
        }
        else
        {
            problemLabel.text = string.Empty;
        }

        // Inspecting a NEST while sent to train completes that tutorial step. The flag stays set
        // until Train is pressed.
        if (tutorialGoToTrain && buildingPiece.type == BuildingPiece.BuildingType.NEST)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(
                (x, y) => x.OnTutorialObjectiveCompleted());
        }

        // Each pending objective is met by inspecting its building: HARPOON_DEF for
        // CompleteHarpoon, NEST for CompleteNest and CompleteTraining, and BUILDER for
        // UpgradeBuilder.
        if (TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteHarpoon
            && buildingPiece.type == BuildingPiece.BuildingType.HARPOON_DEF
            || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteNest
            && buildingPiece.type == BuildingPiece.BuildingType.NEST
            || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteTraining
            && buildingPiece.type == BuildingPiece.BuildingType.NEST
            || TutorialManager.tutorialState == TutorialManager.TutorialState.UpgradeBuilder
            && buildingPiece.type == BuildingPiece.BuildingType.BUILDER)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(
                (x, y) => x.OnTutorialObjectiveCompleted());
        }
    }

    /// <summary>
    /// Each frame, the bar follows the first activity found: construction, then upgrade, then
    /// training. With none running, the bar and both speed-up roots are hidden.
    /// </summary>
    private void Update()
    {
        if (currentBuildingPiece != null)
        {
            if (currentBuildingPiece.isBuilt)
            {
                // Once the harpoon or nest from those tutorial steps is built, the panel is
                // force-closed.
                if (TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteHarpoon
                    && currentBuildingPiece.type == BuildingPiece.BuildingType.HARPOON_DEF
                    || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteNest
                    && currentBuildingPiece.type == BuildingPiece.BuildingType.NEST)
                {
                    Hide(true);
                    return;
                }
            }

            if (!currentBuildingPiece.isBuilt)
            {
                animator.SetBool("show_bar", true);
                // Fill is elapsed time over total time. For example, started at 100 with
                // buildingTime 60, at timestamp 130 the fill is 0.5 and the label shows 30 seconds
                // left.
                double progress = (Helper.GetDebuggedTimestamp() - currentBuildingPiece.buildingStartedTimestamp)
                                  / currentBuildingPiece.buildingTime;
                buildingBar.fillAmount = (float) progress;

                buildingLabel.text = GetLocalizedText("main.building");

                int timeLeft = Mathf.RoundToInt((float) (currentBuildingPiece.buildingStartedTimestamp +
                                                         currentBuildingPiece.buildingTime -
                                                         Helper.GetDebuggedTimestamp()));
                timeLabel.text = FormatTime(timeLeft);
                speedUpBuildingCost.text = "" + ResourceManager.GetCrystalCostForTime(currentBuildingPiece.GetTimeLeft());
            }
            else if (currentBuildingPiece.isUpgrading)
            {
                animator.SetBool("show_bar", true);
                double progress = (Helper.GetDebuggedTimestamp() - currentBuildingPiece.upgradeStartedTimestamp)
                                  / currentBuildingPiece.upgradeTime;
                buildingBar.fillAmount = (float) progress;

                buildingLabel.text = GetLocalizedText("main.upgrading");

                int timeLeft = Mathf.RoundToInt((float) (currentBuildingPiece.upgradeStartedTimestamp +
                                                         currentBuildingPiece.upgradeTime -
                                                         Helper.GetDebuggedTimestamp()));
                timeLabel.text = FormatTime(timeLeft);
                speedUpBuildingCost.text = "" + ResourceManager.GetCrystalCostForTime(currentBuildingPiece.GetTimeLeft());
            }
            else if (troopTrainer != null && troopTrainer.trainingQueue.Count > 0)
            {
                animator.SetBool("show_bar", true);
                // The bar tracks only the current unit, while the time label and cost cover the
                // whole queue.
                double progress = (Helper.GetDebuggedTimestamp() - troopTrainer.trainingStarted)
                                  / troopTrainer.trainingTimeForCurrent;
                buildingBar.fillAmount = (float) progress;

                buildingLabel.text = GetLocalizedText("main.training");

                // With housings full, the label shows !!! instead of a time, and the speed-up cost
                // is left unchanged.
                if (TroopTrainer.troopHousingsFull)
                {
                    timeLabel.text = "!!!";
                }
                else
                {
                    int timeLeft = Mathf.RoundToInt(troopTrainer.trainingTimeForEntireQueue);
                    timeLabel.text = FormatTime(timeLeft);
                    speedUpTrainingCost.text =
                        "" + ResourceManager.GetCrystalCostForTime(troopTrainer.trainingTimeForEntireQueue);
                }
            }
            else
            {
                animator.SetBool("show_bar", false);
                speedUpTrainingRoot.SetActive(false);
                speedUpBuildingRoot.SetActive(false);
            }

            // During the CompleteTraining step, the panel closes once the queue has emptied.
            if (troopTrainer != null && TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteTraining
                && troopTrainer.trainingQueue.Count == 0)
            {
                Hide(true);
            }
        }
    }

    /// <summary>
    /// Receives the hide broadcast. It closes the animation and drops the building so Update stops;
    /// troopTrainer and troopHousing keep their last values.
    /// </summary>
    public void OnHideInspectRoom()
    {
        animator.SetBool("showing", false);
        animator.SetBool("show_bar", false);
        currentBuildingPiece = null;
        showing = false;
    }


    /// <summary>
    /// Starts the upgrade, then closes the panel through the broadcast, which bypasses the tutorial
    /// check in Hide. Finally it completes the UpgradeBuilder step if that step is pending.
    /// </summary>
    public void Upgrade()
    {
        currentBuildingPiece.Upgrade();
        BroadcastToAllGameObjectsWithInterface<IInspectRoomHandler>((x, y) => x.OnHideInspectRoom());
        if (TutorialManager.tutorialState == TutorialManager.TutorialState.UpgradeBuilder)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(
                (x, y) => x.OnTutorialObjectiveCompleted());
        }
    }

    public void SpeedUpBuilding()
    {
        // The tutorial state is read once, before paying. In those steps the panel is force-closed
        // right after the request instead of being redrawn in the callback.
        bool isTutorial = TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteHarpoon
                          || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteNest;
        // The callback receives whether the crystals were spent, and only on true is the building
        // finished instantly.
        ResourceManager.GetSingleton().UseCrystalsForTime(currentBuildingPiece.GetTimeLeft(), x =>
        {
            if (x)
            {
                currentBuildingPiece.InstantComplete();
                if (!isTutorial)
                {
                    OnDisplayInspectRoom(currentBuildingPiece);
                }
            }
        } );
        if (isTutorial)
        {
            Hide(true);
        }
    }

    public void SpeedUpTraining()
    {
        // The cost is priced from the trainer's own GetTimeLeft. On success the whole queue
        // completes and the panel is redrawn; during CompleteTraining the panel is force-closed
        // right after the request.
        var trainer = currentBuildingPiece.GetComponent<TroopTrainer>();
        ResourceManager.GetSingleton().UseCrystalsForTime(trainer.GetTimeLeft(), x =>
        {
            if (x)
            {
                trainer.InstantCompleteQueue();
                OnDisplayInspectRoom(currentBuildingPiece);
            }
        } );
        if (TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteTraining)
        {
            Hide(true);
        }
    }

    /// <summary>
    /// Opens the training window for the inspected building and force-closes this panel. It does
    /// nothing during CompleteTraining, and pressing it on a NEST lifts the GoToTrain block on
    /// hiding.
    /// </summary>
    public void Train()
    {
        if (TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteTraining)
        {
            return;
        }

        if (tutorialGoToTrain && currentBuildingPiece.type == BuildingPiece.BuildingType.NEST)
        {
            tutorialGoToTrain = false;
        }

        BroadcastToAllGameObjectsWithInterface<IShowTrainWindowHandler>((x, y) => x.OnShowTrainWindow(currentBuildingPiece));
        Hide(true);
    }

    /// <summary>
    /// Asks every ITakeBlurSnapshotHandler to take a blur snapshot.
    /// </summary>
    public void BlurSnapshot()
    {
        BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x, y) => x.OnTakeBlurSnapshot());
    }

    /// <summary>
    /// Only GoToTrain is tracked here. tutorialGoToTrain is cleared by Train, not by later states.
    /// </summary>
    public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
    {
        if (newState == TutorialManager.TutorialState.GoToTrain)
        {
            tutorialGoToTrain = true;
        }
    }

    /// <summary>
    /// Redraws housed counts and the queue when any trainer finishes a troop, as long as a housing
    /// building is showing. The trainer argument is not compared with the inspected one.
    /// </summary>
    public void OnTroopCompleted(TroopTrainer trainer, AerialLauncher.AmmoType ammoType)
    {
        if (showing)
        {
            if (troopHousing != null)
            {
                UpdateHousing();
            }
        }
    }
}
