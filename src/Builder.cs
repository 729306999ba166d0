/*
 * Tracks the level's building pieces under construction and how many builders remain free, fed by
 * build start, confirm and finish callbacks. Init stores the instance in a static field and loads
 * builder settings for the building's level, and it runs again after an upgrade. Static helpers
 * read that instance. A click during the tutorial step that asks to tap the builder broadcasts a
 * finished build, a completed objective and a camera zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Builder : BuildingFeature, IBuildHandler, UnityEngine.EventSystems.IEventSystemHandler
{
    // only one builder allowed in a level, static references for ease
    private static Builder builder;
    public List<BuildingPiece> toBuild;

    public int builders;

    private bool clicked;

    public override void Init()
    {
        builder = this;
        int level = GetBuilding().buildingLevel;
        BuildingConfigurations.SetBuilderConfigs(this, level);
    }

    void OnDestroy()
    {
        base.OnDestroy();
        builder = null;
    }

    public static Builder GetBuilder()
    {
        return builder;
    }

    public override void OnUpgradeFinished()
    {
        base.OnUpgradeFinished();
        Init();
    }

    public override void StartConstruction()
    {

    }

    public override void AfterConstructed()
    {

    }

    public override bool OnClick()
    {
        // The clicked flag makes this tutorial response fire at most once per instance.
        if(clicked == false && TutorialManager.tutorialState == TutorialManager.TutorialState.TapBuilder)
        {
            clicked = true;
            BroadcastToAllGameObjectsWithInterface<IBuildHandler>(delegate (IBuildHandler x, bool y)
            {
                x.OnBuildFinished(GetBuilding(), true);
            });
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>(delegate (ICompleteTutorialObjectiveHandler x, bool y)
            {
                x.OnTutorialObjectiveCompleted();
            });
            BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>(delegate (IPanCameraToTargetHandler x, bool y) {
                x.OnZoomCameraBy(8);
            });
            return true;
        }
        return false;
    }

    public static bool HasBuilderFree()
    {
        if(GameEditorSettings.IS_EDITOR)
        {
            return true;
        }
        return GetCurrentBuilderCount() > 0;
    }

    public static int GetTotalBuilderCount()
    {
        return (GetBuilder() != null) ? GetBuilder().builders : 0;
    }

    public static int GetCurrentBuilderCount()
    {
        // Null entries in toBuild are not counted; e.g. 2 builders and one non-null piece under
        // way leave 1 free.
        return (GetBuilder() != null) ? GetTotalBuilderCount() - GetBuilder().toBuild.Count(x => x != null) : 0;
    }

    public static bool IsBuilding()
    {
        return GetBuilder().toBuild.Count(x => x != null) > 0;
    }

    public void OnBuildStarted(BuildingPiece room, bool upgrading)
    {
        // Start and confirm both add the piece only if absent, so a piece is listed at most once
        // and one Remove clears it.
        if(!toBuild.Contains(room))
        {
            toBuild.Add(room);
        }
    }

    public void OnBuildFinished(BuildingPiece room, bool justBuilt)
    {
        toBuild.Remove(room);
    }

    public void OnBuildConfirmed(BuildingPiece room)
    {
        if (!toBuild.Contains(room))
        {
            toBuild.Add(room);
        }
    }
}
