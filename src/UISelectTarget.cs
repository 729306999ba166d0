/*
 * Shows the PVP castle offered for attack and sends the player to the find-opponent view for
 * either a PVP or a PVE attack. Castles come from the shared StaticGameUtility.attackCastles list,
 * whose front entry is the one displayed: Start requests opponents, and OpponentCastlesFetched
 * shows the first entry once they arrive. Skipping a castle costs gold through an asynchronous
 * ResourceManager callback. A PVP attack hands the current castle to UIFindOpponent and then
 * advances the list. Both attack paths refuse, with a "no_ammo" animation, when the economy data
 * has no troop housings, except in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UISelectTarget : GameViewBehaviour, IOpponetsFetched, IPVELevelSelected {
    public Text playerName;
    public Text availableGold;
    public Text availableMana;
    public Text playerLevel;
    public Text nextCastlePrice;
    private StaticGameUtility.PlayerCastleToAttack currentCastle;
    /// <summary>
    /// Gold charged by NextCastle for each skip and shown in nextCastlePrice, here 50.
    /// </summary>
    private int nextCastleCost = 50;

    private void Start() {
        NetworkManager.GetSingleton().GetOpponents();
    }

    public void SelectPVETarget(string level) {
        if (!CanAttack()) {
            LoggingHelper.Logger.Log("attacking_no_ammo", new Dictionary<string, object> {
                { "target", "pve"}
            });
            animator.SetTrigger("no_ammo");
            return;
        }

        // The static fields set here carry the PVE choice, a fixed level rather than a random
        // opponent, into the find-opponent view.
        UIFindOpponent.randomOpponent = false;
        UIFindOpponent.levelToAttack = level;

        LoggingHelper.Logger.Log("attacking_pve_level", new Dictionary<string, object> {
            {"level", level}
        });

        RequestGameView(GameViewController.GameView.FindOpponent);
    }

    public void SelectPVPTarget() {
        if (!CanAttack()) {
            LoggingHelper.Logger.Log("attacking_no_ammo", new Dictionary<string, object> {
                { "target", "pvp"}
            });
            animator.SetTrigger("no_ammo");
            return;
        }

        LoggingHelper.Logger.Log("attacking_pvp_level");

        // The castle is handed over before AssignNextCastle removes it from the list, so the
        // attack goes to the castle the player saw while the next one is prepared.
        UIFindOpponent.castleToTarget = currentCastle;

        AssignNextCastle();

        UIFindOpponent.randomOpponent = true;
        RequestGameView(GameViewController.GameView.FindOpponent);
    }

    private bool CanAttack() {
        // In the editor, attacks are always allowed. Otherwise at least one entry in troopHousings
        // is required.
        if (GameEditorSettings.IS_EDITOR) {
            return true;
        }

        return StaticGameUtility.economyData.troopHousings.Count > 0;
    }

    public void SetPVPCastle(StaticGameUtility.PlayerCastleToAttack castleToAttack) {
        currentCastle = castleToAttack;
        UpdatePVPCastleInfo();
    }

    public void UpdatePVPCastleInfo() {
        playerName.text = currentCastle.name;
        availableGold.text = "" + currentCastle.gold;
        availableMana.text = "" + currentCastle.mana;
        playerLevel.text = "" + currentCastle.castleLevel;
        nextCastlePrice.text = string.Empty + nextCastleCost;
    }

    public void NextCastle() {
        // The skip only happens if the gold is actually consumed; on failure the current castle
        // stays. With no castle listed there is nothing to skip to, and nothing is paid.
        if (StaticGameUtility.attackCastles.Count == 0) {
            return;
        }
        // The result arrives in a callback, so the list advances only after the resource manager
        // reports the gold as spent.
        ResourceManager.GetSingleton().AsyncTryConsumeResource(ResourceManager.ResourceType.GOLD, nextCastleCost, success => {
            if (!success) {
                return;
            }

            AssignNextCastle();
        });
    }

    /// <summary>
    /// Drops the front castle, if any, and asks for more opponents once two or fewer remain. If the
    /// list is now empty no castle is shown or targeted until OpponentCastlesFetched fills it again.
    /// </summary>
    private void AssignNextCastle() {
        if (StaticGameUtility.attackCastles.Count > 0)
            StaticGameUtility.attackCastles.RemoveAt(0);
        // The refetch threshold is checked after removal. A list of 4 drops to 3 and no request is
        // made. A list of 3 drops to 2 and more opponents are requested.
        if (StaticGameUtility.attackCastles.Count <= 2) {
            NetworkManager.GetSingleton().GetOpponents();
        }

        if (StaticGameUtility.attackCastles.Count > 0) {
            SetPVPCastle(StaticGameUtility.attackCastles[0]);
            animator.SetTrigger("next_castle");
        } else {
            currentCastle = null;
            playerName.text = availableGold.text = availableMana.text = playerLevel.text = string.Empty;
        }
    }

    /// <summary>
    /// Always shows the front entry of the refreshed list, replacing whatever castle was displayed,
    /// and rewrites the skip price.
    /// </summary>
    public void OpponentCastlesFetched() {
        SetPVPCastle(StaticGameUtility.attackCastles[0]);
        nextCastlePrice.text = "" + nextCastleCost;
    }
}
