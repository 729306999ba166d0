/*
 * A destroyable room that tracks its construction and upgrade timers, where it may be placed,
 * tutorial damage limits and how it answers targeting queries. Awake registers it as a target,
 * caches its attack rectangle and the layers of its inspect objects, and runs Init when it is
 * already built; Init loads the configuration for its level and starts construction if no start
 * time exists. Each Update compares the debugged timestamp with CompletedAt to finish building or
 * upgrading, which notifies every BuildingFeature and broadcasts the change. A drag runs OnMoved,
 * then OnMoveCompleted, then IsValidPosition, and ends by snapping back or destroying a
 * never-placed room. An upgrade runs Upgrade, then the asynchronous resource charge, then
 * DoUpgrade, and ends in OnUpgradeFinished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class BuildingPiece : DestroyablePiece, ITargetHandler, IEnterTutorialStateHandler, IInspectRoomHandler {
	public enum BuildingType {
        THRONE_ROOM, SLEEPING_QUARTERS, ALCHEMIST, MAGE_ROOM, ARMORY, GOLD_GENERATOR, GOLD_STORAGE, MANA_GENERATOR, MANA_STORAGE, ARCHERS_TOWER, FIRE_DEF, LIGHTNING_DEF, ICE_DEF, BUILDER, WORKSHOP, NEST, HARPOON_DEF
    }

	public BuildingType type;
	public int buildingLevel = 1;

    public GameObject buildingMenuPrefab;
	public bool isUnderground;

	/// <summary>
	/// Not serialized by Unity; CompletedAt adds buildingTime or upgradeTime to the matching start
	/// timestamp, and Upgrade charges upgradeCost in costResource.
	/// </summary>
	[System.NonSerialized]
    public int buildingTime;
    [System.NonSerialized]
    public int buildingCost;
    [System.NonSerialized]
    public int upgradeTime;
    [System.NonSerialized]
    public int upgradeCost;
    [System.NonSerialized]
    public ResourceManager.ResourceType costResource;

    public bool isBuilt;

    [HideInInspector]
    public double buildingStartedTimestamp;
    [HideInInspector]
    public bool isUpgrading;
    [HideInInspector]
    public double upgradeStartedTimestamp;
    [HideInInspector]
    public float roomContentHealth;
    float contentDamage;
    Vector3 lastPos;
    
    /// <summary>
    /// Null until Init runs or the first valid placement; OnMoveCompleted uses null to report the
    /// first placement once, and MoveBackToValidPos destroys the room when it is still null.
    /// </summary>
    Vector3? lastValidPos = null;

    public GameObject contentDestroyedPrefab;
    Collider2D floorCollider;

    /// <summary>
    /// Filled in Awake in the same order as bringTheseAboveUIOnInspect, so OnHideInspectRoom can
    /// restore each object by index; the two lists must keep matching positions.
    /// </summary>
    List<string> realLayers = new List<string>();
    public List<GameObject> bringTheseAboveUIOnInspect;

    /// <summary>
    /// Local-space rectangle built from attackCollider; GetAttackableRect shifts its center into
    /// world space. It stays zero-sized when attackCollider is null.
    /// </summary>
    private Rect attackableRect;
    public BoxCollider2D attackCollider;
    public BoxCollider2D buildModeCollider;
    public BoxCollider2D sizeCollider;

    [HideInInspector]
    public List<Target.TargetTag> targetTags = new List<Target.TargetTag>();
    public bool placedToAFloor = true;

    protected void Awake() {
        base.Awake();
        Target.TargetCreated(this);

        attackableRect = new Rect();

		if (attackCollider != null)
		{
			attackableRect.width = attackCollider.size.x;
			attackableRect.height = attackCollider.size.y;
			attackableRect.center = attackCollider.offset;
		}

        // Already built rooms (loaded or placed in the scene) are configured at once.
        if (isBuilt) {
            Init();
        }

		for (var i = 0; i < bringTheseAboveUIOnInspect.Count; i++)
		{
			realLayers.Add(LayerMask.LayerToName(bringTheseAboveUIOnInspect[i].layer));
		}

        // Sent for every room on creation, with false, whether it is built or not.
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IBuildHandler>((x, y) => x.OnBuildStarted(this, false));
    }

    public bool HasBeenValidated()
    {
        // True once the room is built or its construction start has been stamped.
        return isBuilt || buildingStartedTimestamp > 0;
    }

    protected override void Start() {
        base.Start();
        lastPos = transform.position;
        // z is zeroed to match the stored position written by OnMoved.
        lastPos.z = 0;

        FloorPiece floor = GetComponentInChildren<FloorPiece>();

        // Kept so OnCollisionEnter2D can ignore contacts on the room's own floor.
        if (floor != null) {
            floorCollider = floor.GetComponent<Collider2D>();
        }

        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IRoomCreatedHandler>((x, y) => x.OnRoomCreated(this));
    }

    public void Init() {
        // Configs load first so the timers and costs exist before SetBuilt and StartConstruction
        // read them. SetBuilt does nothing unless isBuilt is set. Setting lastValidPos here means
        // a later invalid move snaps back instead of destroying the room.
        BuildingConfigurations.SetConfigs(this, buildingLevel);
        SetBuilt();

        lastValidPos = transform.position;
        if (!isBuilt && buildingStartedTimestamp == 0) {
            StartConstruction();
        }

		// Restores the upgrade flag on features, for a room loaded while upgrading.
		foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
			buildingFeature.isUpgrading = isUpgrading;
		}

		if (GameViewBehaviour.currentGameView != GameViewController.GameView.Build) {
			buildModeCollider.gameObject.SetActive(false);
		}
		
    }

	/// <summary>
	/// Goes negative once the timer is past; a build started at 1000 with buildingTime 60 gives 30
	/// at time 1030.
	/// </summary>
	public double GetTimeLeft() {
		return CompletedAt() - Helper.GetDebuggedTimestamp();
	}

	public double CompletedAt() {
		if (isUpgrading) {
			return upgradeStartedTimestamp + upgradeTime;
		} else {
			return buildingStartedTimestamp + buildingTime;
		}
	}
    


	protected override void Update () {
		base.Update();
        
		GUIViewController.ViewMode viewMode = GUIViewController.GetSingleton().currentViewMode;
		// All timer and tutorial logic runs only in the default view mode.
		if (viewMode != default(GUIViewController.ViewMode)) {
			return;
		}

		if (isBuilt) {
            // (CompleteHarpoon and harpoon) or (CompleteNest and nest), of a room the player built (a seeded one has no
            // start time). It fires on every frame the condition holds.
            if (buildingStartedTimestamp > 0 && (TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteHarpoon && type == BuildingType.HARPOON_DEF || TutorialManager.tutorialState == TutorialManager.TutorialState.CompleteNest && type == BuildingType.NEST)) {
                GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnCompletePhase());
            }
        }

        // During construction isUpgrading is false, so CompletedAt uses the build timer;
        // INSTANT_COMPLETE_BUILDINGS finishes either timer at once.
        if (!isBuilt || isUpgrading) {
			if (!isBuilt) {
				if (Helper.GetDebuggedTimestamp() >= CompletedAt() || GameEditorSettings.INSTANT_COMPLETE_BUILDINGS) {
					isBuilt = true;
					SetBuilt(true);
				}
			}

			if (isUpgrading) {
				if (Helper.GetDebuggedTimestamp() >= CompletedAt() || GameEditorSettings.INSTANT_COMPLETE_BUILDINGS) {
					// Cleared before OnUpgradeFinished so the level rises only once instead of on
					// every later frame.
					isUpgrading = false;	
					OnUpgradeFinished();
				}
			}
		}
    }
	public override void FixedUpdate() {
		base.FixedUpdate();

        // In ATTACK or VALIDATE view a room tilted past 35 degrees either way is destroyed.
        // eulerAngles.z lies in 0 to 360, so 20 passes the first test, 340 gives |340-360| = 20
        // and survives, and 300 gives 60 and is destroyed.
        if (GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.ATTACK ||
            GUIViewController.GetSingleton().currentViewMode == GUIViewController.ViewMode.VALIDATE) {
            Quaternion rot = transform.rotation;
            Vector3 euler = rot.eulerAngles; //this fixes values above 360
            if (Mathf.Abs(euler.z) > 35f) {
                if (Mathf.Abs(transform.rotation.eulerAngles.z - 360f) > 35f) {
                    DestroyPiece();
                }
            }
        }
	}

	protected override void OnDamageReceived(float damage) {
		GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IRoomDamagedHandler>((x, y) => x.RoomDamaged(this, damage));
	}

	public override void HitDamage(float damage, bool isStructural) {
		// With the tutorial flag set, damage is cut so forceTaken stops at 75% of forceToEndure:
		// with forceToEndure 100, forceTaken 70 and damage 10, 80 > 75, so damage becomes 5. The
		// base call always receives isStructural true.
		if (tutorialCantGoBelow25PercentHealth && damage + forceTaken > forceToEndure * 0.75f)
        {
            damage = (forceToEndure * 0.75f) - forceTaken;
        }
        base.HitDamage(damage, true);
	}

    protected override void OnCollisionEnter2D(Collision2D collision) {
        // Collisions whose first contact lists the floor collider as otherCollider are not passed
        // on.
        if (collision.contacts[0].otherCollider != floorCollider) { 
            base.OnCollisionEnter2D(collision);
        }
    }

    #region Construction
    /// <summary>
    /// justBuilt is true only when construction has just finished (Update, InstantComplete), which
    /// saves the game and logs room_built; Init calls it with false for loaded rooms.
    /// OnBuildFinished is not sent while an upgrade is running.
    /// </summary>
    public void SetBuilt(bool justBuilt = false) {
		if (isBuilt) {
			foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
				buildingFeature.isBuilt = true;
				buildingFeature.AfterConstructed();
			}

			if (!isUpgrading) {
				GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IBuildHandler>((x, y) => x.OnBuildFinished(this, justBuilt));
			}

			if (justBuilt) {
				SaveGameStateManager.GetSingleton().OnCastleChanged(true);
				SaveGameStateManager.GetSingleton().OnEconomyChanged(true);
                LoggingHelper.Logger.Log("room_built", new Dictionary<string, object>() {
                    {
                        "type", type
                    }
                });
			}
		}
	}

    protected override void DoOnMouseDown() {
		base.DoOnMouseDown();
        // In any view other than BUILD, PinchZoom is told a building is under the pointer.
        if (GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD) {
            PinchZoom.GetSingleton().BuildingPointerDown();
        }
    }
	protected override void DoOnMouseUp() {
		base.DoOnMouseUp();
		// Clicks count only in the default view and when the touch was not a drag or pinch. Every
		// feature's OnClick runs; only when none handles it does a ResourceGenerator get the
		// click, and failing that the room opens for inspection if the tutorial is done or allows
		// this type.
		if (GUIViewController.GetSingleton().currentViewMode != default(GUIViewController.ViewMode)) {
			return;
		}
		

		if (!PinchZoom.currentTouchIsDragOrPinch) {
			bool eventFired = false;
			foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
				if (buildingFeature.OnClick()) {
					eventFired = true;
				}
			}

			if (!eventFired) {
				ResourceGenerator generator = GetComponent<ResourceGenerator>();
				if (generator != null && generator.OnClick()) {                    
				} else if (TutorialManager.tutorialState == TutorialManager.TutorialState.Done || TutorialManager.buildingInspectEnabled && type == TutorialManager.typeBuildingInspectEnabled)
                {
                    GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IInspectRoomHandler>((x, y) => x.OnDisplayInspectRoom(this));
                }
			}
		}
	}

	public void StartConstruction() {
		// Outside the default view nothing is stamped, so buildingStartedTimestamp stays zero.
		if (GUIViewController.GetSingleton().currentViewMode != default(GUIViewController.ViewMode)) {
			return;
		}

		buildingStartedTimestamp = Helper.GetDebuggedTimestamp();
		foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
			buildingFeature.StartConstruction();
		}

		SaveGameStateManager.GetSingleton().OnCastleChanged(false);
		SaveGameStateManager.GetSingleton().OnEconomyChanged(false);
	}

	/// <summary>
	/// Set on the first real movement so OnRoomMoveStarted fires once per drag; cleared only when a
	/// move ends at a valid position.
	/// </summary>
	bool isMoving = false;
	public void OnMoved() {
		// Movements under 0.1 units are ignored.
		if (Vector2.Distance(lastPos, transform.position) < 0.1f) {
			return;
		}
		lastPos = transform.position;
		lastPos.z = 0;

		if (!isMoving) {
			isMoving = true;
            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IRoomMoveHandler>((x, y) => x.OnRoomMoveStarted(this));
		}
	}
	public void OnMoveCompleted() {
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IRoomMoveHandler>((x, y) => x.OnRoomMoved(this));
        // A position required by the tutorial replaces where the player dropped the room, is used
        // once and completes the objective.
        if (requiredTutorialPlacement != null)
        {
            transform.position = requiredTutorialPlacement.Value;
            requiredTutorialPlacement = null;
            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ICompleteTutorialObjectiveHandler>((x, y) => x.OnTutorialObjectiveCompleted());

        }
        if (IsValidPosition()) {
			if (lastValidPos == null && !isBuilt) {
				ConstructionSingleton.GetSingleton().OnBuildingPlacedSuccessfully(this);
			}
			lastValidPos = transform.position;
		} else {
			// Returning here leaves isMoving true; the coroutine calls OnMoveCompleted again,
			// which clears it after the snap back.
			StartCoroutine(MoveBackToValidPos());
			return;
		}
		isMoving = false;
	}
	/// <summary>
	/// Checks the build-mode collider bounds. Underground rooms need both the min and max corners
	/// inside undergroundBuildArea and no foreign collider on Rooms; other rooms need no foreign
	/// collider on the three listed layers. The room's own child colliders never count as overlaps.
	/// </summary>
	public bool IsValidPosition() {
		Bounds bounds = buildModeCollider.bounds;
		Vector3 min, max;
		min = bounds.min;
		max = buildModeCollider.bounds.max;

		if (isUnderground) {
			if (!ConstructionSingleton.GetSingleton().undergroundBuildArea.OverlapPoint(min) ||
			    !ConstructionSingleton.GetSingleton().undergroundBuildArea.OverlapPoint(max)) {
				return false;
			}
			int searchLayer = 1 << LayerMask.NameToLayer("Rooms");
			Collider2D[] colliders = Physics2D.OverlapAreaAll(min, max, searchLayer);
			foreach (Collider2D col in colliders) {
				if (!gameObject.GetComponentsInChildren<Collider2D>().Contains(col)) {
					return false;
				}
			}
			
		} else {

			int searchLayer = 1 << LayerMask.NameToLayer("ConstructionSmalleInner") | (1 << LayerMask.NameToLayer("Rooms")) | (1 << LayerMask.NameToLayer("Ground"));
            Collider2D[] colliders = Physics2D.OverlapAreaAll(min, max, searchLayer);
			foreach (Collider2D col in colliders) {
				if (!gameObject.GetComponentsInChildren<Collider2D>().Contains(col)) {
					return false;
				}
			}
		}
		return true;
	}
	IEnumerator MoveBackToValidPos() {
		// A room never placed validly is destroyed outright and the room list is shown again.
		if (lastValidPos == null) {
			DestroyImmediate(gameObject);
            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IBuildShowRoomsHandler>((x, y) => x.OnReturnRooms());

        } else {
			transform.position = lastValidPos.Value;
			// After the end of the frame OnMoveCompleted re-runs and re-validates the restored
			// position.
			yield return new WaitForEndOfFrame();
			OnMoveCompleted();
		}
	}
    #endregion


    #region Upgrading
    public void Upgrade() {
        // Without a free builder nothing happens, except for a BUILDER room. The resource charge
        // is asynchronous and its result arrives in DoUpgrade.
        if (CanUpgrade() == false) return;

        if (Builder.HasBuilderFree() || type == BuildingType.BUILDER) { 
            ResourceManager.GetSingleton().AsyncTryConsumeResource(costResource, upgradeCost, DoUpgrade);
        }
    }

    private void DoUpgrade(bool successful) {
        // A failed charge leaves the room unchanged.
        if (successful) {
            isUpgrading = true;
            upgradeStartedTimestamp = Helper.GetDebuggedTimestamp();
            foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
                buildingFeature.OnUpgradeStarted();
            }

            GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IBuildHandler>((x, y) => x.OnBuildStarted(this, true));

            SaveGameStateManager.GetSingleton().OnCastleChanged(false);
            SaveGameStateManager.GetSingleton().OnEconomyChanged(false);
			LoggingHelper.Logger.Log("room_upgrade_started", new Dictionary<string, object>() {
				{
					"type", type
				},
				{
					"level", buildingLevel
				}
			});
        }
    }

	private void OnUpgradeFinished () {
		// The level rises before SetConfigs so the next level's times and costs are loaded.
		buildingLevel++;
		BuildingConfigurations.SetConfigs(this, buildingLevel);
		foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
			buildingFeature.OnUpgradeFinished();
		}
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IBuildHandler>((x, y) => x.OnBuildFinished(this, true));
        SaveGameStateManager.GetSingleton().OnCastleChanged(false);
        SaveGameStateManager.GetSingleton().OnEconomyChanged(false);
	    LoggingHelper.Logger.Log("room_upgrade_finished", new Dictionary<string, object>() {
		    {
			    "type", type
		    },
		    {
			    "level", buildingLevel
		    }
	    });
	}
    #endregion Upgrading




    public override void DoDeletePiece() {
        // Acts only in the editor; deleting the throne room builds a new one at (0, 20).
        if (GameEditorSettings.IS_EDITOR) {
            DestroyPiece();
            if (type == BuildingType.THRONE_ROOM) {
                BuildingPiece building = null;
                ConstructionSingleton.GetSingleton().BuildBuilding(BuildingType.THRONE_ROOM, new Vector3(0, 20), out building);
            }
        }
    }

	public override void OnPieceDestroyed() {
		// Fire, ice and lightning defences get the explosion effect; all other rooms get the plain
		// destroyed effect.
		if (type == BuildingType.FIRE_DEF || type == BuildingType.ICE_DEF || type == BuildingType.LIGHTNING_DEF) {
			GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x, y) => x.SpawnEffect(EffectManager.EffectType.RoomExploded, transform.position, 1, 0f));
		} else {
			GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ISpawnEffectHandler>((x, y) => x.SpawnEffect(EffectManager.EffectType.RoomDestroyed, transform.position, 1, 0f));
		}
		if (type == BuildingType.THRONE_ROOM) {
			GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<ILightProfileHandler>((x, y) => x.OnFlashLightning());
		}
	}

	protected override void DestroyPiece() {
		// Features are told before the base destroy runs.
		foreach (BuildingFeature buildingFeature in GetComponents<BuildingFeature>()) {
            buildingFeature.OnBuildingDestroyed();
		}
		base.DestroyPiece();
	}

	protected void OnDestroy() {
        base.OnDestroy();
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IRoomCreatedHandler>((x, y) => x.OnRoomDestroyed(this));
        Target.TargetDestroyed(this);
	}

    public bool CanUpgrade() {
        // Also needs the level below both the config maximum and the construction limit: level 3
        // with a limit of 3 gives false.
        return isBuilt && isUpgrading == false && buildingLevel < BuildingConfigurations.MaxLevel(this) && ConstructionSingleton.GetSingleton().GetBuildingLevelLimit(type) > buildingLevel;
    }

    #region Connecting
    public override List<ConnectionPoint> GetPoints() {
        // Returns no points, so Burnable finds nothing to spread to from a room.
        return new List<ConnectionPoint>();
    }
    #endregion

	public void OnSelect() {
        GameViewBehaviour.BroadcastToAllGameObjectsWithInterface<IRoomMoveHandler>((x, y) => x.OnRoomSelected(this));
		
		foreach (BuildingFeature feature in GetComponents<BuildingFeature>()) {
			feature.OnSelect();
		}
	}

	public void OnDeselect() {
		foreach (BuildingFeature feature in GetComponents<BuildingFeature>()) {
			feature.OnDeselect();
		}
	}

	
    public void OnDisplayInspectRoom(BuildingPiece buildingPiece)
    {
        // Only the inspected room moves its listed objects to the Above UI layer.
        if (buildingPiece != this)
        {
            return;
        }
        for (int i = 0; i < bringTheseAboveUIOnInspect.Count; i++)
        {
            bringTheseAboveUIOnInspect[i].layer = LayerMask.NameToLayer("Above UI");
        }
    }
	public void OnHideInspectRoom()
	{
		for (int i = 0; i < bringTheseAboveUIOnInspect.Count; i++) {
			bringTheseAboveUIOnInspect[i].layer = LayerMask.NameToLayer(realLayers[i]);
		}
	}

    #region ITarget

    public bool IsTargetable()
    {
        // Unity's overloaded equality makes this true after the object is destroyed, so destroyed
        // rooms are not targetable.
        if (this == null)
        {
            return false;
        }
        return gameObject != null;
    }

    /// <summary>
    /// An empty tag list gives false here, while HasAllTargetingTags gives true for it.
    /// </summary>
    public bool HasAnyTargetingTag(params Target.TargetTag[] tags)
    {
        foreach (var tag in tags)
        {
            if (this.targetTags.Contains(tag))
            {
                return true;
            }
        }
        return false;
    }
    public bool HasAllTargetingTags(params Target.TargetTag[] tags)
    {
        foreach (var tag in tags)
        {
            if (!this.targetTags.Contains(tag))
            {
                return false;
            }
        }
        return true;
    }
    public Target.Team GetTeam()
    {
        return Target.Team.Defender;
    }
    public GameObject GetGameObject()
    {
        if (this == null)
        {
            return null;
        }
        return gameObject;
    }
    public void ApplyDamage(float amount)
    {
        HitDamage(amount, false);
    }

    /// <summary>
    /// Rotation and scale are ignored: position (5, 2) with a collider offset of (0, 1) gives
    /// center (5, 3).
    /// </summary>
    public Rect GetAttackableRect()
    {
        Rect result = new Rect();
        Debug.Log(attackableRect.center);
        result.width = attackableRect.width;
        result.height = attackableRect.height;
        result.center = (Vector2)transform.position + attackableRect.center;
        return result;
    }
    #endregion

    /// <summary>
    /// Read and cleared by OnMoveCompleted.
    /// </summary>
    private Vector2? requiredTutorialPlacement = null;

    public void SetTutorialRequiredPosition(Vector2 pos)
    {
        requiredTutorialPlacement = pos;
    }


    /// <summary>
    /// Finishes a running upgrade, or construction if the room is unbuilt; a finished room that is
    /// not upgrading is left unchanged.
    /// </summary>
    public void InstantComplete()
    {
        if (isBuilt)
        {
            if (isUpgrading)
            {
                isUpgrading = false;
                OnUpgradeFinished();
            }
        }
        else {
            isBuilt = true;
            SetBuilt(true);
        }
    }

	public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState) {
		// FireAtCastle and SelectWhelp allow structural damage but clamp health at 25%;
		// DeployTroops blocks structural damage; every other state clears both flags.
		if (newState == TutorialManager.TutorialState.FireAtCastle || newState == TutorialManager.TutorialState.SelectWhelp) {
			tutorialCantTakeStructuralDamage = false;
			tutorialCantGoBelow25PercentHealth = true;
		} else if (newState == TutorialManager.TutorialState.DeployTroops) {
            tutorialCantTakeStructuralDamage = true;
			tutorialCantGoBelow25PercentHealth = false;
		} else {
			tutorialCantTakeStructuralDamage = false;
			tutorialCantGoBelow25PercentHealth = false;
		}
	}
}
