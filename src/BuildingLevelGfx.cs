/*
 * Chooses which graphics a building shows: at Start, and again after an upgrade, it switches
 * between a build-mode model and one per-level model, and while enabled a load-balanced callback
 * toggles the under-construction overlays for the current GUI view. The level model is picked from
 * the building's level, and the overlays show only while the building is unbuilt or upgrading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingLevelGfx : BuildingFeature
{
    public GameObject[] levelGraphics;
    public GameObject buildModeGraphics;
    public GameObject underConstructionGraphics;
    public GameObject underConstructionBuildModeGraphics;
    private int levelIndex = 0;
    /// <summary>
    /// Until the first UpdateVisuals pass ends, SetActive is called only when an overlay's state
    /// must change; after that it is called on every pass.
    /// </summary>
    private bool firstUnderConstructionCheckDone;

    private void Start()
    {
        // In the build view the level models are hidden and only the build-mode model shows, but
        // only when one is assigned.
        if (GameViewBehaviour.currentGameView == GameViewController.GameView.Build && buildModeGraphics != null)
        {
            foreach (GameObject g in levelGraphics)
            {
                g.SetActive(false);
            }
            buildModeGraphics.SetActive(true);
        }
        else
        {
            if (levelGraphics.Length == 0)
            {
                return;
            }
            foreach (GameObject g in levelGraphics)
            {
                g.SetActive(false);
            }
            int level = GetBuilding().buildingLevel;
            // Levels past the end of the array reuse the last graphic, e.g. level 5 with three
            // graphics gives index 2.
            int graphicIndex = Mathf.Min(level, levelGraphics.Length) - 1;
            levelIndex = graphicIndex;
            levelGraphics[graphicIndex].SetActive(true);
            if (buildModeGraphics != null)
            {
                buildModeGraphics.SetActive(false);
            }
        }
    }

    // Queue so this is done when loadbalancer has time
    void OnEnable()
    {
        // The callback is registered only while the component is enabled and removed in OnDisable,
        // so disabled buildings stop refreshing.
        LoadBalancer.RegisterUpdateIshMethod(UpdateVisuals, 1.0f);
    }

    void OnDisable()
    {
        LoadBalancer.RemoveUpdateIshMethod(UpdateVisuals);
    }

    public void UpdateVisuals()
    {
        GUIViewController.ViewMode currentView = GUIViewController.GetSingleton().currentViewMode;
        var building = GetBuilding();
        // The build-mode overlay is shown only in the BUILD view for an unbuilt or upgrading
        // building; every other case hides it.
        if (currentView == GUIViewController.ViewMode.BUILD)
        {
            if (!building.isBuilt || building.isUpgrading)
            {
                if (underConstructionBuildModeGraphics != null)
                {
                    if(underConstructionBuildModeGraphics.activeSelf == false || firstUnderConstructionCheckDone == true)
                    {
                        underConstructionBuildModeGraphics.SetActive(true);
                    }
                }
            }
            else
            {
                if (underConstructionBuildModeGraphics != null)
                {
                    if (underConstructionBuildModeGraphics.activeSelf == true || firstUnderConstructionCheckDone == true)
                    {
                        underConstructionBuildModeGraphics.SetActive(false);
                    }
                }
            }
        }
        else if (underConstructionBuildModeGraphics != null)
        {
            if (underConstructionBuildModeGraphics.activeSelf == true || firstUnderConstructionCheckDone == true)
            {
                underConstructionBuildModeGraphics.SetActive(false);
            }
        }
        // The normal overlay is shown only in MAIN, ATTACK and VALIDATE views for an unbuilt or
        // upgrading building; other views hide it.
        switch (currentView)
        {
            case GUIViewController.ViewMode.MAIN:
            case GUIViewController.ViewMode.ATTACK:
            case GUIViewController.ViewMode.VALIDATE:
                if (!building.isBuilt || building.isUpgrading)
                {
                    if (underConstructionGraphics != null)
                    {
                        if(underConstructionGraphics.activeSelf == false || firstUnderConstructionCheckDone == true)
                        {
                            underConstructionGraphics.SetActive(true);
                        }
                    }
                }
                else
                {
                    if (underConstructionGraphics != null)
                    {
                        if (underConstructionGraphics.activeSelf == true || firstUnderConstructionCheckDone == true)
                        {
                            underConstructionGraphics.SetActive(false);
                        }
                    }
                }
                break;
            default:
                if (underConstructionGraphics != null)
                {
                    if (underConstructionGraphics.activeSelf == true || firstUnderConstructionCheckDone == true)
                    {
                        underConstructionGraphics.SetActive(false);
                    }
                }
                break;
        }
        firstUnderConstructionCheckDone = true;
    }

    public override void OnUpgradeFinished()
    {
        base.OnUpgradeFinished();
        // Running Start again refreshes the level graphic for the new level.
        Start();
    }
}
