/*
 * HUD anchored over one BuildingPiece, bound with SetBuilding and unbound with ReleaseBuilding.
 * Update runs every frame. It handles the Build view: hold timer, move animation, hidden resource
 * icons. It anchors the HUD to the building only when hudVisible is set or the tutorial
 * highlighter points here. UpdateHud is registered with LoadBalancer while enabled. It fills the
 * bar, labels and animation state for each view: damage in Attack or Replay, build, upgrade or
 * training progress in Main, and collect icons. It also recomputes hudVisible. Collect events show
 * the amount and emit particles, and they start a wind ramp that UpdateHud advances.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRoomHud : GameViewBehaviour
{
    public Image buildingBar;
    public Text buildingLabel;

    public Image goldLabel;
    public Image manaLabel;
    public Text timeLabel;
    public Text resourceAmountLabel;

    // Data
    private BuildingPiece buildingPiece;
    private TroopTrainer troopTrainer;
    private ResourceGenerator resourceGenerator;
    private TroopHousing troopHousing;
    private MovableObject movableObject;

    // Focus
    public Image holdTimer;

    // Mover
    private bool recentlyCollected = false;

    public ParticleSystem goldParticleSystem;
    public ParticleSystem manaParticleSystem;

    private float? windMagnitude;

    public LegacyAnimationStateMachine legacyAnimation;

    private string buildingText;
    private string upgradingText;
    private string trainingText;

    private bool hudVisible = false;

	/// <summary>
	/// Localized texts are cached once; a later language change is not picked up.
	/// </summary>
	void Start() {
        buildingText = GetLocalizedText("main.building");
        upgradingText = GetLocalizedText("main.upgrading");
        trainingText = GetLocalizedText("main.training");
    }

    void OnEnable() {
        // The periodic update runs only while this component is enabled.
        LoadBalancer.RegisterUpdateIshMethod(UpdateHud, 1.0f);
    }

    void OnDisable() {
        // The state goes back to idle before unregistering, so a re-enabled HUD starts clean.
        legacyAnimation.PlayState("idle", true);
        LoadBalancer.RemoveUpdateIshMethod(UpdateHud);
    }

    internal void SetBuilding(BuildingPiece buildingPiece) {
        // The tutorial highlight id is "tutorial.building.hud." plus the building type.
        GetComponent<TutorialHighlightTarget>().id = "tutorial.building.hud." + buildingPiece.type;

        this.buildingPiece = buildingPiece;

        this.troopTrainer = buildingPiece.GetComponent<TroopTrainer>();
        this.resourceGenerator = buildingPiece.GetComponent<ResourceGenerator>();
        this.troopHousing = buildingPiece.GetComponent<TroopHousing>();
        this.movableObject = buildingPiece.GetComponent<MovableObject>();

        if (this.resourceGenerator != null) {
            // Must be paired with ReleaseBuilding, which removes this listener.
            this.resourceGenerator.RegisterResourceCollectListener(OnCollectResource);
        }
    }

    public void ReleaseBuilding() {
        if (GetComponent<TutorialHighlightTarget>() != null) {
            GetComponent<TutorialHighlightTarget>().id = string.Empty;
        }

        if (this.resourceGenerator != null) {
            this.resourceGenerator.RemoveResourceCollectListener(OnCollectResource);
        }
    }

    void OnCollectResource(ResourceManager.ResourceType resourceType, int amount) {
        if (resourceType == ResourceManager.ResourceType.GOLD)
        {
            DyeToGold(resourceAmountLabel);
        }
        else if (resourceType == ResourceManager.ResourceType.MANA)
        {
            DyeToMana(resourceAmountLabel);
        }
        resourceAmountLabel.text = string.Empty + amount;
        legacyAnimation.PlayState("collect_resource", false);

        if (resourceType == ResourceManager.ResourceType.GOLD)
        {
            // One particle per 10 units, using integer division. 25 gold emits 2 particles, and
            // amounts under 10 emit none.
            goldParticleSystem.Emit(amount / 10);
        }
        else if (resourceType == ResourceManager.ResourceType.MANA)
        {
            manaParticleSystem.Emit(amount / 10);
        }

        // Starts the wind ramp at 0. UpdateHud raises it to 1 and then clears it.
        windMagnitude = 0.0f;
    }

    public BuildingPiece GetBuildingPiece() {
        return this.buildingPiece;
    }

    /// <summary>
    /// While set, the Main view keeps the resource icon on even when nothing can be collected.
    /// </summary>
    void EnableRecentlyCollected() {
        recentlyCollected = true;
    }

    void DisableRecentlyCollected() {
        recentlyCollected = false;
    }

    void Update() {
        if (this.buildingPiece == null) {
            return; // dude, you have to be kidding me.
        }

        // Only the Build view is handled per frame; the other views are handled in UpdateHud.
        if (GameViewBehaviour.currentGameView == GameViewController.GameView.Build) {
            if (movableObject != null && movableObject.movable)
            {
                if (this.movableObject.holding && !this.movableObject.selected)
                {
                    var holdingThisTime = Time.time - this.movableObject.holdStartedAt;
                    // The timer fills in 0.5 s of holding. For example, 0.25 s gives 0.5, and
                    // values above 1 are clamped by the image.
                    this.holdTimer.fillAmount = holdingThisTime * 2.0f;
                }
                else
                {
                    this.holdTimer.fillAmount = 1.0f;
                }

                // Moving takes priority over holding, and holding over idle.
                legacyAnimation.PlayState(movableObject.moving ? "moving" : (movableObject.holding ? "selected" : "idle"));
            }
            else {
                legacyAnimation.PlayState("idle");
            }

            if (goldLabel.enabled)
            {
                goldLabel.enabled = false;
            }
            if (manaLabel.enabled)
            {
                manaLabel.enabled = false;
            }
        }

        // Hidden HUDs skip anchoring unless the tutorial highlighter uses this one. Because
        // hudVisible comes from UpdateHud, this lags by up to one periodic update.
        if (!hudVisible && TutorialHighlighter.currentAnchor != transform) {
            return;
        }

        GameViewBehaviour.AnchorUIElementToWorldSpace(this.transform, this.buildingPiece.transform);
	}

    void UpdateHud() {
        if (this.buildingPiece == null) {
            return;
        }

        if (GameViewBehaviour.currentGameView == GameViewController.GameView.Attack || GameViewBehaviour.currentGameView == GameViewController.GameView.Replay) {
            if (goldLabel.enabled)
            {
                goldLabel.enabled = false;
            }
            if (manaLabel.enabled)
            {
                manaLabel.enabled = false;
            }

            // Multiplying by 1.0f avoids integer division. For example, 30 force taken of 120
            // endured gives 0.75 and the "injured" state.
            var leftForce = 1 - (this.buildingPiece.forceTaken * 1.0f) / this.buildingPiece.forceToEndure;
            legacyAnimation.PlayState(leftForce < 1.0f ? "injured" : "idle");
            this.buildingBar.fillAmount = leftForce;

            if (this.buildingLabel.text != string.Empty)
            {
                buildingLabel.text = string.Empty;
            }
            if (this.timeLabel.text != string.Empty)
            {
                timeLabel.text = string.Empty;
            }
        }
        else if (GameViewBehaviour.currentGameView == GameViewController.GameView.Main)
        {
            if (!this.buildingPiece.isBuilt)
            {
                legacyAnimation.PlayState("building", true);
                // Elapsed over total time. For example, started 60 ago with a building time of 240
                // gives 0.25, and leftTime is 180 in the same units.
                var timeRatio = (Helper.GetDebuggedTimestamp() - this.buildingPiece.buildingStartedTimestamp) * 1.0f / this.buildingPiece.buildingTime;
                this.buildingBar.fillAmount = (float)timeRatio;
                this.buildingLabel.text = buildingText;
                var leftTime = Mathf.RoundToInt((float)(this.buildingPiece.buildingStartedTimestamp + this.buildingPiece.buildingTime - Helper.GetDebuggedTimestamp()));
                this.timeLabel.text = GameViewBehaviour.FormatTime(leftTime);
            }
            else if (this.buildingPiece.isUpgrading)
            {
                legacyAnimation.PlayState("building", true);
                var timeRatio = (Helper.GetDebuggedTimestamp() - this.buildingPiece.upgradeStartedTimestamp) * 1.0f / this.buildingPiece.upgradeTime;
                this.buildingBar.fillAmount = (float)timeRatio;
                this.buildingLabel.text = upgradingText;
                var leftTime = Mathf.RoundToInt((float)(this.buildingPiece.upgradeStartedTimestamp + this.buildingPiece.upgradeTime - Helper.GetDebuggedTimestamp()));
                this.timeLabel.text = GameViewBehaviour.FormatTime(leftTime);
            }
            else if (this.troopTrainer != null && this.troopTrainer.trainingQueue.Count > 0)
            {
                // The bar uses the current troop's time, while the label shows the whole queue's
                // time.
                var timeRatio = (Helper.GetDebuggedTimestamp() - this.troopTrainer.trainingStarted) * 1.0f / this.troopTrainer.trainingTimeForCurrent;
                this.buildingBar.fillAmount = (float)timeRatio;
                this.buildingLabel.text = trainingText;

                // When troop housing is full, training shows "!!!" and the "full" state instead of
                // a countdown.
                if (TroopTrainer.troopHousingsFull) {
                    timeLabel.text = "!!!";
                } else {
                    var leftTime = Mathf.RoundToInt(this.troopTrainer.trainingTimeForEntireQueue);
                    this.timeLabel.text = GameViewBehaviour.FormatTime(leftTime);
                }

                legacyAnimation.PlayState(TroopTrainer.troopHousingsFull ? "full" : "building", true);
            }
            else
            {
                legacyAnimation.PlayState("idle");
                this.buildingLabel.text = string.Empty;
                this.timeLabel.text = string.Empty;
            }

            if (this.resourceGenerator == null) {
                if (goldLabel.enabled)
                {
                    goldLabel.enabled = false;
                }
                if (manaLabel.enabled)
                {
                    manaLabel.enabled = false;
                }
            }
            else {
                // An icon shows only for the generator's own resource, and only when it can
                // collect or has just collected.
                goldLabel.enabled = (this.resourceGenerator.resourceType == ResourceManager.ResourceType.GOLD && (resourceGenerator.CanCollect() || recentlyCollected));
                manaLabel.enabled = (this.resourceGenerator.resourceType == ResourceManager.ResourceType.MANA && (resourceGenerator.CanCollect() || recentlyCollected));
            }
        }
        else if (GameViewBehaviour.currentGameView == GameViewController.GameView.Build)
        {
            // Done at Update()
        }
        else {
            legacyAnimation.PlayState("idle");
            if (goldLabel.enabled)
            {
                goldLabel.enabled = false;
            }
            if (manaLabel.enabled)
            {
                manaLabel.enabled = false;
            }
            this.buildingLabel.text = string.Empty;
            this.timeLabel.text = string.Empty;
        }

        // Wind

        if (windMagnitude != null)
        {
            // Each call adds Time.deltaTime, as read at the time of the call, and feeds it to
            // WindZoneAdjuster. The ramp clears once it reaches 1.
            windMagnitude += Time.deltaTime;
            WindZoneAdjuster.windPowerMultiplier = windMagnitude.Value;
            if (windMagnitude >= 1.0f)
            {
                windMagnitude = null;
            }
        }

        // Visible when the animation is not idle, when an icon shows, or when a movable building
        // is in the Build view. Update reads this to decide whether to anchor.
        this.hudVisible = (legacyAnimation.currentState.key != "idle" || goldLabel.enabled || manaLabel.enabled || (GameViewBehaviour.currentGameView == GameViewController.GameView.Build && this.movableObject != null && this.movableObject.movable));
    }
}
