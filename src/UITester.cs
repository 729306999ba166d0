/*
 * Keeps scene-persistent copies of resource and player-info values and broadcasts each change,
 * with old and new value, to IResourceChangedHandler and IPlayerInfoChangedHandler objects. Start
 * seeds fixed values. Update then mirrors live values from ResourceManager and StaticGameUtility,
 * broadcasting only the ones that differ from the stored copy. Game view changes not reported by
 * GameViewController are forwarded to the matching GUIViewController transition. F13 toggles the
 * canvas root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITester : GameViewBehaviour, IGameViewChangedHandler {
    /// <summary>
    /// Last value broadcast for each resource. Update uses it to detect changes, and SpoofResource
    /// passes it as the old value. Start seeds every key that Update reads, so the indexer lookups
    /// there find an entry.
    /// </summary>
    private Dictionary<GameViewData.Resource, float> spoofResources = new Dictionary<GameViewData.Resource, float>();
    /// <summary>
    /// Last value broadcast for each player-info field. Start seeds the three keys that Update
    /// reads.
    /// </summary>
    private Dictionary<GameViewData.PlayerInfo, string> spoofInfos = new Dictionary<GameViewData.PlayerInfo, string>();
    public GameObject canvasRoot;

    private void Start() {
        // On these first calls nothing is stored yet, so handlers receive old and new equal, for
        // example Gold at 420 with range 0 to 1000.
        SpoofResource(GameViewData.Resource.CastleXP, 75, 0, 100);
        SpoofResource(GameViewData.Resource.CastleLevel, 1);
        SpoofResource(GameViewData.Resource.Gold, 420, 0, 1000);
        SpoofResource(GameViewData.Resource.GoldCap, 1000);
        SpoofResource(GameViewData.Resource.Mana, 200, 0, 500);
        SpoofResource(GameViewData.Resource.ManaCap, 500);
        SpoofResource(GameViewData.Resource.Crystal, 3, 0, 100);
        SpoofResource(GameViewData.Resource.OpponentCastleLevel, 1);

        SpoofInfo(GameViewData.PlayerInfo.PlayerName, string.Empty);
        // A null BattleLogNotification means no notification. Update later stores either "true" or
        // null here.
        SpoofInfo(GameViewData.PlayerInfo.BattleLogNotification, null);
        SpoofInfo(GameViewData.PlayerInfo.OpponentName, string.Empty);

        // Keeps this object alive across scene loads, so the stored values and the F13 toggle
        // persist.
        DontDestroyOnLoad(gameObject);

        // When started from the scene named "UI", the StartScreen scene is loaded additively
        // alongside it.
        if (Application.loadedLevelName == "UI") {
            Application.LoadLevelAdditive("StartScreen");
        }
    }


    public void OnGameViewChanged(GameViewController.GameView oldView, GameViewController.GameView newView, GameViewController.GameViewChangeSource source) {
        // Changes reported by GameViewController itself are ignored. Any other change is mapped to
        // the GUIViewController transition for the new view. Views without a case, such as None,
        // do nothing.
        if (source == GameViewController.GameViewChangeSource.GameViewController) {
            return;
        }

        GUIViewController viewController = GUIViewController.GetSingleton();
        if (viewController != null) {
            switch (newView) {
                case GameViewController.GameView.Attack:
                    viewController.ToAttack();
                    break;

                case GameViewController.GameView.Build:
                    viewController.ToBuild();
                    break;

                case GameViewController.GameView.FindOpponent:
                    viewController.ToFindOpponent();
                    break;

                case GameViewController.GameView.Main:
                    viewController.ToMain();
                    break;

                case GameViewController.GameView.Replay:
                    viewController.ToReplay();
                    break;

                case GameViewController.GameView.SelectTarget:
                    viewController.ToSelectTarget();
                    break;

                case GameViewController.GameView.ServerBlocks:
                    // ServerBlocks always passes this fixed message.
                    viewController.ToServerBlocks("server block through new ui testing!");
                    break;

                case GameViewController.GameView.ServerSyncError:
                    viewController.ServerSyncError();
                    break;

                case GameViewController.GameView.Start:
                    viewController.ToStart();
                    break;

                case GameViewController.GameView.Validate:
                    viewController.ToValidate();
                    break;
            }
        }
    }



    private void Update() {
        GUIViewController viewController = GUIViewController.GetSingleton();
        if (viewController != null) {
            GUIViewController.ViewMode mode = viewController.currentViewMode;
            GameViewController.GameView newView = GameViewController.GameView.None;
            switch (mode) {
                case GUIViewController.ViewMode.ATTACK:
                    newView = GameViewController.GameView.Attack;
                    break;

                case GUIViewController.ViewMode.BUILD:
                    newView = GameViewController.GameView.Build;
                    break;

                case GUIViewController.ViewMode.MAIN:
                    newView = GameViewController.GameView.Main;
                    break;

                case GUIViewController.ViewMode.FIND_OPPONENT:
                    newView = GameViewController.GameView.FindOpponent;
                    break;

                case GUIViewController.ViewMode.SELECT_TARGET:
                    newView = GameViewController.GameView.SelectTarget;
                    break;

                case GUIViewController.ViewMode.SERVER_BLOCKS:
                    newView = GameViewController.GameView.ServerBlocks;
                    break;

                case GUIViewController.ViewMode.SERVER_SYNC_ERROR:
                    newView = GameViewController.GameView.ServerSyncError;
                    break;

                case GUIViewController.ViewMode.START:
                    newView = GameViewController.GameView.Start;
                    break;

                case GUIViewController.ViewMode.VALIDATE:
                    newView = GameViewController.GameView.Validate;
                    break;
            }
            if (newView != currentGameView) {
            }
        }

        ResourceManager resourceManager = ResourceManager.GetSingleton();
        if (resourceManager != null) {
            int gold = resourceManager.GetAmount(ResourceManager.ResourceType.GOLD);
            int goldCap = resourceManager.GetResourceCap(ResourceManager.ResourceType.GOLD);
            // Stored values are floats, so they are cast to int for comparison. If either gold or
            // its cap changed, both are rebroadcast. For example, stored 420/1000 with live
            // 450/1000 broadcasts Gold from 420 to 450 with range 0 to 1000, then GoldCap
            // unchanged at 1000.
            if ((int)spoofResources[GameViewData.Resource.Gold] != gold || (int)spoofResources[GameViewData.Resource.GoldCap] != goldCap) {
                SpoofResource(GameViewData.Resource.Gold, gold, 0, goldCap);
                SpoofResource(GameViewData.Resource.GoldCap, goldCap);
            }

            int mana = resourceManager.GetAmount(ResourceManager.ResourceType.MANA);
            int manaCap = resourceManager.GetResourceCap(ResourceManager.ResourceType.MANA);
            if ((int)spoofResources[GameViewData.Resource.Mana] != mana || (int)spoofResources[GameViewData.Resource.ManaCap] != manaCap) {
                SpoofResource(GameViewData.Resource.Mana, mana, 0, manaCap);
                SpoofResource(GameViewData.Resource.ManaCap, manaCap);
            }

            int crystal = resourceManager.GetAmount(ResourceManager.ResourceType.CRYSTAL);
            // Only the crystal amount is compared, so a change to the crystal cap alone triggers
            // no broadcast.
            if ((int)spoofResources[GameViewData.Resource.Crystal] != crystal) {
                SpoofResource(GameViewData.Resource.Crystal, crystal, 0, resourceManager.GetResourceCap(ResourceManager.ResourceType.CRYSTAL));
            }
        }

        // An empty username never overwrites the displayed name.
        if (!String.IsNullOrEmpty(StaticGameUtility.username) && StaticGameUtility.username != spoofInfos[GameViewData.PlayerInfo.PlayerName]) {
            SpoofInfo(GameViewData.PlayerInfo.PlayerName, StaticGameUtility.username);
        }

        // Compares the flag with whether a notification is stored. For example, newBattleLog true
        // with null stored gives true != false, so "true" is broadcast. When the flag clears, null
        // is broadcast.
        if (StaticGameUtility.newBattleLog != !String.IsNullOrEmpty(spoofInfos[GameViewData.PlayerInfo.BattleLogNotification])) {
            string value = StaticGameUtility.newBattleLog ? "true" : null;
            SpoofInfo(GameViewData.PlayerInfo.BattleLogNotification, value);
        }

        // Compares the live castle level with the stored float.
        if (StaticGameUtility.castleLevel != spoofResources[GameViewData.Resource.CastleLevel]) {
            SpoofResource(GameViewData.Resource.CastleLevel, StaticGameUtility.castleLevel);
        }

        // Opponent fields update only while a target castle exists. When it is null, the last
        // broadcast values remain.
        if (StaticGameUtility.targetCastle != null && StaticGameUtility.targetCastle.GetHumanReadableName() != spoofInfos[GameViewData.PlayerInfo.OpponentName]) {
            SpoofInfo(GameViewData.PlayerInfo.OpponentName, StaticGameUtility.targetCastle.GetHumanReadableName());
        }

        if (StaticGameUtility.targetCastle != null && StaticGameUtility.targetCastle.castleLevel != spoofResources[GameViewData.Resource.OpponentCastleLevel]) {
            SpoofResource(GameViewData.Resource.OpponentCastleLevel, StaticGameUtility.targetCastle.castleLevel);
        }

        // F13 shows or hides the whole canvas root.
        if (Input.GetKeyDown(KeyCode.F13)) {
            canvasRoot.SetActive(!canvasRoot.activeSelf);
        }
    }

    /// <summary>
    /// Broadcasts to every interested handler, using the stored value as the old value, or the new
    /// one if nothing is stored. It stores the new value only afterwards, so handlers see the
    /// previous value. maxValue defaults to infinity for resources without a cap.
    /// </summary>
    private void SpoofResource(GameViewData.Resource resource, float value, float minValue = 0, float maxValue = float.PositiveInfinity) {
        BroadcastToAllGameObjectsWithInterface<IResourceChangedHandler>((x, y) => {
            if (x.AmIInterestedIn(resource)) {
                x.OnResourceChanged(resource, spoofResources.ContainsKey(resource) ? spoofResources[resource] : value, value, minValue, maxValue);
            }
        });
        spoofResources[resource] = value;
    }

    /// <summary>
    /// Same order as SpoofResource: broadcast with the stored value as old, then store.
    /// </summary>
    private void SpoofInfo(GameViewData.PlayerInfo info, string value) {
        BroadcastToAllGameObjectsWithInterface<IPlayerInfoChangedHandler>((x, y) => {
            if (x.AmIInterestedIn(info)) {
                x.OnPlayerInfoChanged(info, spoofInfos.ContainsKey(info) ? spoofInfos[info] : value, value);
            }
        });
        spoofInfos[info] = value;
    }
}
