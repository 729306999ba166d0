/*
 * Shop button for one building type. UpdateInfo refreshes the buildable flag, count and limit,
 * price and cost icon; it runs when the button is shown and whenever the tutorial changes which
 * room may be built. A drag has two phases. First the button follows the pointer and fades. Past
 * 100 units from its rest position, it asks ConstructionSingleton to build at the matching world
 * point, snaps back and switches to moving the new piece. While the tutorial is not Done, clicks
 * and info requests only play a notify animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRoomButton : GameViewBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, ILanguageSetHandler, IEnterTutorialStateHandler, ISetOnlyBuildableRoomHandler, IShowUIElementHandler
{
    public BuildingPiece.BuildingType buildingType;
    public Text roomName;
    public Text price;
    public Text available;

    public Image goldIcon;
    public Image manaIcon;

    /// <summary>
    /// Piece built by the current drag; it stays null when no build happened or the build failed.
    /// </summary>
    private BuildingPiece nowDragging;
    /// <summary>
    /// Rest position saved at drag start; the button snaps back to it.
    /// </summary>
    private Vector3 myRealPosition;
    /// <summary>
    /// True during the first phase, while the button itself follows the pointer.
    /// </summary>
    private bool draggingButton = false;
    /// <summary>
    /// True during the second phase, after a piece has been built.
    /// </summary>
    private bool draggingRoom = false;
    private bool buildable;

    private bool disabledByTutorial = false;
    /// <summary>
    /// Grid target the tutorial wants the room placed at; null outside the building steps.
    /// </summary>
    private Vector2? tutorialRequiredBuildingPosition;

    public AnimationMover mover;

    void Start()
    {

    }

    public void OnUIElementShown()
    {
        UpdateInfo();

        // The guide mover appears after 0.5 s only during the tutorial, only when this button is
        // not the one disabled, and only when the current step defines a target.
        if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done && !disabledByTutorial && this.tutorialRequiredBuildingPosition.HasValue && mover != null) {
            DelayThenDo(0.5f, () => {
                mover.gameObject.SetActive(true);
                mover.UpdateTarget(this.transform.position, this.tutorialRequiredBuildingPosition.Value);

                animator.SetBool("tutorial_build", true);
            });
        }
    }

    void Update()
    {
        // Local z is forced to 0 every frame, including while the button is dragged in world
        // space.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0);
    }

    void UpdateInfo()
    {
        // Needs both a Success from the construction check and no tutorial restriction.
        // OnBeginDrag reads this flag to allow a drag.
        this.buildable = ConstructionSingleton.GetSingleton().CanIBuild(buildingType) == ConstructionSingleton.BuildAttemptResult.Success && !this.disabledByTutorial;
        animator.SetBool("buildable", this.buildable);

        var availableInfo = ConstructionSingleton.GetSingleton().GetBuildingCountAndLimit(buildingType);
        // Key is the current count and Value the limit, for example "2/5".
        available.text = string.Empty + availableInfo.Key + "/" + availableInfo.Value;

        // Price and cost resource are read from the level 1 configuration.
        var buildingConfig = Configurations.GetSingleton().GetBuildingConfigurations(buildingType, 1);
        price.text = string.Empty + buildingConfig.buildingCost;
        if (buildingConfig.costResource == ResourceManager.ResourceType.GOLD)
        {
            DyeToGold(price);
        }
        else
        {
            DyeToMana(price);
        }

        goldIcon.enabled = (buildingConfig.costResource == ResourceManager.ResourceType.GOLD);
        manaIcon.enabled = (buildingConfig.costResource == ResourceManager.ResourceType.MANA);

        if (mover != null) {
            // Each refresh hides the guide; OnUIElementShown turns it on again after its delay.
            mover.gameObject.SetActive(false);
        }
    }

    // ILanguageSetHandler
    public void OnLanguageSet(LanguageController.Language oldLanguage, LanguageController.Language newLanguage)
    {
        var buildingConfig = Configurations.GetSingleton().GetBuildingConfigurations(buildingType, 1);
        // The key is built as "building." plus the lowercased type name plus ".name".
        roomName.text = GetLocalizedText("building." + this.buildingType.ToString().ToLower() + ".name");
    }

    public void DisplayRoomInfo()
    {
        if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done) {
            ShowTutorialNotifier();
            return;
        }

        var roomInfo = gameViewData.GetRoomInfo(buildingType);
        BroadcastToAllGameObjectsWithInterface<IDisplayBuyRoomHandler>((x, y) => { x.OnDisplayBuyRoom(roomInfo); });
    }
    
    // IDragHandler
    public void OnDrag(PointerEventData eventData)
    {
        if (draggingButton) {
            // Measured before the button moves, so it is the distance of the previous pointer
            // position.
            var dragDistance = Vector3.Distance(this.myRealPosition, this.transform.position);

            var mousePos = uiCamera.cam.ScreenToWorldPoint(eventData.position);
            mousePos.z = 0;
            transform.position = mousePos;

            // Fully opaque at 50 units or less and transparent at 110. For example, 80 gives alpha
            // 0.5.
            GetComponent<CanvasGroup>().alpha = Mathf.InverseLerp(110, 50, dragDistance);

            if (dragDistance > 100)
            {
                // Converts the UI-camera position through viewport space into the main camera's
                // world.
                var buildingWorldPosition = Camera.main.ViewportToWorldPoint(uiCamera.cam.WorldToViewportPoint(transform.position));
                buildingWorldPosition.z = 0;

                BuildingPiece newBuildingPiece;
                // The build is tried only once per drag. On failure nowDragging stays null, and
                // the next drag event leaves room mode.
                var result = ConstructionSingleton.GetSingleton().BuildBuilding(buildingType, buildingWorldPosition, out newBuildingPiece);
                if (result == ConstructionSingleton.BuildAttemptResult.Success) {
                    nowDragging = newBuildingPiece;
                    Debug.Log(nowDragging.name);
                }

                draggingButton = false;
                draggingRoom = true;
                transform.position = myRealPosition; // popback

                // Other rooms are hidden while the new one is placed; OnEndDrag returns them.
                BroadcastToAllGameObjectsWithInterface<IBuildShowRoomsHandler>((x, y) => { x.OnTemporarilyHideRooms(); });

                animator.SetBool("tutorial_build", false);
                if (mover != null) {
                    mover.Disable();
                    mover.gameObject.SetActive(false);
                }
            }
        }

        if (draggingRoom) {
            if (nowDragging == null) {
                draggingRoom = false;
                return;
            }

            var touchPos = Camera.main.ScreenToWorldPoint(eventData.position);
            touchPos.z = 0;

            // The pointer position is not applied here; the MoveObserver components on this object
            // are notified instead.
            foreach (var observer in GetComponents<MoveObserver>()) {
                observer.OnMoved();
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // With no flags set, OnDrag does nothing for this gesture.
        if (!this.buildable)
        {
            return;
        }

        myRealPosition = transform.position;
        this.draggingButton = true;
        this.draggingRoom = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The tutorial target is handed to the piece built during this drag.
        if (nowDragging != null && this.tutorialRequiredBuildingPosition != null) {
            nowDragging.SetTutorialRequiredPosition(this.tutorialRequiredBuildingPosition.Value);
        }
        nowDragging = null;
        BroadcastToAllGameObjectsWithInterface<IBuildShowRoomsHandler>((x, y) => { x.OnReturnRooms(); });

        GetComponent<CanvasGroup>().alpha = 1.0f;
        // The threshold was never reached, so the button goes back without building.
        if (draggingButton) {
            transform.position = myRealPosition; // popback
            draggingButton = false;
        }
    }

    // IEnterTutorialStateHandler
    public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState) {
        // Each building step of the tutorial has its own target; every other state clears it.
        if (newState == TutorialManager.TutorialState.BuildFirstRoom) {
            this.tutorialRequiredBuildingPosition = new Vector2(-2, 0);
        } else if (newState == TutorialManager.TutorialState.BuildNest) {
            this.tutorialRequiredBuildingPosition = new Vector2(-12, 0);
        } else if (newState == TutorialManager.TutorialState.BuildManaGenerator) {
            this.tutorialRequiredBuildingPosition = new Vector2(-3, -4);
        } else {
            this.tutorialRequiredBuildingPosition = null;
        }
    }

    public void OnSetOnlyBuildableRoom(BuildingPiece.BuildingType buildingType) {
        // Every button except the one for the given type becomes disabled.
        this.disabledByTutorial = (buildingType != this.buildingType);

        UpdateInfo();
    }

    public void OnClearOnlyBuildableRoom() {
        this.disabledByTutorial = false;
        UpdateInfo();
    }

    private void ShowTutorialNotifier() {
        this.animator.SetTrigger("tutorial_notify");
    }

    /// <summary>
    /// Outside the tutorial, a click does nothing here; it is handled elsewhere.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (TutorialManager.tutorialState != TutorialManager.TutorialState.Done) {
            ShowTutorialNotifier();
            return;
        }
    }
}
