using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TutorialManager : GameViewBehaviour,
	IEventSystemHandler,
	IViewTransitionHandler,
	ICompleteTutorialObjectiveHandler,
	IDisplayTutorialDialogHandler
{
	// Enumerate the states of the tutorial
	public enum TutorialState
	{
		None,
		Welcome,                    // Game welcomes you to Dragon's Keep
		GoldGeneratorIntroduction,  // Game explains you're running low on gold
		IntroduceBuilder,           // Game introduces the builder concept - USE IntroducingBuilder SCREEN HELP GUI
		TapBuilder,                 // Game waits for you to tap on a local or remote builder
		GoToBuild,                  // Game asks you to switch to build screen
		BuildFirstRoom,             // Game asks you to build a new room
		FirstValidate,              // Game asks you to validate your new room
		ReturnToMain,               // Game asks you to head back to the main screen
		CompleteHarpoon,            // Game asks you to go back to castle to complete the harpoon
		HarpoonCompleted,           // Game shows you the harpoon is ready for battle
		FirstAttackTutorial,
		EnemyAttacks,               // Game tell you an enemy has attacked you, revenge attack!
		WatchAttack,                // Game asks you to watch the first attack cinematic
		RevengeAttack,              // Game asks you to attack someone - USE REVENGE ATTACK SCREEN HELP GUI
		SelectAmmo,                 // Game explains the different ammo types available - USE SelectAmmoType SCREEN HELP GUI
		FireAtCastle,               // Game asks you to fire the harpoon - USE Fire1Stone SCREEN HELP GUI
		SelectWhelp,                // Game asks you to select a whelp
		DeployTroops,               // Game asks you to deploy your whelp
		FinishAttack,               // Game tells you to kill the last invader. Only one wall remaining!
		AttackResult,               // Game tells you the result of your attack
		FirstVictory,
		MoreBuilders,               // Game: You'll need more builders.
		UpgradeBuilder,             // Game: Tap to upgrade one of your builders.
		GoToBuildAgain,             // Game: Okay, now head to the build screen.
		TutorialPopUpWood,
		SelectWood,                 // Game: Wood is necessary for builds.
		BuildFirstWalls,            // Game: Buy 10 wood walls.
		BuildNest,                  // Game: Now build your nest.
		BuildManaGenerator,         // Game: Now we need a way to gen mana.
		VerifyAgain,                // Game: Lets try to build again. // USE CompletePlacementTurn  SCREEN HELP GUI
		CompleteNest,               // Game: Tap your nest.
		NestCompleted,              // Game: Shows the nest is complete and makes your whelps invincible for a long time
		GoToTrain,                  // Game: Train some whelps.
		TrainWhelps,                // Game: Choose Whelps.
		TrainStones,                // Game: Choose Rock Worms.
		CompleteTraining,           // Game: One whelp left! Just complete training.
		TrainingCompleted,          // Game tells you to get ready for battle
		SelectUsername,
		YoureDone,                  // Game: You are now ready to battle..
		Done,                       // Game gives them control of the screen
	}

	[Serializable]
	public class TutorialPhase
	{
		[Serializable]
		public class DialogLine
		{
			public string textKey;
			public TutorialDialogController.TutorialCharacter character;
			public bool blockInteraction;
			public bool tapToAdvance;
			public bool keepBlockingAfterLine;
			public bool displayOnTopLeft;
			public bool displayOnBottomRight;

			public string highlightOnStart = string.Empty;
		}

		public TutorialState tutorialState;
		public List<DialogLine> lines;
	}

	private List<TutorialState> cantStartFromThese = new List<TutorialState>
	{
		TutorialState.GoldGeneratorIntroduction,
		TutorialState.TapBuilder,
		TutorialState.GoToBuild,
		TutorialState.BuildFirstRoom,
		TutorialState.FirstValidate,
		TutorialState.ReturnToMain,
		TutorialState.HarpoonCompleted,
		TutorialState.WatchAttack,
		TutorialState.RevengeAttack,
		TutorialState.SelectAmmo,
		TutorialState.FireAtCastle,
		TutorialState.SelectWhelp,
		TutorialState.DeployTroops,
		TutorialState.FinishAttack,
		TutorialState.AttackResult,
		TutorialState.UpgradeBuilder,
		TutorialState.TutorialPopUpWood,
		TutorialState.SelectWood,
		TutorialState.BuildFirstWalls,
		TutorialState.BuildNest,
		TutorialState.BuildManaGenerator,
		TutorialState.VerifyAgain,
		TutorialState.TrainWhelps,
		TutorialState.TrainStones,
	};

	private List<TutorialPhase> phases = TutorialPhases.phases;

	public static TutorialState tutorialState; 

	// Real dragon type to send when attacking
	public static AerialLauncher.AmmoType TutorialDragonType = AerialLauncher.AmmoType.BOLT_DRAGON;

	// So sometimes we want the builder panel not to open when pressing a tutorial build.
	public static bool buildingInspectEnabled = true;

	private bool debugSkipTutorial = false;

	public static BuildingPiece.BuildingType typeBuildingInspectEnabled;

	private bool completedOnThisPhase = false;

	private static TutorialManager singleton;

	public static TutorialManager GetSingleton()
	{
		if (singleton == null)
		{
			singleton = FindObjectOfType<TutorialManager>();
		}
		return singleton;
	}

	// Entry into the tutorial manager
	// Should only be called if the game is in tutorial state
	public void Init()
	{
		// This local shadows the static field. Only the next-view fields are set here; the static
		// is written later by FastForward.
		TutorialState tutorialState;
		if (GameEditorSettings.NETWORKING_ENABLED)
		{
			tutorialState = TutorialManager.tutorialState;
		}
		else
		{
			// Without networking the state comes from PlayerPrefs and defaults to Welcome.
			// Enum.Parse throws if the saved string is not a TutorialState name.
			tutorialState = (TutorialState)Enum.Parse(typeof(TutorialState), PlayerPrefs.GetString("tutorial_state", TutorialState.Welcome.ToString()));
		}

		// In the editor or with the debug flag, the tutorial is skipped by jumping straight to
		// Done on the next view.
		if (debugSkipTutorial || GameEditorSettings.IS_EDITOR)
		{
			loadStateWhenEnteringNextView = TutorialState.Done;
			loadWhenEnteringNextView = true;
		}
		else if (tutorialState == TutorialState.None)
		{
			// The player is at the main screen and starting the tutorial
			// Fastfwd to welcome message
			loadStateWhenEnteringNextView = TutorialState.Welcome;
			loadWhenEnteringNextView = true;
		}
		else
		{
			// Load the correct view
			for (; cantStartFromThese.Contains(tutorialState); tutorialState--)
			{
				// Eg, for attack phase test, need to have harpoon placed and completed.
				// Just fast rewind until it's good
			}
			loadStateWhenEnteringNextView = tutorialState;
			loadWhenEnteringNextView = true;
		}
	}

	private bool loadWhenEnteringNextView;
	private TutorialState loadStateWhenEnteringNextView;

	// For handling when next view is delayed
	private Dictionary<GameViewController.GameView, List<Action>> actionsForView = new Dictionary<GameViewController.GameView, List<Action>>();

	protected void DelayUntilScene(GameViewController.GameView view, Action action)
	{
		if (!actionsForView.ContainsKey(view))
		{
			actionsForView[view] = new List<Action>();
		}
		actionsForView[view].Add(action);
	}

	public void OnHideViewUI(GameViewController.GameView view, GameViewController.GameView nextView, bool showTransitionUI)
	{
	}

	public void OnDisplayNewUI(GameViewController.GameView view, GameViewController.GameView oldView, bool showTransitionUI)
	{
		// The Start and ServerBlocks views are skipped, so the pending fast-forward and delayed
		// actions wait until a real game view appears.
		if (view == GameViewController.GameView.Start || view == GameViewController.GameView.ServerBlocks)
		{
			return;
		}

		if (loadWhenEnteringNextView)
		{
			loadWhenEnteringNextView = false;
			FastForward(loadStateWhenEnteringNextView);
		}

		// A little unsightly but sometimes we may need to pre-load the inventory ourselves :)
		if (tutorialState == TutorialState.SelectAmmo && view == GameViewController.GameView.Attack)
		{
			AttackInventory.GetSingleton().AddToInventory(AerialLauncher.AmmoType.AMMO_STONE, 3);
		}

		if (actionsForView.ContainsKey(view))
		{
			// Actions run once and are then cleared, so an action added for a view fires only on
			// the next display of that view.
			foreach (var action in actionsForView[view])
			{
				action();
			}
			actionsForView[view].Clear();
		}
	}

	private int currentLineNumber;
	private int completedQueue;

	private void NextState()
	{
		completedOnThisPhase = false;

		// Go to the next (or first)
		tutorialState++;
		// Incrementing past the last enum value would give an undefined state, so it is clamped to
		// Done.
		if ((int)tutorialState > (int)TutorialState.Done)
		{
			tutorialState = TutorialState.Done;
		}

		LoggingHelper.Logger.Log("tutorial_next_state", new Dictionary<string, object>
		{
			{ "state", tutorialState.ToString() }
		});

		// We're in a new state now.
		StartState();
	}

	private List<TutorialPhase.DialogLine> lineQueue = new List<TutorialPhase.DialogLine>();

	private void StartState()
	{
		LanguageController.textVariables["%TUTORIAL_COUNTER"] = "0";

		// Only these milestone states are saved to the server. Every state is still saved to
		// PlayerPrefs below, so local progress can be ahead of the server's.
		if (tutorialState == TutorialState.Done ||
			tutorialState == TutorialState.SelectAmmo ||
			tutorialState == TutorialState.GoToBuildAgain ||
			tutorialState == TutorialState.SelectUsername ||
			tutorialState == TutorialState.GoToTrain)
		{
			NetworkManager.GetSingleton().SaveTutorialProgress(tutorialState);
		}

		PlayerPrefs.SetString("tutorial_state", tutorialState.ToString());
		PlayerPrefs.Save();

		// by default show zoomed in instead
		BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnResetCameraZoom());

		// Handle special phases
		// The fast-forward happens independently of a phase, so we have to duplicate some stuff here.
		if ((int)tutorialState >= (int)TutorialState.BuildFirstRoom && (int)tutorialState < (int)TutorialState.ReturnToMain ||
			tutorialState == TutorialState.BuildNest)
		{
			if (currentGameView != GameViewController.GameView.Build)
			{
				loadWhenEnteringNextView = true;
				loadStateWhenEnteringNextView = tutorialState;
				RequestGameView(GameViewController.GameView.Build, GameViewController.GameViewChangeSource.System);
				return;
			}
		}

		if (tutorialState == TutorialState.CompleteHarpoon)
		{
			// Grants crystals only when the player has none, so re-entering this state does not
			// keep adding 300.
			if (ResourceManager.GetSingleton().GetAmount(ResourceManager.ResourceType.CRYSTAL) == 0)
			{
				DelayThenDo(0.5f, () => ResourceManager.GetSingleton().AddToResource(ResourceManager.ResourceType.CRYSTAL, 300, false));
			}
		}
		else if (tutorialState == TutorialState.WatchAttack)
		{
			// Order matters here: the attack UI is hidden before the server attack starts, and the
			// cinematic flag is set for the attack that follows.
			FindObjectOfType<UIAttack>().HideForCinematic();
			NetworkManager.GetSingleton().AttackOwnCastle();
			AttackManager.tutorialCinematic = true;
		}
		else if (tutorialState == TutorialState.RevengeAttack)
		{
			AttackManager.tutorialCinematic = true;
		}
		else if (tutorialState == TutorialState.SelectAmmo)
		{
			AttackManager.tutorialCinematic = false;
			AttackManager.tutorialFirstAttack = true;

			UIFindOpponent.randomOpponent = false;
			// Forces the fixed tutorial level instead of a random opponent before switching to
			// FindOpponent.
			UIFindOpponent.levelToAttack = "pve_tutorial";
			RequestGameView(GameViewController.GameView.FindOpponent, GameViewController.GameViewChangeSource.System);
		}
		else if (tutorialState == TutorialState.FireAtCastle)
		{
			AttackManager.tutorialCinematic = false;
			AttackManager.tutorialFirstAttack = true;
		}
		else if (tutorialState == TutorialState.SelectWhelp)
		{
			AttackManager.tutorialCinematic = false;
			AttackManager.tutorialFirstAttack = true;
			AttackInventory.GetSingleton().AddToInventory(TutorialDragonType, 3);
		}
		else if (tutorialState == TutorialState.SelectUsername)
		{
			BroadcastToAllGameObjectsWithInterface<ISelectUsernameHandler>((x, y) => x.OnSelectUsernameShown());
		}
		else
		{
			AttackManager.tutorialFirstAttack = false;
			AttackManager.tutorialCinematic = false;
		}

		// Building inspection is off by default and only allowed in states that ask the player to
		// tap a building. typeBuildingInspectEnabled is only assigned for some of those states, so
		// CompleteTraining keeps the type set by GoToTrain.
		buildingInspectEnabled = tutorialState == TutorialState.CompleteHarpoon ||
			tutorialState == TutorialState.UpgradeBuilder ||
			tutorialState == TutorialState.CompleteNest ||
			tutorialState == TutorialState.GoToTrain ||
			tutorialState == TutorialState.CompleteTraining;

		if (tutorialState == TutorialState.CompleteHarpoon)
		{
			typeBuildingInspectEnabled = BuildingPiece.BuildingType.HARPOON_DEF;
		}
		if (tutorialState == TutorialState.CompleteNest)
		{
			typeBuildingInspectEnabled = BuildingPiece.BuildingType.NEST;
		}
		if (tutorialState == TutorialState.GoToTrain)
		{
			typeBuildingInspectEnabled = BuildingPiece.BuildingType.NEST;
		}
		if (tutorialState == TutorialState.UpgradeBuilder)
		{
			typeBuildingInspectEnabled = BuildingPiece.BuildingType.BUILDER;
		}

		// This is just a broadcast in case other scripts want to hear the new state..
		BroadcastToAllGameObjectsWithInterface<IEnterTutorialStateHandler>((x, y) => x.OnEnterTutorialState(this, tutorialState));

		// Get queue of dialogs
		currentLineNumber = 0;
		TutorialPhase tutorialPhase = GetTutorialPhase(tutorialState);
		if (tutorialPhase != null)
		{
			// Appends to lineQueue rather than replacing it. NextState does not clear it, so any
			// lines left over from a phase that ended by dialog-hide would play first.
			lineQueue.AddRange(tutorialPhase.lines);
			if (lineQueue.Count > 0)
			{
				// Start queue
				StartLine();
			}
		}
		else if (tutorialState != TutorialState.Done)
		{
			// A state with no lines (FirstAttackTutorial, FirstVictory, TutorialPopUpWood) only marks a point in the
			// order that other scripts compare with: it passes on at once.
			NextState();
			return;
		}

		if (tutorialState == TutorialState.GoToTrain ||
			tutorialState == TutorialState.CompleteTraining)
		{
			DelayThenDo(0.5f, () =>
			{
				TroopHousing nest = FindObjectOfType<TroopHousing>();
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(nest.transform.position));
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnZoomCameraBy(3));
			});
		}
		else if (tutorialState == TutorialState.CompleteNest)
		{
			// The nest and harpoon may not exist until the Main view loads, so the camera pan
			// waits for that view and then another 0.5s.
			DelayUntilScene(GameViewController.GameView.Main, () =>
			{
				DelayThenDo(0.5f, () =>
				{
					TroopHousing nest = FindObjectOfType<TroopHousing>();
					BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(nest.transform.position));
					BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnZoomCameraBy(3));
				});
			});
		}
		else if (tutorialState == TutorialState.CompleteHarpoon)
		{
			DelayUntilScene(GameViewController.GameView.Main, () =>
			{
				DelayThenDo(0.5f, () =>
				{
					ShootingDefense harpoon = FindObjectOfType<ShootingDefense>();
					BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(harpoon.transform.position));
					BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnZoomCameraBy(3));
				});
			});
		}
		else if (tutorialState == TutorialState.TapBuilder || tutorialState == TutorialState.UpgradeBuilder)
		{
			DelayThenDo(0.5f, () =>
			{
				Builder builder = FindObjectOfType<Builder>();
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnMoveCameraToTarget(builder.transform.position));
				BroadcastToAllGameObjectsWithInterface<IPanCameraToTargetHandler>((x, y) => x.OnZoomCameraBy(3));
			});
		}
	}

	private void FastForward(TutorialState state)
	{
		tutorialState = state;
		StartState();
	}

	private void StartLine()
	{
		currentLineNumber++;
		LoggingHelper.Logger.Log("tutorial_line_start", new Dictionary<string, object>
		{
			{ "state", tutorialState.ToString() },
			{ "lineNumber", currentLineNumber },
		});


		// An empty highlightOnStart means no highlight. A null value would pass this check and be
		// broadcast.
		if (lineQueue[0].highlightOnStart != string.Empty)
		{
			BroadcastToAllGameObjectsWithInterface<ITutorialHighlightHandler>((x, y) => x.OnTutorialHighlightTarget(lineQueue[0].highlightOnStart));
		}

		// Keeps the character on screen when the next line has the same character and corner. On
		// the last line of a phase it peeks at the first line of the next phase, past a state with no lines.
		bool keepAfterComplete = lineQueue.Count > 1 ? ShouldCharacterStay(lineQueue[0], lineQueue[1])
			: ((int)tutorialState + 1 < (int)TutorialState.Done ? ShouldCharacterStay(lineQueue[0], (GetTutorialPhase(tutorialState + 1) ?? GetTutorialPhase(tutorialState + 2)).lines[0]) : false);

		BroadcastToAllGameObjectsWithInterface<IDisplayTutorialDialogHandler>((x, y) => x.OnDisplayTutorialDialog(lineQueue[0].character, lineQueue[0].textKey, lineQueue[0].blockInteraction, !lineQueue[0].tapToAdvance, lineQueue[0].keepBlockingAfterLine, lineQueue[0].displayOnTopLeft, lineQueue[0].displayOnBottomRight, keepAfterComplete));

		lineQueue.RemoveAt(0);
	}

	private bool ShouldCharacterStay(TutorialPhase.DialogLine current, TutorialPhase.DialogLine next)
	{
		return current.character == next.character && current.displayOnBottomRight == next.displayOnBottomRight && current.displayOnTopLeft == next.displayOnTopLeft;
	}

	private TutorialPhase GetTutorialPhase(TutorialState state)
	{
		foreach (TutorialPhase phase in phases)
		{
			if (phase.tutorialState == state)
			{
				return phase;
			}
		}
		Debug.LogWarning("no tutorial phase found for " + state);
		return null;
	}

	public void OnDisplayTutorialDialog(TutorialDialogController.TutorialCharacter character, string dialogKey, bool blockInteraction, bool requireTaskCompletionToContinue, bool keepBlocking, bool displayOnTopLeft, bool displayOnBottomRight, bool keepAfterComplete)
	{
	}

	IEnumerator WaitAndCallOnHideTutorialDialog()
	{
		Debug.Log("WaitAndCallOnHideTutorialDialog");
		yield return new WaitForSeconds(0.5f);
		OnHideTutorialDialog();
	}

	public void OnHideTutorialDialog()
	{
		LoggingHelper.Logger.Log("tutorial_line_done", new Dictionary<string, object>
		{
			{ "state", tutorialState.ToString() },
			{ "lineNumber", currentLineNumber },
		});


		// A second hide within the one-second window is not dropped. It is retried every 0.5s
		// until completedQueue falls back to 0, so two hides still advance two lines, spaced
		// apart.
		if (completedQueue > 0)
		{
			StartCoroutine(WaitAndCallOnHideTutorialDialog());
			return;
		}

		completedQueue++;

		// Start off the queue's next dialog
		if (lineQueue.Count > 0)
		{
			DelayThenDo(0.25f, () =>
			{
				// A phase completed meanwhile has emptied the queue.
				if (lineQueue.Count > 0)
					StartLine();
			});
		}
		else
		{
			// Phase is over
			DelayThenDo(0.5f, () =>
			{
				NextState();
			});
		}

		// Allow a little leeway from interruptions
		DelayThenDo(1.0f, () =>
		{
			// OnCompletePhase may have cleared the counter already.
			if (completedQueue > 0)
				completedQueue--;
		});
	}

	public void OnCompletePhase()
	{
		// Only the first completion per phase counts. NextState resets the flag, so duplicate
		// objective reports inside the 0.5s delay cannot skip a state.
		if (completedOnThisPhase)
		{
			return;
		}

		completedOnThisPhase = true;
		// Clears the pending-hide guard and any queued lines so a phase finished early does not
		// keep showing its dialog.
		completedQueue = 0;
		lineQueue.Clear();
		DelayThenDo(0.5f, () => NextState());
	}

	public void OnTutorialCounterUpdated(int count)
	{
	}

	public static void ResetTutorialProgress()
	{
		PlayerPrefs.DeleteKey("tutorial_state");
		PlayerPrefs.Save();
		// Resets to None so that Init starts again from Welcome.
		tutorialState = TutorialState.None;
	}

	public void OnTutorialObjectiveCompleted()
	{
		Debug.Log("Tutorial objective complete! " + tutorialState);
		BroadcastToAllGameObjectsWithInterface<IDisplayTutorialDialogHandler>((x, y) => x.OnHideTutorialDialog());
	}
}
