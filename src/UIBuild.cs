/*
 * Drives the build screen's controls: leaving with a confirm dialog, choosing a wall material,
 * opening or closing the room panel, and a pre-validation pass that either saves a sketch and
 * moves to the Validate view or pans the camera to a failing object. It also runs the build part
 * of the tutorial. OnEnterTutorialState arms private flags. The matching button handler then
 * completes the objective through a broadcast to ICompleteTutorialObjectiveHandler, clears its
 * flag and sometimes arms the next one. Per tutorial state it limits which toggles, rooms and wall
 * connections are usable and sets animator booleans that show hints.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIBuild : GameViewBehaviour, IBuildRoomHandler, IBuildShowRoomsHandler, IEnterTutorialStateHandler, ITutorialWallDrawnHandler, IUIGameViewHandler
{
    private bool castleHasBeenEdited = false;
    /// <summary>
    /// Holds the ID of the dialog most recently opened by ExitGameView or Validate so the button
    /// callbacks can close it; opening a second dialog overwrites it.
    /// </summary>
    private int dialogWindowID;

    /// <summary>
    /// Root of the room panel; every IShowUIElementHandler beneath it is notified each time the
    /// rooms are shown.
    /// </summary>
    public GameObject roomsRoot;

    // Tutorial booleans
    private bool tutorialGoToRoom = false;
    /// <summary>
    /// Each flag is set by OnEnterTutorialState and cleared by the handler that completes its
    /// objective; tutorialBuildFirstRoom, once consumed in DoToggleRooms, arms
    /// tutorialClickDefensive.
    /// </summary>
    private bool tutorialBuildFirstRoom = false;
    private bool tutorialClickDefensive = false;
    private bool tutorialPlaceRoom = false;
    private bool tutorialGoToValidate = false;
    private bool tutorialSelectWood = false;
    private bool tutorialGoToArmyTab = false;
    private bool tutorialTapRoomsAgain = false;

    /// <summary>
    /// Content panels for the three room tabs; each tab's toggle handler passes its on/off state to
    /// the matching panel through SetBool1.
    /// </summary>
    public AnimatorMessageHelper resourceContent;
    public AnimatorMessageHelper armyContent;
    public AnimatorMessageHelper defenceContent;

    // Tutorial stuff
    public Toggle resourceToggle, armyToggle, defenceToggle;

    /// <summary>
    /// Static, so the count is shared by every instance; OnTutorialWallDrawn uses it to pick the
    /// next allowed segment, and each OnGameViewShown resets it to 0.
    /// </summary>
    public static int wallCount;
    public void OnGameViewShown()
    {
        wallCount = 0;
        castleHasBeenEdited = false;
        // The rooms panel always starts hidden when the build view opens.
        animator.SetBool("show_rooms", false);

        #region Tutorial Build to Nest
        // Entering the build view is itself the objective for GoToBuild and GoToBuildAgain, armed
        // in OnEnterTutorialState.
        if (tutorialGoToRoom)
        {
            tutorialGoToRoom = false;
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }
        #endregion
    }

    public void OnGameViewHidden()
    {
        animator.SetBool("show_rooms", false);
    }

    public void ExitGameView()
    {
        dialogWindowID = ShowDialogWindow(GetLocalizedText("build.quit.areyousure"), new List<DialogButton>()
        {
          new DialogButton(GetLocalizedText("build.quit.yes"), ConfirmExitGameView, false),
          new DialogButton(GetLocalizedText("build.quit.no"), CancelExitGameView, true)
        });
    }

    private void ConfirmExitGameView()
    {
        HideDialogWindow(dialogWindowID);
        RequestGameView(GameViewController.GameView.Main, GameViewController.GameViewChangeSource.UI);
    }

    private void CancelExitGameView()
    {
        HideDialogWindow(dialogWindowID);
    }

    public void SetBuildMaterial(string materialName)
    {
        // Parsing ignores case, so "wood" and "WOOD" give the same value; a name matching no
        // BuildMaterial throws ArgumentException.
        GameViewData.BuildMaterial material = (GameViewData.BuildMaterial)Enum.Parse(typeof(GameViewData.BuildMaterial), materialName, true);

        ConstructionPiece.PieceType type = ConstructionPiece.PieceType.WOOD;
        // BuildMaterial is cast straight to PieceType by underlying value, so the two enums must
        // stay in step; the WOOD default is always overwritten.
        type = (ConstructionPiece.PieceType)material;

        // broadcast...
        if (type == ConstructionPiece.PieceType.WOOD && tutorialSelectWood)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
            tutorialSelectWood = false;
        }

        // The previous selection is kept so listeners get both old and new materials; it is cast
        // back to BuildMaterial with the same value mapping.
        ConstructionPiece.PieceType oldPT = (ConstructionSingleton.GetSingleton() != null ? ConstructionSingleton.GetSingleton().selectedPieceType : 0);
        ConstructionSingleton.GetSingleton().selectedPieceType = type;

        BroadcastToAllGameObjectsWithInterface<IBuildMaterialChangedHandler>((x, y) => x.OnBuildMaterialChanged((GameViewData.BuildMaterial)oldPT, material));
    }

    public void ToggleRooms(bool showing)
    {
        // Button path, not forced, so while the tutorial runs it can only open the panel.
        DoToggleRooms(showing, false);
    }
    
    private void DoToggleRooms(bool showing, bool force)
    {
        // Tutorial stuff
        if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done && !(showing || force))
        {
            return;
        }

        animator.SetBool("show_rooms", showing);

        #region Tutorial Click on Room after Walls:
        // Any accepted toggle, opening or closing, completes these objectives.
        if (tutorialBuildFirstRoom)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
            tutorialBuildFirstRoom = false;
            tutorialClickDefensive = true;
        }
        if (tutorialTapRoomsAgain)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
            tutorialTapRoomsAgain = false;
        }
        #endregion

        if (showing)
        {
            // Only when opening: each IShowUIElementHandler under roomsRoot is told it became
            // visible.
            BroadcastToHierarchy<IShowUIElementHandler>(roomsRoot, (x, y) => x.OnUIElementShown());
        }
    }

    public void Validate()
    {
        #region Tutorial 'Validate' Only validate if pressed 'Validate' button
        // The objective completes on the press itself, even if the checks below fail.
        if (tutorialGoToValidate)
        {
            tutorialGoToValidate = false;
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }
        #endregion
        
        bool valid = true;
        GameObject invalidGo = null;
        // Every IPreValidatedObject is asked; if several fail, invalidGo ends as the last failing
        // one visited.
        BroadcastToAllGameObjectsWithInterface<IPreValidatedObject>((x, y) =>
        {
            if(!x.IsValid())
            {
                valid = false;
                invalidGo = x.GetGameObject();
            }
        });

        if (valid)
        {
            // Construction is saved as a sketch together with economy data before switching to
            // Validate.
            SaveGameStateManager.GetSingleton().SaveConstructionData(sketch: true);
            SaveGameStateManager.GetSingleton().SaveEconomyData(true);
            RequestGameView(GameViewController.GameView.Validate, GameViewController.GameViewChangeSource.UI);
        }
        else
        {
            // A single button closes the dialog and, when a failing object was found, pans the
            // camera to it.
            dialogWindowID = ShowDialogWindow(GetLocalizedText("build.prevalidate.fails"), new List<DialogButton>() 
            { 
                new DialogButton(GetLocalizedText("build.prevalidate.fails.continue"), 
                    () => 
                    {
                        if(invalidGo != null) 
                        {
                            BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(invalidGo.transform.position));
                        }
                        HideDialog();
                    }, true) 
            });
        }
    }

    private void HideDialog()
    {
        HideDialogWindow(dialogWindowID);
    }

    #region IBuildShowRoomsHandler
    public void OnTemporarilyHideRooms()
    {
        // Forced, so the panel hides even in the middle of the tutorial.
        DoToggleRooms(false, true);
    }

    public void OnReturnRooms()
    {
    }
    #endregion

    #region Tutorial Pressing Toggles
    public void TutorialPressResourceRooms(bool toggled)
    {
        resourceContent.SetBool1(toggled);
    }

    public void TutorialPressDefensiveRooms(bool toggled)
    {
        // In BuildFirstRoom, pressing the defensive tab is the step after opening the rooms, and
        // it arms tutorialPlaceRoom.
        if (tutorialClickDefensive)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
            tutorialClickDefensive = false;
            tutorialPlaceRoom = true;
        }

        defenceContent.SetBool1(toggled);
    }

    public void TutorialPressArmyRooms(bool toggled)
    {
        if (tutorialGoToArmyTab)
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
            tutorialGoToArmyTab = false;
        }

        armyContent.SetBool1(toggled);
    }
    #endregion

    // Tutorial stuff
    public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
    {
        // Every state starts from the same limits: a fixed allowed-connection pair and all three
        // room toggles locked. The branches below then loosen them.
        ConnectionPoint.OnTutorialSetAllowedConnection(new Vector2(-999, 0), new Vector2(-999, 4));

        defenceToggle.interactable = false;
        resourceToggle.interactable = false;
        armyToggle.interactable = false;

        // A separate if, not part of the chain below: GoToBuild states arm tutorialGoToRoom and
        // still fall through to the final else, which clears any only-buildable room.
        if (newState == TutorialManager.TutorialState.GoToBuild ||
            newState == TutorialManager.TutorialState.GoToBuildAgain)
        {
            tutorialGoToRoom = true;
        }

        if (newState == TutorialManager.TutorialState.BuildFirstRoom)
        {
            tutorialBuildFirstRoom = true;

            defenceToggle.interactable = true;

            // Only the harpoon defence may be built, and only the defensive tab unlocks.
            BroadcastToAllGameObjectsWithInterface<ISetOnlyBuildableRoomHandler>((x, y) => x.OnSetOnlyBuildableRoom(BuildingPiece.BuildingType.HARPOON_DEF));
        }
        else if (newState == TutorialManager.TutorialState.SelectWood)
        {
            tutorialSelectWood = true;
        }
        else if (newState == TutorialManager.TutorialState.BuildFirstWalls)
        {
            // Opens the first wall segment; OnTutorialWallDrawn then moves this window as walls
            // get drawn.
            ConnectionPoint.OnTutorialSetAllowedConnection(new Vector2(-8, 0), new Vector2(-16, 2));
        }
        else if (newState == TutorialManager.TutorialState.FirstValidate)
        {
            BroadcastToAllGameObjectsWithInterface<ISetOnlyBuildableRoomHandler>((x, y) => x.OnClearOnlyBuildableRoom());

            tutorialGoToValidate = true;
        }
        else if (newState == TutorialManager.TutorialState.BuildNest)
        {
            // BuildNest arms the rooms, army-tab and validate objectives together, limits building
            // to the nest and unlocks the army tab.
            tutorialTapRoomsAgain = true;
            tutorialGoToArmyTab = true;
            BroadcastToAllGameObjectsWithInterface<ISetOnlyBuildableRoomHandler>((x, y) => x.OnSetOnlyBuildableRoom(BuildingPiece.BuildingType.NEST));
            tutorialGoToValidate = true;

            armyToggle.interactable = true;
        }
        else if (newState == TutorialManager.TutorialState.BuildManaGenerator)
        {
            tutorialTapRoomsAgain = true;
            BroadcastToAllGameObjectsWithInterface<ISetOnlyBuildableRoomHandler>((x, y) => x.OnSetOnlyBuildableRoom(BuildingPiece.BuildingType.MANA_GENERATOR));

            tutorialGoToValidate = true;
        }
        else if (newState == TutorialManager.TutorialState.Done)
        {
            // Done lifts every limit: connections, toggles and, through the final else being
            // skipped, keeps no only-buildable room.
            ConnectionPoint.OnClearAllowedConnection();
            defenceToggle.interactable = true;
            resourceToggle.interactable = true;
            armyToggle.interactable = true;
        }
        else
        {
            BroadcastToAllGameObjectsWithInterface<ISetOnlyBuildableRoomHandler>((x, y) => x.OnClearOnlyBuildableRoom());
        }

        // The >= and != tests compare underlying enum values, so these hints follow
        // TutorialState's declared order. In BuildNest and BuildManaGenerator the validate hint is
        // held off here and turned on by OnRoomBuilt once the required room exists.
        animator.SetBool("tutorial_show_back", newState >= TutorialManager.TutorialState.SelectWood);
        animator.SetBool("tutorial_show_materials", (newState == TutorialManager.TutorialState.SelectWood ||
            newState == TutorialManager.TutorialState.BuildFirstWalls ||
            newState == TutorialManager.TutorialState.Done));
        animator.SetBool("tutorial_show_validate", (newState >= TutorialManager.TutorialState.FirstValidate &&
            newState != TutorialManager.TutorialState.BuildNest && newState != TutorialManager.TutorialState.BuildManaGenerator));
        animator.SetBool("tutorial_select_defensive", newState == TutorialManager.TutorialState.BuildFirstRoom);
        animator.SetBool("tutorial_select_army", newState == TutorialManager.TutorialState.BuildNest);
        animator.SetBool("tutorial_select_resource", newState == TutorialManager.TutorialState.BuildManaGenerator);
    }

    public void OnRoomBuilt(BuildingPiece room)
    {
        // Building a room forces the panel closed, even in the middle of the tutorial.
        DoToggleRooms(false, true);

        Debug.Log("room built!");
        // Validate appears only when the built room matches the current step; any other room type
        // leaves it hidden.
        if ((TutorialManager.tutorialState == TutorialManager.TutorialState.BuildNest && room.type == BuildingPiece.BuildingType.NEST) ||
            (TutorialManager.tutorialState == TutorialManager.TutorialState.BuildManaGenerator && room.type == BuildingPiece.BuildingType.MANA_GENERATOR))
        {
            animator.SetBool("tutorial_show_validate", true);
        }
    }

    public void OnTutorialWallDrawn()
    {
        // Each drawn wall moves the tutorial's allowed segment along: the first opens removal
        // between (-8,0) and (-16,2), the second and third open the next connections, and later
        // walls just complete objectives.
        wallCount++;
        if (wallCount == 1)
        {
            ConstructionPiece.allowRemoveStart = new Vector2(-8, 0);
            ConstructionPiece.allowRemoveEnd = new Vector2(-16, 2);
            ConnectionPoint.OnTutorialSetAllowedConnection(new Vector2(-999, 0), new Vector2(-999, 4));

            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }
        else if (wallCount == 2)
        {
            // The second wall closes the removal window again and opens (-8,0)-(-16,0) for the
            // next wall.
            ConstructionPiece.allowRemoveStart = new Vector2(-999, 0);
            ConstructionPiece.allowRemoveEnd = new Vector2(-999, 0);
            ConnectionPoint.OnTutorialSetAllowedConnection(new Vector2(-8, 0), new Vector2(-16, 0));
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }
        else if (wallCount == 3)
        {
            // The third wall only moves the allowed connection and completes no objective; the
            // next wall drawn does.
            ConnectionPoint.OnTutorialSetAllowedConnection(new Vector2(-16, 0), new Vector2(-16, -4));
        }
        else
        {
            BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());
        }
    }

}
