/*
 * Shows how many builders are free, as a label and a row of icons, and flies icons between rooms
 * and the row as builders leave or return. One icon for each possible builder level is created on
 * the first castle load and reused on later loads. An icon is active while it stands for a free
 * builder or is in flight. Build events read the counts after a 0.1 s delay. UpdateCounter stays
 * idle until the tutorial passes TutorialPopUpWood.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIBuilderDisplay : GameViewBehaviour, IBuildHandler, ICastleLoadedHandler, IEnterTutorialStateHandler
{
    public Text label;
    public GridLayoutGroup builderIconLayout;
    public GameObject builderIconPrefab;

    private List<WorldPosToUiTweener> tweeners = new List<WorldPosToUiTweener>();

    bool initialized;
    static int maxBuilders;
    /// <summary>
    /// -1 means nothing has been drawn yet, so the first UpdateCounter always refreshes the icons.
    /// </summary>
    int freeCount = -1;
    
    private void Init()
    {
        label.text = string.Empty;
        initialized = true;
        // The pool size equals the builder building's maximum level, one icon each.
        maxBuilders = BuildingConfigurations.MaxLevel(BuildingPiece.BuildingType.BUILDER);

        for (int i = 0; i < maxBuilders; i++)
        {
            var icon = Instantiate(builderIconPrefab);
            icon.transform.SetParent(builderIconLayout.transform);
            icon.transform.localPosition = Vector3.zero;
            tweeners.Add(icon.GetComponent<WorldPosToUiTweener>());
            icon.SetActive(false);
        }
    }

    /// <summary>
    /// On reloads, every icon returns to the row hidden, and the next count is forced to redraw.
    /// </summary>
    private void Reset()
    {
        this.freeCount = -1;
        foreach (var tweener in tweeners)
        {
            tweener.Reset();
            tweener.transform.SetParent(builderIconLayout.transform);
            tweener.gameObject.SetActive(false);
        }
    }

    private void UpdateCounter(bool force = false)
    {
        // Up to and including TutorialPopUpWood, nothing updates unless forced.
        if (!force && TutorialManager.tutorialState <= TutorialManager.TutorialState.TutorialPopUpWood) { return; }
        int freeCount = Builder.GetCurrentBuilderCount();

        if (this.freeCount != freeCount)
        {
            // we have changed from the previous count so update our visuals!
            this.freeCount = freeCount;

            // Example: freeCount 2 with 4 icons leaves the first two active and the rest hidden.
            var index = 0;
            foreach (var tweener in tweeners)
            {
                tweener.gameObject.SetActive(index < this.freeCount);
                index++;
            }
        }

        this.label.text = string.Empty + freeCount + "/" + Builder.GetTotalBuilderCount();
    }

    /// <summary>
    /// On arrival at the room, the icon is hidden and returned to the row for reuse.
    /// </summary>
    private void OnMovedToRoom(WorldPosToUiTweener tweener)
    {
        tweener.gameObject.SetActive(false);
        tweener.transform.SetParent(builderIconLayout.transform);
    }

    private void OnMovedToUi(WorldPosToUiTweener tweener)
    {
        // On arrival at the UI, the icon rejoins the row and the count redraws, which decides
        // whether it stays active.
        tweener.transform.SetParent(builderIconLayout.transform);
        UpdateCounter();
    }

    public void OnCastleLoaded()
    {
        if (!initialized)
            Init();
        else
            Reset();

        UpdateCounter();
    }

    public void OnBuildStarted(BuildingPiece room, bool upgrading)
    {
        // Only outside BUILD view mode; in BUILD mode nothing is animated here.
        if (initialized && GUIViewController.GetSingleton().currentViewMode != GUIViewController.ViewMode.BUILD)
        {
            if (!upgrading)
            {
                // So we need to freeze the count from updating immediately, the delay is only to get the numbers we need
                DelayThenDo(0.1f, () =>
                {
                    UpdateCounter();
                });
            }
            else if (room.type != BuildingPiece.BuildingType.BUILDER)
            {
                // A Builder is being built and we are upgrading it so we can simulate a builder leaving the castle!
                this.OnBuildConfirmed(room);
            }
        }
    }

    public void OnBuildFinished(BuildingPiece room, bool justBuilt)
    {
        if (initialized)
        {
            if (justBuilt)
            {
                // So we need to freeze the count from updating immediately, the delay is only to get the numbers we need
                DelayThenDo(0.1f, () =>
                {
                    // The first hidden icon becomes the returning builder; when all icons are
                    // active, no animation plays.
                    var icon = tweeners.Find(x => !x.gameObject.activeSelf);

                    if (icon != null)
                    {
                        icon.gameObject.SetActive(true);
                        icon.transform.SetParent(this.transform);
                        icon.transform.position = room.transform.position;

                        Vector3[] corners = new Vector3[4];

                        builderIconLayout.GetComponent<RectTransform>().GetWorldCorners(corners);

                        // The target x lies just past the n active Images under the layout: left
                        // corner plus (n + 0.5) cells plus n spacings. The target y is the middle
                        // of the layout's left edge. Example: n=2, 40-wide cells, spacing 10 gives
                        // corner x + 100 + 20.
                        int length = builderIconLayout.transform.GetComponentsInChildren<Image>().Length;
                        icon.MoveTo(room.transform.position, new Vector2(corners[0].x + (length + 0.5f) * builderIconLayout.cellSize.x + (length * builderIconLayout.spacing.x), Vector3.Lerp(corners[0], corners[1], 0.5f).y), OnMovedToUi, false);
                    }
                });
            }
        }
    }

    public void OnBuildConfirmed(BuildingPiece room)
    {
        // So we need to freeze the count from updating immediately, the delay is only to get the numbers we need
        DelayThenDo(0.1f, () =>
        {
            UpdateCounter();

            // After the recount, a hidden icon flies from where it lies to the room; OnMovedToRoom
            // hides it on arrival.
            var icon = tweeners.Find(x => !x.gameObject.activeSelf);
            if (icon != null)
            {
                icon.gameObject.SetActive(true);
                icon.transform.SetParent(this.transform);

                icon.MoveTo(icon.transform.position, room.transform, OnMovedToRoom, true);
            }
        });
    }

    public void OnEnterTutorialState(TutorialManager tutorialManager, TutorialManager.TutorialState newState)
    {
        // Uses the same enum-order gate as UpdateCounter, so the counter starts showing once the
        // tutorial moves past TutorialPopUpWood.
        if(newState > TutorialManager.TutorialState.TutorialPopUpWood)
        {
            UpdateCounter();
        }
    }
}
