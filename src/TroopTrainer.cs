/*
 * Trains troops through a per-building queue and hands each finished one to TroopHousing. Train
 * checks that the unit is allowed and fits, then pays mana asynchronously, and on success
 * QueueTroop adds the unit and saves. Update then runs a timer on the head item, housing it once
 * trainingStarted plus trainingTimeForCurrent has passed and chaining to the next item.
 * trainingStarted holds Mathf.Infinity while waiting for housing room or while idle, and a
 * trainingTimeForCurrent of 0 means no head item is prepared yet. A static list of trainers whose
 * head troop can't be housed drives the shared troopHousingsFull flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.EventSystems;

public class TroopTrainer : BuildingFeature
{
	public List<AerialLauncher.AmmoType> trainingQueue = new List<AerialLauncher.AmmoType>(); // Contains a bunch of enums
	public List<AerialLauncher.AmmoType> allowedUnits = new List<AerialLauncher.AmmoType>(); // Contains a bunch of enums

	public Sprite trainIcon;

    public GameObject trainingDialogPrefab;
    private GameObject trainingDialog;

	/// <summary>
	/// Seconds since UTC.
	/// </summary>
	public double trainingStarted;

    /// <summary>
    /// True while at least one trainer's head troop has no housing room. It is recomputed by the
    /// Update of any trainer that gets past its early returns.
    /// </summary>
    public static bool troopHousingsFull = false;

    static List<TroopTrainer> cantTrainNewUnits = new List<TroopTrainer>();

    public int capacity;
    public float trainingTimeForCurrent;
    /// <summary>
    /// Seconds left for the whole queue, rebuilt by UpdateTotalTimeRemaining and counted down by
    /// frame time in Update.
    /// </summary>
    public float trainingTimeForEntireQueue;
    /// <summary>
    /// When set, capacity is copied each frame from a TroopHousing on the same object, and housed
    /// troops count against it.
    /// </summary>
    public bool linkCapacityWithHousing;

    private TroopHousing linkedTroopHousing;

	public override void Init ()
	{
        int level = GetBuilding().buildingLevel;
        BuildingConfigurations.SetTrainingConfigs(this, level);
	}

	public override bool OnClick ()
	{
        return false;
	}

    public override void AfterConstructed()
    {
        Init();
    }

    public override void StartConstruction()
    {
        Init();
    }

    public override void OnUpgradeFinished()
    {
        base.OnUpgradeFinished();
        Init();
        // Restarts the head item's clock when an upgrade ends, so its full training time runs
        // again from now.
        trainingStarted = Helper.GetDebuggedTimestamp();
    }

	public void SetupTraining(List<AerialLauncher.AmmoType> queue)
	{
		foreach(var unit in queue)
		{
            trainingQueue.Add(unit);
		}

		// Outside the main view the queue just grows. Update also does nothing there, so timing
		// waits for the main view.
		if(GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.MAIN)
		{
			PrepareNextItem();
		}
	}

    public void ShowTrainingWindow()
    {
    }

	// Place this on the train button
	public void Train(AerialLauncher.AmmoType type)
	{
		// Mana is only requested when the unit is allowed and fits. DoTrain runs later from the
		// consume callback, and a failed payment queues nothing.
		if(allowedUnits.Contains(type) && HasRoomToTrain(type))
		{
			Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(type, UpgradeManager.GetSingleton().GetTroopLevel(type));
			
			ResourceManager.GetSingleton().AsyncTryConsumeResource(ResourceManager.ResourceType.MANA, config.cost, (bool x) => { DoTrain(x, type); });
		}
	}

	void DoTrain(bool successful, AerialLauncher.AmmoType type)
	{
		if(successful)
		{
			QueueTroop(type);
			
			GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ITrainUnitHandler>((ITrainUnitHandler x, bool y) => x.OnUnitQueued(type));

            LoggingHelper.Logger.Log("train_troop", new Dictionary<string, object>()
            {
                { "troop_type", type.ToString() }
            });
		}
	}

	public void Dequeue(AerialLauncher.AmmoType type)
	{
        for(int i=0; i<trainingQueue.Count; ++i)
        {
            // Only the first matching entry is removed.
            if(trainingQueue.ElementAt(i) == type)
            {
                trainingQueue.RemoveAt(i);
                // The troop in training is gone: the next one starts afresh.
                if (i == 0)
                {
                    trainingTimeForCurrent = 0;
                    trainingStarted = Helper.GetDebuggedTimestamp();
                }
                SaveGameStateManager.GetSingleton().OnEconomyChanged();
                UpdateTotalTimeRemaining();
        		return;
            }
        }
	}

    public bool HasRoomToTrain(AerialLauncher.AmmoType type)
    {
        int needed = 0;
        foreach (AerialLauncher.AmmoType trainingType in trainingQueue)
        {
            Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(trainingType, UpgradeManager.GetSingleton().GetTroopLevel(trainingType));
            needed += config.size;
        }

        if (linkCapacityWithHousing)
        {
            // With a linked housing, troops already housed share this trainer's capacity. Capacity
            // 20 with queued sizes 5 and 5 plus 6 housed leaves room for a size-4 troop, since 16
            // + 4 = 20.
            needed += linkedTroopHousing.GetHousedCount();
        }

        Configurations.BaseTrainedConfiguration typeConfig = Configurations.GetSingleton().GetBaseTrainedConfigurations(type, UpgradeManager.GetSingleton().GetTroopLevel(type));

        if(needed + typeConfig.size <= capacity)
        {
            return true;
        }

        return false;
    }

    public int GetUsedCapacity()
    {
        int needed = 0;
        foreach (AerialLauncher.AmmoType trainingType in trainingQueue)
        {
            Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(trainingType, UpgradeManager.GetSingleton().GetTroopLevel(trainingType));
            needed += config.size;
        }

        if (linkCapacityWithHousing)
        {
            needed += linkedTroopHousing.GetHousedCount();
        }

        return needed;
    }

	void QueueTroop(AerialLauncher.AmmoType type)
	{
        Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(type, UpgradeManager.GetSingleton().GetTroopLevel(type));

        // A type already queued is inserted before its first occurrence, which groups equal types,
        // while a new type goes to the end. Queue [A, B] plus A gives [A, A, B].
        int index = trainingQueue.ToList().IndexOf(type);
        if(index < 0)
        {
            trainingQueue.Add(type);
        }
        else
        {
            List<AerialLauncher.AmmoType> list = trainingQueue.ToList();
            list.Insert(index, type);
            trainingQueue = new List<AerialLauncher.AmmoType>(list);
        }
        
		SaveGameStateManager.GetSingleton().OnEconomyChanged();

        LoggingHelper.Logger.Log("train_troop_queued", new Dictionary<string, object>()
        {
            { "type", type }
        });

        UpdateTotalTimeRemaining();
	}

	void StartTraining()
	{
        // With no housing for the head troop, the clock is parked at Infinity, and Update restarts
        // it once room appears.
        if (TroopHousing.HasRoom(trainingQueue[0]))
        {
            trainingStarted = Helper.GetDebuggedTimestamp();
            PrepareNextItem();
        }
        else
        {
            trainingStarted = Mathf.Infinity;
        }
	}

	void PrepareNextItem()
	{
        if (trainingQueue.Count == 0)
            return;

        AerialLauncher.AmmoType type = trainingQueue[0];
		Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(type, UpgradeManager.GetSingleton().GetTroopLevel(type));

        // A non-zero time marks the head as prepared, which keeps Update from calling
        // StartTraining again.
        trainingTimeForCurrent = config.buildingTime.ToInt();
        UpdateTotalTimeRemaining();
	}

    void OnDestroy()
    {
        base.OnDestroy();
        if (cantTrainNewUnits.Contains(this))
        {
            cantTrainNewUnits.Remove(this);
        }
    }

    void UpdateTotalTimeRemaining()
    {
        trainingTimeForEntireQueue = 0;
        for (int i = 0; i < trainingQueue.Count; ++i)
        {
            Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(trainingQueue[i], UpgradeManager.GetSingleton().GetTroopLevel(trainingQueue[i]));
            trainingTimeForEntireQueue += config.buildingTime.ToInt();
        }

        // Elapsed time on the head item is subtracted. Three items of 20 seconds with the head
        // started 5 seconds ago give 55.
        trainingTimeForEntireQueue -= Mathf.RoundToInt((float)(Helper.GetDebuggedTimestamp() - trainingStarted));
    }

    void Update()
    {
        if (linkCapacityWithHousing)
        {
            if(linkedTroopHousing == null)
            {
                linkedTroopHousing = GetComponent<TroopHousing>();
            }

            if (linkedTroopHousing == null)
            {
                Debug.LogError("No troop housing to link!");
            }
            else
            {
                capacity = linkedTroopHousing.capacity;
            }
        }

        // In the default tutorial state and the two troop-training tutorial steps, the trainer
        // does nothing after syncing capacity.
        if(TutorialManager.tutorialState == default(TutorialManager.TutorialState) || TutorialManager.tutorialState == TutorialManager.TutorialState.TrainWhelps || TutorialManager.tutorialState == TutorialManager.TutorialState.TrainStones)
        {
            return;
        }

        if (trainingQueue.Count == 0 || GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.MAIN)
        {
            return;
        }

        if (trainingQueue.Count > 0 && !TroopHousing.HasRoom(trainingQueue[0]))
        {
            if (!cantTrainNewUnits.Contains(this))
            {
                cantTrainNewUnits.Add(this);
            }
        }
        else
        {
            if (cantTrainNewUnits.Contains(this))
            {
                cantTrainNewUnits.Remove(this);
            }
        }

        // The countdown and the flag refresh run even while upgrading; only completion is held
        // back below.
        trainingTimeForEntireQueue -= Time.deltaTime;
        troopHousingsFull = cantTrainNewUnits.Count > 0;
        double now = Helper.GetDebuggedTimestamp();

        if (isUpgrading)
        {
            return;
        }

        // A zero time means the head hasn't been prepared, either after a reset or on the first
        // run.
        if (trainingTimeForCurrent == 0 && trainingQueue.Count > 0)
        {
            StartTraining();
        }

        if (trainingStarted == Mathf.Infinity && TroopHousing.HasRoom(trainingQueue[0]))
        {
            trainingStarted = now;
            PrepareNextItem();
        }

        // finish something; a troop whose housing filled up meanwhile waits for room
        if (trainingStarted + trainingTimeForCurrent < now && TroopHousing.HasRoom(trainingQueue[0]))
        {
            // Complete it
            AerialLauncher.AmmoType toHouse = trainingQueue[0];
            // The head is removed before it is housed, so the broadcast and the save see the
            // shortened queue.
            trainingQueue.RemoveAt(0);

            TroopHousing.House(toHouse);

            LoggingHelper.Logger.Log("train_troop_completed", new Dictionary<string, object>()
            {
                {"type", toHouse}
            });

            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ITroopCompletedHandler>((x, y) => x.OnTroopCompleted(this, toHouse));

            // Check next
			if(trainingQueue.Count > 0 && TroopHousing.HasRoom(trainingQueue[0]))
			{
				// The next item starts when the previous one was due, not now, so time that piled
				// up while away carries over. For example, a head started at 100 with 30 seconds
				// and now at 200 means the next item starts at 130.
				trainingStarted += trainingTimeForCurrent;
				PrepareNextItem();
                // The recursive call repeats completion while enough time has accumulated. In that
                // example, items of 30 seconds finish at 130, 160 and 190 within one frame.
                Update(); // Run this again, in case we instantly have enough time to run more
			}
            else
            {
                if(TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteTraining)
                {
                    GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnCompletePhase());
                }

                trainingTimeForCurrent = 0;
                trainingTimeForEntireQueue = 0;
				// Parking at Infinity with a zero time leaves the trainer idle until StartTraining
				// runs on a later frame.
				trainingStarted = Mathf.Infinity;
			}
			
			SaveGameStateManager.GetSingleton().OnEconomyChanged();
		}
	}

    public double GetTimeLeft()
    {
        double ret = 0;
        // A head that is prepared but parked adds nothing here, and a head with zero time is
        // instead counted in full by the loop below.
        if (trainingStarted != Mathf.Infinity && trainingTimeForCurrent > 0.0f)
        {
            ret = trainingStarted + trainingTimeForCurrent - Helper.GetDebuggedTimestamp();
        }

        // A prepared head is skipped in the loop. A head with 20 of 30 seconds left plus two items
        // of 20 seconds gives 60.
        bool startItem = trainingTimeForCurrent > 0;

        foreach (AerialLauncher.AmmoType type in trainingQueue)
        {
            if (startItem)
            {
                startItem = false;
                continue;
            }

            Configurations.BaseTrainedConfiguration config = Configurations.GetSingleton().GetBaseTrainedConfigurations(type, UpgradeManager.GetSingleton().GetTroopLevel(type));
            ret += config.buildingTime.ToInt();
        }

        return ret;
    }

    public void InstantCompleteQueue()
    {
        LoggingHelper.Logger.Log("train_troop_instantly_completed");

        // Each troop with room is housed; a troop with nowhere to go stays queued and trains
        // again once there is room.
        foreach (AerialLauncher.AmmoType type in trainingQueue.ToList())
        {
            // Queue order doesn't matter here: a later troop that fits is housed even if an
            // earlier one doesn't.
            if (!TroopHousing.HasRoom(type))
                continue;
            TroopHousing.House(type);
            trainingQueue.Remove(type);
            LoggingHelper.Logger.Log("train_troop_completed", new Dictionary<string, object>()
            {
                {"type", type}
            });
        }

        // The clock is reset even when troops remain, so Update prepares the head afresh on its
        // next pass.
        trainingTimeForCurrent = 0;
        trainingTimeForEntireQueue = 0;
        trainingStarted = Mathf.Infinity;
        SaveGameStateManager.GetSingleton().OnEconomyChanged();
    }
}
