/*
 * Ties a building to one stored resource. Its level picks its storage settings through
 * BuildingConfigurations, and each change of that resource swaps which of its fill graphics is
 * shown. Construction, completion and upgrade all rerun Init, and completion and upgrade then have
 * ResourceManager recompute resource caps so the new level counts.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine;

public class ResourceStorage : BuildingFeature, IEventSystemHandler, IResourceChangedHandler
{
    /// <summary>
    /// Not serialized, so its value comes from SetStorageConfigs in Init rather than from saved
    /// data.
    /// </summary>
    [System.NonSerialized]
    public int capacity;

    public ResourceManager.ResourceType resourceType;

    public List<GameObject> fillGraphics;

    /// <summary>
    /// Starts at -1, an index that no non-negative fill yields, so the first update refreshes the
    /// graphics.
    /// </summary>
    private int currentFillGraphic = -1;

	public override void Init ()
	{
        int level = GetBuilding().buildingLevel;
        BuildingConfigurations.SetStorageConfigs(this, level);
	}

    public override void OnUpgradeFinished()
    {
        base.OnUpgradeFinished();
        Init();
        ResourceManager.GetSingleton().CalculateResourcesCaps();
    }

    public override void StartConstruction()
    {
        Init();
    }

    public override void AfterConstructed()
    {
        Init();
        if (ResourceManager.GetSingleton() == null)
        {
            return;
        }
        ResourceManager.GetSingleton().CalculateResourcesCaps();
    }

    public override bool OnClick()
    {
        return false;
    }

    public void OnResourceChanged(GameViewData.Resource resourceType, float oldValue, float newValue, float minimumValue = 0f, float maximumValue = Mathf.Infinity)
    {
        // With four graphics, 50 of 100 gives 0.5 and index 2. A full 100 of 100 is clamped to
        // 0.99 and gives index 3, so a full store shows the last graphic instead of indexing past
        // it.
        float fill = newValue / maximumValue;
        fill = Mathf.Min(fill, 0.99f);
        int whichToShow = (Mathf.FloorToInt(fill * fillGraphics.Count));

        if (whichToShow != currentFillGraphic)
        {
            for (int i = 0; i < fillGraphics.Count; ++i)
            {
                if (fillGraphics[i] == null)
                    continue;

                fillGraphics[i].SetActive(whichToShow == i);
            }

            currentFillGraphic = whichToShow;
        }
    }

    public bool AmIInterestedIn(GameViewData.Resource resourceType)
    {
        return (this.resourceType == ResourceManager.ResourceType.GOLD && resourceType == GameViewData.Resource.Gold) ||
        (this.resourceType == ResourceManager.ResourceType.MANA && resourceType == GameViewData.Resource.Mana);
    }
}
