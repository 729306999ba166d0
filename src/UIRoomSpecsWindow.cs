/*
 * Shows purchase details for a building type. OnDisplayBuyRoom, received through
 * IDisplayBuyRoomHandler, fills in the name, description, build time, level 1 cost, built count
 * against the limit and the matching icon. It then opens the panel and requests a blur snapshot.
 * Hide broadcasts OnHideBuyRoom, which this window also receives to close its animation.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

public class UIRoomSpecsWindow : GameViewBehaviour, IEventSystemHandler, IDisplayBuyRoomHandler
{
    public Text roomName;
    public Text roomDescription;
    public Text roomPrice;
    public Text roomTime;
    public Image roomSprite;
    public Button buyButton;
    public Text availableCount;

    private GameViewData.RoomInfo currentRoomInfo;

    public List<RoomIcon> roomIcons;

    public Image goldIcon;
    public Image manaIcon;

    private void Awake()
    {
        base.Awake();
        // The window starts closed by broadcasting the hide to every buy-room handler.
        Hide();
    }

    public void OnDisplayBuyRoom(GameViewData.RoomInfo roomInfo)
    {
        currentRoomInfo = roomInfo;
        roomName.text = roomInfo.displayName;
        roomDescription.text = roomInfo.description;
        roomTime.text = string.Empty + FormatTime(roomInfo.buildTime);

        animator.SetBool("showing", true);

        // The price comes from the level 1 configuration. A cost in any resource other than gold
        // or mana gets no tint and no icon here.
        Configurations.BuildingConfiguration bc =
            Configurations.GetSingleton().GetBuildingConfigurations(roomInfo.buildingType, 1);
        roomPrice.text = "" + bc.buildingCost;

        if (bc.costResource == ResourceManager.ResourceType.GOLD) DyeToGold(roomPrice);
        else if (bc.costResource == ResourceManager.ResourceType.MANA) DyeToMana(roomPrice);

        goldIcon.enabled = bc.costResource == ResourceManager.ResourceType.GOLD;
        manaIcon.enabled = bc.costResource == ResourceManager.ResourceType.MANA;

        // Key is the current count and Value is the limit, shown as, for example, 2/3.
        var buildingCounts = ConstructionSingleton.GetSingleton().GetBuildingCountAndLimit(roomInfo.buildingType);
        availableCount.text = string.Empty+buildingCounts.Key + "/" + buildingCounts.Value;

        // A later match in roomIcons overrides an earlier one. With no match, the previous sprite
        // stays.
        for (var i = 0; i < roomIcons.Count; i++)
        {
            if (roomIcons[i].buildingType == roomInfo.buildingType)
            {
                roomSprite.sprite = roomIcons[i].icon;
                roomSprite.SetNativeSize();
            }
        }

        // In the editor setting, buying is always allowed; otherwise it is allowed only while the
        // count is below the limit.
        if (GameEditorSettings.IS_EDITOR)
        {
            buyButton.interactable = true;
        }
        else
        {
            buyButton.interactable = buildingCounts.Key < buildingCounts.Value;
        }

        BroadcastToAllGameObjectsWithInterface<ITakeBlurSnapshotHandler>((x, y) => x.OnTakeBlurSnapshot());
    }

    public void OnHideBuyRoom()
    {
        animator.SetBool("showing", false);
    }

    public void Hide()
    {
        BroadcastToAllGameObjectsWithInterface<IDisplayBuyRoomHandler>((x, y) => x.OnHideBuyRoom());
    }

    #region Nested type: RoomIcon

    [System.Serializable]
    public class RoomIcon
    {
        public BuildingPiece.BuildingType buildingType;
        public Sprite icon;
    }

    #endregion
}
